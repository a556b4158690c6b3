/*
 * Holds the attribute data behind RoadDataDialog for one drawing entity and the drawing's shared
 * common data. The constructor picks a geometry type from the entity's class, fills the dialog's
 * layer combo box with the KELD feature classes of that type, and loads the attributes either from
 * the entity's XData or as an empty list. The combo box's selected item is the state the methods
 * share: CheckObjectData and SaveData both read it, and SaveData expects CheckObjectData to have
 * passed first. Every read and write goes through the caller's transaction, which this class never
 * commits or disposes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;
using RenraVo.Classes;
using RenraVo.Dialogs;

namespace RenraVo.Helpers
{
    /// <summary>
    /// RoadDataDialog duomenys: vieno kelio objekto KELD atributai (XData „KELD_lauko vardas“) ir
    /// brėžinio bendrieji duomenys (įrašas „KELD_COMMDATA“ vardinių objektų žodyne).
    /// </summary>
    public class RoadData : INotifyPropertyChanged
    {
        private readonly ObjectId m_roadEntityId;
        /// <summary>
        /// Owned by the caller, which must keep it open while the dialog is in use, because
        /// SaveData and the common-data methods open objects through it later.
        /// </summary>
        private readonly Transaction m_acTrans;
        private readonly Database m_acCurDb;
        private readonly RoadDataDialog m_dialog;
        private ObservableCollection<RoadAttribute> data;

        public RoadData(ObjectId roadEntityId, Transaction acTrans, Database acCurDb, RoadDataDialog dialog)
        {
            m_roadEntityId = roadEntityId;
            m_acTrans = acTrans;
            m_acCurDb = acCurDb;
            m_dialog = dialog;

            // Opened for read only to classify it and read XData; SaveData opens it again for
            // write.
            Entity ent = (Entity)acTrans.GetObject(roadEntityId, OpenMode.ForRead);

            // Objekto geometrijos tipas: polilinija, brūkšniavimas, kitaip taškas arba blokas
            string shapeType = "esriGeometryPoint";
            // Only Polyline and Hatch are told apart; any other entity class keeps the point type.
            if (ent is Polyline)
            {
                shapeType = "esriGeometryPolyline";
            }
            else if (ent is Hatch)
            {
                shapeType = "esriGeometryPolygon";
            }

            // Sluoksnių sąraše - tik šio geometrijos tipo KELD sluoksniai
            List<KELDDataSet.FeatureClass> features = DwgSubroutines.DataSet.GetFetures(shapeType);
            dialog.comboBoxLayer.DisplayMemberPath = "Name";
            dialog.comboBoxLayer.ItemsSource = features;

            KELDDataSet.FeatureClass feature;
            // Both conditions must hold: the layer must name a known feature class, and that class
            // must be offered for this geometry type. An entity on a KELD layer of another
            // geometry type takes the else branch, so its stored attributes are not read and the
            // user must choose a layer.
            if (DwgSubroutines.DataSet.Features.TryGetValue(ent.Layer, out feature) && features.Contains(feature))
            {
                // Objektas jau KELD sluoksnyje: sluoksnis nekeičiamas, reikšmės skaitomos iš XData
                IsEnabledFeatureSelection = false;
                Data = feature.GetRoadAttributes();
                Dictionary<string, string> values = ent.GetXDataValues(Data.Select(attr => attr.Name).ToList());
                foreach (RoadAttribute attr in Data)
                {
                    string value;
                    if (values.TryGetValue(attr.Name, out value))
                    {
                        attr.Value = value;
                        // FirstOrDefault leaves the coded value null when the stored text matches
                        // no code, while the raw text stays in Value.
                        attr.SelectedCodedValue = attr.CodedValues.FirstOrDefault(cv => cv.Code == value);
                    }
                }

                // The dialog's SelectionChanged handler reads its RoadData, which it gets only after
                // this constructor returns, so the layer is selected once the window has loaded.
                dialog.Loaded += (sender, e) => dialog.comboBoxLayer.SelectedItem = feature;
            }
            else
            {
                // Naujas objektas: atributai atsiranda parinkus sluoksnį
                IsEnabledFeatureSelection = true;
                // An empty collection rather than null, so the loops in CheckObjectData and
                // FillCommonData simply run over nothing.
                Data = new ObservableCollection<RoadAttribute>();
            }
        }

        public bool IsEnabledFeatureSelection { get; private set; }

        public ObservableCollection<RoadAttribute> Data
        {
            get { return data; }
            // Raises the event only when a different collection is assigned; adding or removing
            // items is reported by the ObservableCollection itself.
            set { if (data != value) { data = value; NotifyPropertyChanged("Data"); } }
        }

        /// <summary>
        /// Visos reikšmės tikrinamos RoadAttribute.IsValid, o privalomos (Field.Privalomas) turi
        /// būti užpildytos. Klaida rodoma ties reikšme.
        /// </summary>
        public bool CheckObjectData()
        {
            // The 'as' cast yields null when nothing is selected, which ends the check with a
            // warning.
            KELDDataSet.FeatureClass feature = m_dialog.comboBoxLayer.SelectedItem as KELDDataSet.FeatureClass;
            if (feature == null)
            {
                MessageBox.Show("Parink KELD sluoksnį.", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            bool retVal = true;
            // The loop does not stop at the first error, so every faulty attribute gets its own
            // marker. The required-value check runs only for values that already pass IsValid.
            foreach (RoadAttribute attr in Data)
            {
                if (!attr.IsValid())
                {
                    retVal = false;
                }
                else if (attr.Value.Length == 0 && feature.Fields.Any(f => f.Name == attr.Name && f.Privalomas))
                {
                    retVal = false;
                    attr.Error = "Savybės „" + attr.Name + "“ reikšmė privaloma";
                    var converter = new BrushConverter();
                    attr.ValueBackGround = (Brush)converter.ConvertFromString("#EBA28F");
                }
            }

            if (!retVal)
            {
                MessageBox.Show("Yra klaidingų arba neužpildytų privalomų savybių (klaidos aprašas - ties reikšme).", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            return retVal;
        }

        /// <summary>
        /// Objektas perkeliamas į parinktą KELD sluoksnį, reikšmės įrašomos į XData. Tuščia
        /// reikšmė lauką pašalina, kaip ir šiam sluoksniui nepriklausančius KELD laukus.
        /// </summary>
        public void SaveData()
        {
            // Relies on CheckObjectData having returned true, since it needs a selected feature
            // class.
            KELDDataSet.FeatureClass feature = (KELDDataSet.FeatureClass)m_dialog.comboBoxLayer.SelectedItem;
            // Reverse lookup from the feature class to its layer name, the key of the Features
            // dictionary; First throws InvalidOperationException if the class is not in it.
            string layerName = DwgSubroutines.DataSet.Features.First(kvp => kvp.Value == feature).Key;

            Entity ent = (Entity)m_acTrans.GetObject(m_roadEntityId, OpenMode.ForWrite);
            // The layer is prepared with SetLayer only when the entity actually changes layer, and
            // before the entity is assigned to it.
            if (ent.Layer != layerName)
            {
                m_acCurDb.SetLayer(m_acTrans, layerName, 7, "Continuous", -3, feature.Description, false);
                ent.Layer = layerName;
            }

            // All attributes are written together as a name-to-value dictionary; ToDictionary
            // throws ArgumentException if two attributes share a name.
            ent.AttachXData(m_acTrans, Data.ToDictionary(attr => attr.Name, attr => attr.Value), true);
        }

        public List<string> ReadCommonDataList()
        {
            return m_acCurDb.ReadDataFromNOD(m_acTrans, Constants.KELDCommDataDictName);
        }

        public void WriteCommonDataList(List<string> commonData)
        {
            m_acCurDb.WriteDataToNOD(m_acTrans, Constants.KELDCommDataDictName, commonData);
        }

        /// <summary>
        /// Netuščios bendrųjų duomenų reikšmės įrašomos į to paties vardo atributus
        /// (KELDDataSet.CommDataMapping).
        /// </summary>
        public void FillCommonData()
        {
            // An empty list is taken to mean that no common data has been stored yet.
            List<string> commonData = ReadCommonDataList();
            if (commonData.Count == 0)
            {
                MessageBox.Show("Bendri duomenys dar neįvesti.", "Pranešimas", MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            foreach (KeyValuePair<int, string> mapping in KELDDataSet.CommDataMapping)
            {
                // The mapping key is an index into the stored list and the value is an attribute
                // name. With a stored list of 5 items, a key of 7 fails the bound check and is
                // skipped; an empty string at a valid index is skipped too, so filling never
                // clears a value already typed.
                if (mapping.Key < commonData.Count && commonData[mapping.Key].Length > 0)
                {
                    RoadAttribute attr = Data.FirstOrDefault(a => a.Name == mapping.Value);
                    // Mapped names that the selected layer's attributes do not include are
                    // ignored.
                    if (attr != null)
                    {
                        attr.Value = commonData[mapping.Key];
                        attr.SelectedCodedValue = attr.CodedValues.FirstOrDefault(cv => cv.Code == attr.Value);
                    }
                }
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        #endregion
    }
}
