/*
 * Edits the attributes of one drawing entity in a WPF window whose DataContext is a RoadData built
 * from the entity's id, the caller's transaction and database, and this window. Layer and
 * coded-value combo boxes write into that RoadData, and the OK button saves only after
 * CheckObjectData passes. Two buttons read, edit and fill the shared common data through
 * RoadCommonDataDialog and RoadData. The window's position is kept in Settings.Default across
 * activations.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Windows;
using System.Windows.Controls;
using RenraVo.Classes;
using RenraVo.Helpers;
using SkaiTopas.Properties;

namespace RenraVo.Dialogs
{
    public partial class RoadDataDialog : Window
    {
        private RoadData m_roadData = null;

        public RoadDataDialog(ObjectId roadEntityId, Transaction acTrans, Database acCurDb)
        {
            InitializeComponent();
            
            m_roadData = new RoadData(roadEntityId, acTrans, acCurDb, this);
            DataContext = m_roadData;
        }

        /// <summary>
        /// Runs only while RoadData allows feature selection; picking a layer replaces Data with
        /// the selected feature class's attributes.
        /// </summary>
        private void comboBoxLayer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (m_roadData.IsEnabledFeatureSelection && comboBoxLayer.SelectedItem != null)
            {
                var featureClass = comboBoxLayer.SelectedItem as KELDDataSet.FeatureClass;
                m_roadData.Data = featureClass.GetRoadAttributes();
            }
        }


        /// <summary>
        /// The combo's DataContext is its row's RoadAttribute, and the Code, not the Name, goes
        /// into Value, which is what IsValid matches against the coded values.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.Source != null)
            {
                System.Windows.Controls.ComboBox cb = e.Source as System.Windows.Controls.ComboBox;
                if (cb.SelectedItem != null)
                {
                    KELDDataSet.CodedValue codedvalue = cb.SelectedItem as KELDDataSet.CodedValue;
                    if (codedvalue != null)
                    {
                        RoadAttribute roadAttribute = cb.DataContext as RoadAttribute;
                        if (roadAttribute != null) roadAttribute.Value = codedvalue.Code;
                    }
                }
            }
        }

        /// <summary>
        /// When the check fails the window stays open; setting DialogResult closes it only after
        /// SaveData has run.
        /// </summary>
        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            if (m_roadData.CheckObjectData())
            {
                m_roadData.SaveData();
                this.DialogResult = true;
            }
        }

        private void btnDialogCommData_Click(object sender, RoutedEventArgs e)
        {
            var rceDLG = new RoadCommonDataDialog();
            {
                rceDLG.Owner = this;
                rceDLG.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                rceDLG.SetFieldValues(m_roadData.ReadCommonDataList());
                rceDLG.ShowDialog();
                // The cast reads the nullable DialogResult, which holds true or false once
                // ShowDialog returns; only true writes the thirteen edited values back.
                if ((bool) rceDLG.DialogResult)
                {
                    m_roadData.WriteCommonDataList(rceDLG.GetFieldList());
                }
            };

        }


        private void btnDialogFillCommData_Click(object sender, RoutedEventArgs e)
        {
            m_roadData.FillCommonData();            
        }

        /// <summary>
        /// The stored position is reapplied on every activation and Window_Deactivated saves it, so
        /// a window that is moved and then left keeps its new place.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            this.Left = Settings.Default.RoadDataDialogLeft;
            this.Top = Settings.Default.RoadDataDialogTop;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Settings.Default.RoadDataDialogLeft = this.Left;
            Settings.Default.RoadDataDialogTop = this.Top;
        }

    }
}
