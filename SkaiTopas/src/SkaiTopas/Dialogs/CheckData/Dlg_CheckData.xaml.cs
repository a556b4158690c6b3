/*
 * Shows check results in a WPF window and, when one result is double-clicked, marks it light blue,
 * selects its drawing objects in the active AutoCAD document and zooms the view to the box around
 * all of them. That box is widened by 3 units on X and Y through zoomExtentsIncreaseDistance. The
 * window's position is restored from the application settings each time it is activated and stored
 * back each time it is deactivated, so a move made while the window is active is kept.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using System.Data;
using DataTable = System.Data.DataTable;
using SkaiTopas.Properties;

using SkaiTopas.Dialogs.CheckData;
using Color = System.Windows.Media.Color;
using Autodesk.AutoCAD.Geometry;

namespace SkaiTopas.Dialogs.CheckData
{
    /// <summary>
    /// Interaction logic for Dlg_CheckData.xaml
    /// </summary>
    public partial class Dlg_CheckData : Window
    {
        //---------------------------------------------------------
        Vector3d zoomExtentsIncreaseDistance = new Vector3d(3, 3, 0);
        private void LvCheckDataResults_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // SelectedValue is null when the double-click lands where no row is selected, and the
            // handler then does nothing.
            CheckDataResult res = (CheckDataResult)((System.Windows.Controls.ListView)sender).SelectedValue;
            if (res == null) return;
            // The brush is never reset here, so every result the user has opened stays light blue.
            res.MessageBackgroundColor = new SolidColorBrush(Colors.LightBlue);

            //---------------------------------------------------------
            if (res.Objects.Count > 0)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                Database db = doc.Database;
                Editor ed = doc.Editor;
                //---------------------------------------------------------
                using (doc.LockDocument())
                {
                    try
                    {
                        // The collection is copied into an array for SetImpliedSelection; q starts
                        // at -1 so that the first object lands at index 0.
                        ObjectId[] objIdsInRule = new ObjectId[res.Objects.Count];
                        int q = -1;
                        foreach (ObjectId id in res.Objects)
                        {
                            q++;
                            objIdsInRule[q] = id;
                        }
                        // Unlike the topology dialog, no empty selection is set first.
                        ed.SetImpliedSelection(objIdsInRule);
                        using (Transaction t = db.TransactionManager.StartTransaction())
                        {
                            Point3d startPoint = Point3d.Origin;
                            Point3d endPoint = Point3d.Origin;
                            // The loop builds the union of all extents in X and Y; for example,
                            // (0,0)-(10,5) and (-2,3)-(4,8) give (-2,0)-(10,8).
                            for (int i = 0; i < objIdsInRule.Length; i++)
                            {
                                // An id that does not open as an Entity, or an entity without
                                // extents, throws, and the catch below reports it.
                                Autodesk.AutoCAD.DatabaseServices.Extents3d _tempExt = ((Entity)t.GetObject(objIdsInRule[i], OpenMode.ForRead)).GeometricExtents;
                                Point3d _tempStartPoint = _tempExt.MinPoint;
                                Point3d _tempEndPoint = _tempExt.MaxPoint;
                                // The first object seeds both corners, so for i == 0 none of the
                                // four comparisons below changes anything.
                                if (i == 0)
                                {
                                    startPoint = _tempStartPoint;
                                    endPoint = _tempEndPoint;
                                }
                                // Each corner rebuilt here gets Z = 0, so the resulting box lies
                                // flat in the XY plane.
                                if (startPoint.X > _tempStartPoint.X) { startPoint = new Point3d(_tempStartPoint.X, startPoint.Y, 0); }
                                if (startPoint.Y > _tempStartPoint.Y) { startPoint = new Point3d(startPoint.X, _tempStartPoint.Y, 0); }
                                if (endPoint.X < _tempEndPoint.X) { endPoint = new Point3d(_tempEndPoint.X, endPoint.Y, 0); }
                                if (endPoint.Y < _tempEndPoint.Y) { endPoint = new Point3d(endPoint.X, _tempEndPoint.Y, 0); }
                            }

                            // The margin is added on both sides: (-2,0)-(10,8) becomes
                            // (-5,-3)-(13,11).
                            endPoint = endPoint.Add(zoomExtentsIncreaseDistance);
                            startPoint = startPoint.Subtract(zoomExtentsIncreaseDistance);

                            Autodesk.AutoCAD.DatabaseServices.Extents3d ext = new Extents3d(startPoint, endPoint);
                            ed.Zoom(ext);
                            t.Commit();
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // Any exception from reading, selecting or zooming is shown in a message
                        // box and the handler ends.
                        System.Windows.MessageBox.Show("Klaida: " + ex.Message, "Klaida!", MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
            }
        }
        //---------------------------------------------------------

        private void Window_Activated(object sender, EventArgs e)
        {
            // Activated fires every time the window gains focus, so the position last saved on
            // deactivation is applied again.
            this.Left = Settings.Default.DlgCheckData_Left;
            this.Top = Settings.Default.DlgCheckData_Top;
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Settings.Default.DlgCheckData_Left = this.Left;
            Settings.Default.DlgCheckData_Top = this.Top;
        }
        //---------------------------------------------------------
    }
}
