/*
 * Edits block attributes across an AutoCAD selection of block references, using a transaction
 * supplied by the caller. The constructor keeps only the attribute tags found in every selected
 * block and builds one grid row per tag. Each row shows the shared value, or a marker string when
 * values differ, and shared visibility, or null when it differs. On OK, each changed value and
 * each definite visibility is written to every attribute reference under that tag, and objects are
 * opened for write only when a change is needed. The window position is kept in the application
 * settings.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace SkaiTopas.Dialogs.BlockAttribRefEditor
{
    /// <summary>
    /// Interaction logic for Dlg_BlockAttribRefEditor.xaml
    /// </summary>
    public partial class Dlg_BlockAttribRefEditor : Window
    {
        /// <summary>
        /// Grid row for one tag; a setter raises PropertyChanged only when the value really
        /// changes, so the grid refreshes only for real edits.
        /// </summary>
        public class BlockAttribRefDataRowViewModel : INotifyPropertyChanged
        {
            string tag;
            string value;
            bool? visible;
            /// <summary>
            /// Ids of the attribute references with this tag across all selected blocks.
            /// </summary>
            public ObjectIdCollection AttribRefsIds { get; set; }
            public string Tag { get { return tag; } set { if (tag != value) { tag = value; NotifyPropertyChanged("Tag"); } } }
            public string Value { get { return value; } set { if (this.value != value) { this.value = value; NotifyPropertyChanged("Value"); } } }
            public bool? Visible { get { return visible; } set { if (visible != value) { visible = value; NotifyPropertyChanged("Visible"); } } }

            public event PropertyChangedEventHandler PropertyChanged;

            public void NotifyPropertyChanged(string propName)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        ObservableCollection<BlockAttribRefDataRowViewModel> m_data;
        /// <summary>
        /// Owned by the caller and used again in the OK handler, so it must stay open for as long
        /// as the dialog is shown.
        /// </summary>
        Transaction m_acTrans;

        /// <summary>
        /// Marker for mixed values, also shown as the block name when names differ; a row whose
        /// value equals it is left unchanged on OK.
        /// </summary>
        private readonly string m_DifferentValueString = "*Skiriasi*";

        public Dlg_BlockAttribRefEditor(SelectionSet BlockRefs, Transaction acTrans)
        {
            InitializeComponent();
            BitmapImage logo = new BitmapImage(new System.Uri(@"pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;

            Quantity.Text = BlockRefs.Count.ToString();

            m_data = new ObservableCollection<BlockAttribRefDataRowViewModel>();
            m_acTrans = acTrans;

            // Maps tag to collected ids; after the loop it holds only tags present in every block
            // processed.
            Dictionary<string, ObjectIdCollection> attribs = new Dictionary<string, ObjectIdCollection>();
            string blockName = "";
            int i = 0;
            bool namesDiffer = false;

            #region Gather all attribituterefs of blocks
            foreach (SelectedObject BlockSelObj in BlockRefs)
            {
                i++;
                // Each selected object is cast to BlockReference, so the selection must hold only
                // block references.
                BlockReference blockRef = (BlockReference)m_acTrans.GetObject(BlockSelObj.ObjectId, OpenMode.ForRead);
                if (i == 1)
                {
                    // The first block seeds the tag set and the name that the other blocks are
                    // compared against.
                    attribs = blockRef.GetAllAttribRefs(acTrans);
                    blockName = blockRef.OriginName();
                }
                else
                {
                    string name = blockRef.OriginName();
                    if (!namesDiffer)
                    {
                        // After the first mismatch, names are no longer compared.
                        if (blockName != name) { blockName = m_DifferentValueString; namesDiffer = true; }
                    }
                    if (attribs.Count > 0)
                    {
                        Dictionary<string, ObjectIdCollection> atr = blockRef.GetAllAttribRefs(acTrans);
                        // Removing a key while enumerating `Keys` invalidates the enumerator, so
                        // the loop breaks after a removal and scans again until a full pass
                        // removes nothing.
                        bool restart = true;
                        while (restart)
                        {
                            restart = false;
                            foreach (string key in attribs.Keys)
                            {
                                if (atr.ContainsKey(key))
                                { attribs[key].AddObjectIdCollection(atr[key]); }
                                else 
                                { attribs.Remove(key); restart = true; break; }
                            }
                        }
                    }
                    // Once no common tags remain and the name is already the marker, further
                    // blocks cannot change the result, so gathering stops.
                    if ((attribs.Count == 0) && namesDiffer)
                    {
                        break;
                    }
                }
            }
            #endregion

            #region Create data row ViewModel
            foreach (string tag in attribs.Keys)
            {
                BlockAttribRefDataRowViewModel row = new BlockAttribRefDataRowViewModel();
                row.AttribRefsIds = attribs[tag];
                row.Tag = tag;
                string value = "";
                // null means the visibility is mixed; the grid presumably shows it as an
                // indeterminate check box.
                bool? visible = null;

                i = 0;
                bool valuesDiffer = false;
                bool visibilityDiffers = false;
                foreach (ObjectId id in attribs[tag])
                {
                    i++;
                    AttributeReference attrib = (AttributeReference)m_acTrans.GetObject(id, OpenMode.ForRead);
                    if (i == 1)
                    {
                        value = attrib.TextString; 
                        // Visible is the inverse of Invisible.
                        visible = !attrib.Invisible;
                    }
                    else
                    {
                        string val = attrib.TextString;
                        bool vis = !attrib.Invisible;
                        if (!valuesDiffer)
                        {
                            // For example, values "1", "1", "2" give the marker at the third
                            // attribute, and later attributes are not compared.
                            if (value != val) { value = m_DifferentValueString; valuesDiffer = true; }
                        }
                        if (!visibilityDiffers)
                        {
                            // Compares `bool?` with `bool`; a mismatch turns the row's visibility
                            // to null.
                            if (visible != vis) { visible = null; visibilityDiffers = true; }
                        }
                    }
                    // When both value and visibility are mixed, the remaining attributes cannot
                    // change the row.
                    if (valuesDiffer && visibilityDiffers) break;
                }
                row.Visible = visible;
                row.Value = value;
                m_data.Add(row);
            }
            #endregion

            dataGrid.DataContext = m_data;

            BlockName.Text = blockName;
        }

        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            foreach (BlockAttribRefDataRowViewModel row in m_data)
            {
                foreach (ObjectId id in row.AttribRefsIds)
                {
                    // Opened for read and upgraded only when something differs, so unchanged
                    // attributes are not opened for write.
                    AttributeReference attrib = (AttributeReference)m_acTrans.GetObject(id, OpenMode.ForRead);

                    // A marker value leaves each attribute's own text as it is.
                    if (row.Value != m_DifferentValueString)
                        if (attrib.TextString != row.Value) { attrib.UpgradeOpen(); attrib.TextString = row.Value; }

                    // A null (mixed) visibility leaves each attribute's visibility unchanged.
                    if (row.Visible == true)
                    {
                        if (attrib.Invisible == true)
                        {
                            // This check skips the upgrade when the text change above has already
                            // opened the attribute for write.
                            if (!attrib.IsWriteEnabled) attrib.UpgradeOpen();
                            attrib.Invisible = false;
                        }
                    }
                    else if (row.Visible == false)
                    {
                        if (attrib.Invisible == false)
                        {
                            if (!attrib.IsWriteEnabled) attrib.UpgradeOpen();
                            attrib.Invisible = true;
                        }
                    }
                }
            }

            // Changes are made inside the caller's transaction; this handler does not commit it.
            Close();
        }

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // Runs on every activation, so the position saved on deactivation is restored each
            // time the window regains focus.
            Left = Properties.Settings.Default.DlgBlockAttribRefEditor_Left;
            Top = Properties.Settings.Default.DlgBlockAttribRefEditor_Top;
        }

        private void Window_Deactivated(object sender, System.EventArgs e)
        {
            Properties.Settings.Default.DlgBlockAttribRefEditor_Left = Left;
            Properties.Settings.Default.DlgBlockAttribRefEditor_Top = Top;
        }
    }
}
