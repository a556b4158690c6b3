/*
 * Shows topology check results from one or more TopologiesGroup objects in a tree bound through a
 * TopologiesMainViewModel. A double-click on a tree item, or a context-menu command on a rule,
 * passes the matching ObjectIdCollection to SelectAndZoom, which selects those objects and zooms
 * to their combined extents widened by a fixed margin. The refresh button reads the rules file
 * again, erases the earlier markers, runs the check under a document lock and replaces the data
 * context with the new group. The window position is stored in and restored from the application
 * settings as the window is deactivated and activated.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Data;
using DataTable = System.Data.DataTable;
using SkaiTopas.Properties;


namespace SkaiTopas.Dialogs.CheckTopology
{
    /// <summary>
    /// Interaction logic for Dlg_CheckTopology.xaml
    /// </summary>
    public partial class Dlg_CheckTopology : Window
    {
        //---------------------------------------------------------
        private TopologiesGroup[] m_topologiesGroups;
        /// <summary>
        /// The answer the command got to the working-area fill question; "Atnaujinti" checks with it again.
        /// </summary>
        private bool m_checkWorkingAreaNotFilled;
        /// <summary>
        /// This is added to the upper corner and subtracted from the lower corner of the combined
        /// extents before zooming.
        /// </summary>
        Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);
        //---------------------------------------------------------
        public Dlg_CheckTopology(TopologiesGroup[] topologiesGroups, bool checkWorkingAreaNotFilled)
        {
            InitializeComponent();
            System.Windows.Media.Imaging.BitmapImage _logo = new System.Windows.Media.Imaging.BitmapImage(
             new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            // The logo is stored under the resource key "Logo" after InitializeComponent, loaded
            // by a pack URI from the assembly named by MyCommands.MyAssemblyName.
            this.Resources["Logo"] = _logo;
            //---------------------------------------------------------
            m_topologiesGroups = topologiesGroups;
            m_checkWorkingAreaNotFilled = checkWorkingAreaNotFilled;
            // The whole view model is built once here and replaced, not updated, when the check is
            // run again.
            this.DataContext = new TopologiesMainViewModel(m_topologiesGroups);
            //--------------------------------------------------------
        }
        //---------------------------------------------------------

        //---------------------------------------------------------

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Closing leaves the drawing and any markers as they are.
            this.Close();
        }

        //---------------------------------------------------------
        /// <summary>
        /// Runs the check again as the command does: the earlier markers are erased and the rules are
        /// read anew, because a checked TopologiesGroup keeps adding to its counts and collections.
        /// </summary>
        private void Atnaujinti_Click(object sender, RoutedEventArgs e)
        {
            // A fresh group is read from the rules file in the assembly's folder on each click.
            TopologiesGroup topologiesGroup = new TopologiesGroup(MyCommands.MyAssemblyPath + "\\SkaiTopasTopologyRules.json");
            // When the rules file does not give a valid group, nothing is erased and the dialog
            // keeps showing the earlier results.
            if (topologiesGroup.IsValid)
            {
                using (Application.DocumentManager.MdiActiveDocument.LockDocument())
                {
                    MyCommands.AppFunctions.EraseTopologyCheckObjects();
                    topologiesGroup.CheckTopologies(m_checkWorkingAreaNotFilled);
                }
                // After a refresh the dialog holds only this one group, even if it was opened with
                // several.
                m_topologiesGroups = new TopologiesGroup[] { topologiesGroup };
                this.DataContext = new TopologiesMainViewModel(m_topologiesGroups);
            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // This runs on every activation, so the window returns to the position saved when it
            // was last deactivated.
            this.Left = Settings.Default.DlgTopology_Left;
            this.Top = Settings.Default.DlgTopology_Top;

        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            // Only the in-memory settings are changed here.
            Settings.Default.DlgTopology_Left = this.Left;
            Settings.Default.DlgTopology_Top = this.Top;
        }

        //----------------------------------------------------------
        /// <summary>
        /// A double-click on an error selects and zooms to that error's objects, on a rule to all of
        /// the rule's objects.
        /// </summary>
        private void BadVMatrix_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // When nothing is selected, or the item is some other kind, neither branch matches and
            // nothing happens.
            object item = ((TreeView)sender).SelectedItem;
            if (item is TopologyRuleErrorViewModel oneError)
            {
                SelectAndZoom(oneError.RuleError.BadObjects);
            }
            else if (item is TopologyRuleViewModel oneEO)
            {
                SelectAndZoom(oneEO.ManagedBadObjects);
            }
        }

        private void ParinkValdomusEO_Click(object sender, RoutedEventArgs e)
        {
            // The menu item takes its DataContext from the tree item it belongs to; any other type
            // gives null and is ignored.
            TopologyRuleViewModel oneEO = ((System.Windows.Controls.MenuItem)sender).DataContext as TopologyRuleViewModel;
            if (oneEO != null)
            {
                SelectAndZoom(oneEO.ManagedBadObjects);
            }
        }

        /// <summary>
        /// Selects the objects and zooms to their combined extents; an empty collection does nothing.
        /// </summary>
        private void SelectAndZoom(ObjectIdCollection badObjects)
        {
            if (badObjects.Count > 0)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                //---------------------------------------------------------
                using (doc.LockDocument())
                {
                    try
                    {
                        // The earlier implied selection is cleared first, so only these
                        // objects stay selected.
                        ed.SetImpliedSelection(new ObjectId[0]);
                        // The collection is copied into an array because SetImpliedSelection
                        // takes an ObjectId array.
                        ObjectId[] objIdsInRule = new ObjectId[badObjects.Count];
                        // q is the write index into the array and starts at -1, so the first id
                        // goes to index 0.
                        int q = -1;
                        foreach (ObjectId id in badObjects)
                        {
                            q++;
                            objIdsInRule[q] = id;
                        }
                        ed.SetImpliedSelection(objIdsInRule);
                        using (Transaction t = db.TransactionManager.StartTransaction())
                        {
                            Point3d startPoint = Point3d.Origin;
                            Point3d endPoint = Point3d.Origin;
                            // The corners grow to the union of the X and Y extents; for example,
                            // (1,1)-(4,2) and (0,3)-(2,6) give (0,1)-(4,6).
                            for (int i = 0; i < objIdsInRule.Length; i++)
                            {
                                // An id that does not open as an Entity, or an entity without
                                // extents, throws, and the catch below reports it.
                                Autodesk.AutoCAD.DatabaseServices.Extents3d _tempExt = ((Entity)t.GetObject(objIdsInRule[i], OpenMode.ForRead)).GeometricExtents;
                                Point3d _tempStartPoint = _tempExt.MinPoint;
                                Point3d _tempEndPoint = _tempExt.MaxPoint;
                                if (i == 0)
                                {
                                    startPoint = _tempStartPoint;
                                    endPoint = _tempEndPoint;
                                }
                                // Each corner is rebuilt with Z = 0, so only X and Y decide the
                                // zoom box.
                                if (startPoint.X > _tempStartPoint.X) { startPoint = new Point3d(_tempStartPoint.X, startPoint.Y, 0); }
                                if (startPoint.Y > _tempStartPoint.Y) { startPoint = new Point3d(startPoint.X, _tempStartPoint.Y, 0); }
                                if (endPoint.X < _tempEndPoint.X) { endPoint = new Point3d(_tempEndPoint.X, endPoint.Y, 0); }
                                if (endPoint.Y < _tempEndPoint.Y) { endPoint = new Point3d(endPoint.X, _tempEndPoint.Y, 0); }
                            }
                            // With the 3-unit margin, (0,1)-(4,6) becomes (-3,-2)-(7,9).
                            endPoint = endPoint.Add(zoomExtentsIncreaseDistance);
                            startPoint = startPoint.Subtract(zoomExtentsIncreaseDistance);
                            Autodesk.AutoCAD.DatabaseServices.Extents3d ext = new Extents3d(startPoint, endPoint);
                            ed.Zoom(ext);
                            t.Commit();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The error text is shown and the method returns, leaving whatever
                        // selection was already set.
                        System.Windows.MessageBox.Show("Klaida: " + ex.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
        }
        //----------------------------------------------------------
    }
}
