/*
 * Runs an interactive hatch command for one picked region and hosts a per-document diagnostics
 * window. XHatch normalises the allowed linetype names, asks for an interior point, collects
 * matching segments from the drawing and asks the geometry code for the boundary enclosing that
 * point. A boundary failure is written to the command line, and its offending objects are listed
 * in XHatchDiagnosticsWindow. A successful boundary goes to a preview that draws risk markers and
 * asks the user to confirm. The diagnostics windows are kept in a static per-document map, so
 * later calls refresh the same window instead of opening another.
 */
#pragma warning disable CA1416 // AutoCAD API callbacks are confirmed on 64-bit Windows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using CadApplication = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace SkaiTopas
{
    public class XHatchCommands
    {
        private const string CadPlatformName = "AutoCAD";

        /// <summary>
        /// Carries the style values passed to the preview. The parameterless constructor supplies a
        /// SOLID pattern at scale 1 and angle 0, on layer "0" with linetype "ByLayer", linetype
        /// scale 1 and elevation 0.
        /// </summary>
        public sealed class HatchProperties
        {
            public string PatternName;
            public double Scale;
            public double Angle;
            public Autodesk.AutoCAD.Colors.Color Color;
            public Autodesk.AutoCAD.Colors.Color BackgroundColor;
            public Autodesk.AutoCAD.Colors.Transparency Transparency;
            public string LayerName;
            public string LinetypeName;
            public double LinetypeScale;
            public double Elevation;

            public HatchProperties(string patternName, double scale, double angle, Autodesk.AutoCAD.Colors.Color color, Autodesk.AutoCAD.Colors.Color backgroundColor, Autodesk.AutoCAD.Colors.Transparency transparency, string layerName, string linetypeName, double linetypeScale, double elevation)
            {
                PatternName = patternName;
                Scale = scale;
                Angle = angle;
                Color = color;
                BackgroundColor = backgroundColor;
                Transparency = transparency;
                LayerName = layerName;
                LinetypeName = linetypeName;
                LinetypeScale = linetypeScale;
                Elevation = elevation;
            }

            public HatchProperties()
            {
                PatternName = "SOLID";
                Scale = 1.0;
                Angle = 0.0;
                Color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 256);
                BackgroundColor = Autodesk.AutoCAD.Colors.Color.FromColorIndex(Autodesk.AutoCAD.Colors.ColorMethod.ByAci, 257);
                Transparency = new Autodesk.AutoCAD.Colors.Transparency(51);
                LayerName = "0";
                LinetypeName = "ByLayer";
                LinetypeScale = 1.0;
                Elevation = 0.0;
            }
        }

        /// <summary>
        /// The argument checks at the top throw. Inside the try block, errors are written to the
        /// command line instead of propagating, and a cancelled point prompt returns without any
        /// message.
        /// </summary>
        public static void XHatch(
            System.Collections.Generic.IEnumerable<string> AllowedLinetypes,
            HatchProperties hatchProperties)
        {
            if (AllowedLinetypes == null) throw new ArgumentNullException("AllowedLinetypes");
            if (hatchProperties == null) throw new ArgumentNullException("hatchProperties");

            // Blank entries are dropped, the rest are trimmed, and matching ignores case, so {"
            // Cont ", "CONT", ""} collapses to a single name; a list with nothing left throws
            // ArgumentException.
            var allowed = new System.Collections.Generic.HashSet<string>(
                System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.Where(AllowedLinetypes, x => !string.IsNullOrWhiteSpace(x)),
                    x => x.Trim()),
                StringComparer.OrdinalIgnoreCase);
            if (allowed.Count == 0) throw new ArgumentException("AllowedLinetypes sąrašas tuščias.", "AllowedLinetypes");

            Document doc = CadApplication.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            PromptPointOptions ppo = new PromptPointOptions("\nParink plotinio topografinio objekto vidaus tašką: ");
            PromptPointResult ppr = ed.GetPoint(ppo);
            if (ppr.Status != PromptStatus.OK) return;

            // Only X and Y of the picked point are kept, because the boundary search works with 2D
            // points.
            var clickPoint = new Point2d(ppr.Value.X, ppr.Value.Y);

            try
            {
                var rawSegments = XHatchCadGeometry.CollectAllowedSegments(db, allowed);
                // An empty list resets an already open diagnostics window for this document and
                // does nothing when none is open, so issues from an earlier run are not left on
                // show.
                XHatchDiagnosticsWindow.Update(doc, new System.Collections.Generic.List<XCleanCadGeometry.IncorrectObjectInfo>(), "XHATCH");

                if (rawSegments.Count == 0)
                {
                    ed.WriteMessage("\nKlaida. Nerasta brūkšniavimui tinkamų polilinijų. ");
                    return;
                }

                // Any Failure other than None means there is no usable outer boundary, and the
                // Issues it carries are turned into object rows for the diagnostics window.
                XHatchGeometry.HatchBoundaryResult boundaryResult = XHatchGeometry.BuildHatchBoundary(rawSegments, clickPoint);
                if (boundaryResult.Failure != XHatchGeometry.BoundaryFailure.None)
                {
                    ed.WriteMessage(GetBoundaryErrorMessage(boundaryResult.Failure));
                    XHatchDiagnosticsWindow.Update(
                        doc,
                        XHatchCadGeometry.CollectBoundaryErrorObjects(db, boundaryResult.Issues, modelSpace: false),
                        "XHATCH");
                    return;
                }

                // The risk vertices are computed once, so the same points are drawn inside the
                // confirmation callback and again after the preview.
                System.Collections.Generic.List<Point2d> riskPoints = XHatchGeometry.GetBoundaryRiskVertices(boundaryResult);
                bool confirmed;
                try
                {
                    // The callback draws the risk markers and then asks Taip/Ne. The preview
                    // receives the outer boundary, the direct holes, the hatch style and the
                    // boundary origin.
                    confirmed = XHatchCadGeometry.ShowPreviewAndConfirm(
                        db,
                        ed,
                        boundaryResult.Outer,
                        boundaryResult.DirectHoles,
                        hatchProperties,
                        delegate
                        {
                            XHatchCadGeometry.DrawRiskMarkers(ed, riskPoints);
                            return ConfirmPreview(ed, riskPoints.Count > 0);
                        },
                        boundaryResult.Origin);
                }
                finally
                {
                    // Runs after the preview whether it confirmed, declined or threw, so the
                    // marker call made before the prompt is always followed by this second one.
                    XHatchCadGeometry.DrawRiskMarkers(ed, riskPoints);
                }

                if (confirmed) ed.WriteMessage("\nBrūkšniavimas sukurtas. ");
                else ed.WriteMessage("\nAtšaukta. ");
            }
            catch (Exception ex)
            {
                // The Autodesk runtime exception, aliased here as Exception, derives from
                // System.Exception, so its handler has to come first; its message is labelled with
                // the platform name.
                ed.WriteMessage("\n{0} API klaida: {1}", CadPlatformName, ex.Message);
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\nKlaida: {0}", ex.Message);
            }
        }

        /// <summary>
        /// PointOutside and RequiredBoundaryMissing share one message. A value outside the listed
        /// cases throws ArgumentOutOfRangeException, which XHatch's general handler then writes to
        /// the command line.
        /// </summary>
        private static string GetBoundaryErrorMessage(XHatchGeometry.BoundaryFailure failure)
        {
            switch (failure)
            {
                case XHatchGeometry.BoundaryFailure.NoAtomicSegments:
                    return "\nKlaida. Nepavyko suformuoti topologinių segmentų. ";
                case XHatchGeometry.BoundaryFailure.InvalidGraph:
                    return "\nKlaida. Nepavyko suformuoti topologinio grafo. ";
                case XHatchGeometry.BoundaryFailure.OpenBoundary:
                    return "\nKlaida. Neužsidaro nė vienas kontūras. ";
                case XHatchGeometry.BoundaryFailure.NoFaces:
                    return "\nKlaida. Nepavyko rasti nė vienos uždaros srities. ";
                case XHatchGeometry.BoundaryFailure.InvalidInput:
                    return "\nKlaida. Pasirinktą sritį formuojančios polilinijos turi lankinių segmentų. Kliudantys objektai pateikti diagnostikos lange.";
                case XHatchGeometry.BoundaryFailure.PointOutside:
                case XHatchGeometry.BoundaryFailure.RequiredBoundaryMissing:
                    return "\nKlaida. Nurodytos srities neįmanoma užpildyti taisyklingu plotiniu objektu.";
                default:
                    throw new ArgumentOutOfRangeException("failure");
            }
        }

        /// <summary>
        /// Taip is the default. Enter gives PromptStatus.None, which AllowNone permits, and both
        /// Enter and Taip return true; Ne or a cancelled prompt returns false. The risk warning is
        /// added to the prompt only when risk vertices exist.
        /// </summary>
        private static bool ConfirmPreview(Editor ed, bool hasBoundaryRisks)
        {
            string riskMessage = hasBoundaryRisks
                ? "Dėmesio: kuriamo objekto kontūre yra kraštinių, kurių ilgis ≤ 1 cm, arba viršūnių, kurių atstumas iki kitų kontūro segmentų ≤ 1 cm. " : string.Empty;
            var pko = new PromptKeywordOptions("\nPeržiūra. " + riskMessage + "Sukurti objektą? [Taip/Ne] <Taip>: ");
            // The keywords are already written into the prompt text, so automatic appending is
            // turned off to avoid showing them twice.
            pko.AppendKeywordsToMessage = false;
            pko.AllowNone = true;
            pko.Keywords.Add("Taip");
            pko.Keywords.Add("Ne");

            PromptResult res = ed.GetKeywords(pko);
            return res.Status == PromptStatus.None || (res.Status == PromptStatus.OK && string.Equals(res.StringResult, "Taip", StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// A modeless list of the objects that block filling in one document. Clicking a row zooms to
    /// and selects the object and turns the row grey, and the list is disabled once its drawing is
    /// being destroyed.
    /// </summary>
    internal sealed class XHatchDiagnosticsWindow : Window
    {
        /// <summary>
        /// Holds at most one window per document. An entry is removed when its document is
        /// destroyed or when the window registered for it closes.
        /// </summary>
        private static readonly Dictionary<Document, XHatchDiagnosticsWindow> Windows = new Dictionary<Document, XHatchDiagnosticsWindow>();

        private readonly Document document;
        private readonly DocumentCollection documents;
        private readonly DataGrid grid;
        private readonly TextBlock summary;
        private readonly TextBlock status;
        /// <summary>
        /// Replaced as a whole on each Refresh, so a row object from an earlier list no longer
        /// passes the Contains check in NavigateToRow.
        /// </summary>
        private List<DiagnosticRow> rows = new List<DiagnosticRow>();
        /// <summary>
        /// Both flags stop queued navigation once the drawing or the window has gone.
        /// </summary>
        private bool documentClosed;
        private bool windowClosed;

        /// <summary>
        /// With no window and no issues, nothing happens. A new window is registered, filled and
        /// shown; if showing it fails, the window is closed and the exception rethrown. An existing
        /// window is always refreshed, even to an empty list, but it is restored from minimised and
        /// activated only when there are issues.
        /// </summary>
        internal static void Update(Document document, List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects, string commandName)
        {
            XHatchDiagnosticsWindow window;
            bool exists = Windows.TryGetValue(document, out window);
            if (!exists && incorrectObjects.Count == 0) return;
            if (!exists)
            {
                window = new XHatchDiagnosticsWindow(document);
                Windows.Add(document, window);
                window.Refresh(incorrectObjects);
                try
                {
                    CadApplication.ShowModelessWindow(window);
                }
                catch
                {
                    window.Close();
                    throw;
                }
            }
            else
            {
                window.Refresh(incorrectObjects);
                if (incorrectObjects.Count > 0)
                {
                    if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
                    window.Activate();
                }
            }

            // The command-line note is written for new and existing windows alike whenever the
            // list is non-empty.
            if (incorrectObjects.Count > 0)
            {
                document.Editor.WriteMessage(
                    "\nUžpildymui kliudantys linijiniai EO pateikti diagnostikos lange ({0}).\n" +
                    "Paspausk eilutę, kad priartintum ir parinktum originalą.",
                    incorrectObjects.Count);
            }
        }

        /// <summary>
        /// Builds the layout in code: a summary at the top, a bar at the bottom with status text
        /// and a close button, and the grid in the remaining space. It also hooks document
        /// destruction so the list can be disabled when its drawing goes away.
        /// </summary>
        private XHatchDiagnosticsWindow(Document document)
        {
            this.document = document;
            documents = CadApplication.DocumentManager;

            Title = "Užpildymui kliudantys objektai – " + System.IO.Path.GetFileName(document.Name);
            Width = 1080D;
            Height = 510D;
            MinWidth = 760D;
            MinHeight = 320D;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            DockPanel root = new DockPanel { Margin = new Thickness(12D) };
            root.Background = SystemColors.WindowBrush;

            summary = new TextBlock
            {
                Margin = new Thickness(0D, 0D, 0D, 10D),
                TextWrapping = TextWrapping.Wrap
            };
            DockPanel.SetDock(summary, Dock.Top);
            root.Children.Add(summary);

            DockPanel actions = new DockPanel { Margin = new Thickness(0D, 10D, 0D, 0D) };
            Button close = new Button
            {
                Content = "Uždaryti",
                MinWidth = 95D,
                Padding = new Thickness(12D, 5D, 12D, 5D),
                Margin = new Thickness(12D, 0D, 0D, 0D)
            };
            close.Click += delegate { Close(); };
            DockPanel.SetDock(close, Dock.Right);
            // The close button is docked right before the status text is added, so the status text
            // fills the rest of the bar to its left.
            actions.Children.Add(close);
            status = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
            actions.Children.Add(status);
            DockPanel.SetDock(actions, Dock.Bottom);
            root.Children.Add(actions);

            grid = new DataGrid
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                SelectionMode = DataGridSelectionMode.Single,
                SelectionUnit = DataGridSelectionUnit.FullRow,
                EnableRowVirtualization = true,
                EnableColumnVirtualization = true
            };
            // Each binding path names a DiagnosticRow property, and each of these columns has a
            // fixed width.
            grid.Columns.Add(Column("Handle", "Handle", 85D));
            grid.Columns.Add(Column("Tipas", "TypeName", 115D));
            grid.Columns.Add(Column("Sluoksnis", "LayerName", 110D));
            grid.Columns.Add(Column("Linijos tipas", "LinetypeName", 110D));
            // The width passed here is replaced at once by a star width, so the reason column
            // takes the remaining grid width and wraps its text.
            DataGridTextColumn reason = Column("Priežastis", "Reason", 0D);
            reason.Width = new DataGridLength(1D, DataGridLengthUnitType.Star);
            reason.MinWidth = 250D;
            Style wrappedText = new Style(typeof(TextBlock));
            wrappedText.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
            reason.ElementStyle = wrappedText;
            grid.Columns.Add(reason);

            // The same visited trigger is set on both rows and cells, so a visited row shows grey
            // across its cells as well.
            grid.RowStyle = VisitedStyle(typeof(DataGridRow));
            grid.CellStyle = VisitedStyle(typeof(DataGridCell));
            grid.PreviewMouseLeftButtonUp += OnRowClick;
            // The grid is added last, so the DockPanel's last-child fill gives it the space left
            // between the summary and the button bar.
            root.Children.Add(grid);

            Content = root;
            // The document collection holds a reference to this handler until OnWindowClosed
            // removes it.
            documents.DocumentToBeDestroyed += OnDocumentClosing;
            Closed += OnWindowClosed;
        }

        /// <summary>
        /// Creates a text column bound by name to a row property, with the given fixed width.
        /// </summary>
        private static DataGridTextColumn Column(string header, string property, double width)
        {
            DataGridTextColumn column = new DataGridTextColumn();
            column.Header = header;
            column.Binding = new Binding(property);
            column.Width = new DataGridLength(width);
            return column;
        }

        /// <summary>
        /// Builds a style whose DataTrigger paints a light grey background with black text while
        /// the bound Visited is true. Because DiagnosticRow raises PropertyChanged, the colour
        /// changes as soon as a row is visited.
        /// </summary>
        private static Style VisitedStyle(Type targetType)
        {
            Style style = new Style(targetType);
            DataTrigger trigger = new DataTrigger
            {
                Binding = new Binding(nameof(DiagnosticRow.Visited)),
                Value = true
            };
            trigger.Setters.Add(new Setter(Control.BackgroundProperty, System.Windows.Media.Brushes.LightGray));
            trigger.Setters.Add(new Setter(Control.ForegroundProperty, System.Windows.Media.Brushes.Black));
            style.Triggers.Add(trigger);
            return style;
        }

        /// <summary>
        /// Rebuilds the rows from the given list and clears any user sort, including the column
        /// arrows, so the new list appears in the order supplied. It then rewrites the title,
        /// summary and status text; with an empty list, the summary says nothing was found.
        /// </summary>
        private void Refresh(List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects)
        {
            rows = new List<DiagnosticRow>();
            foreach (XCleanCadGeometry.IncorrectObjectInfo info in incorrectObjects) rows.Add(new DiagnosticRow(info));

            grid.Items.SortDescriptions.Clear();
            foreach (DataGridColumn column in grid.Columns) column.SortDirection = null;
            grid.ItemsSource = rows;
            Title = "Užpildymui kliudantys objektai – " + System.IO.Path.GetFileName(document.Name);
            summary.Text = rows.Count == 0
                ? "Užpildymui kliudančių objektų nenustatyta. Langą gali uždaryti."
                : "Užpildymui kliudančių linijinių EO: " + rows.Count.ToString() +
                    ". Paspausk eilutę, kad priartintum ir parinktum objektą brėžinyje.";
            status.Text = "Pilka eilutė reiškia aplankytą objektą. Pataisęs objektus, vykdyk komandą iš naujo.";
        }

        /// <summary>
        /// Handles mouse-up anywhere on the grid. ContainerFromElement walks up from the clicked
        /// element to its DataGridRow, so clicks on headers or empty space find no row and are
        /// ignored.
        /// </summary>
        private void OnRowClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source == null) return;
            DataGridRow clickedRow = ItemsControl.ContainerFromElement(grid, source) as DataGridRow;
            DiagnosticRow row = clickedRow == null ? null : clickedRow.Item as DiagnosticRow;
            if (row == null) return;

            // Let the native selection show first; recentering after that prevents grid scrolling from
            // changing which DataGrid item was under the pointer.
            Dispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.Background,
                new Action(delegate { NavigateToRow(row); }));
        }

        /// <summary>
        /// Runs later from the dispatcher queue, so it first drops the request when the window or
        /// drawing has closed or the row belongs to a list replaced by a later Refresh. Visited is
        /// set only when the zoom-and-select call returns without throwing, and its returned text
        /// is added to the status line; an exception's message is shown there instead.
        /// </summary>
        private void NavigateToRow(DiagnosticRow row)
        {
            if (windowClosed || documentClosed || !rows.Contains(row)) return;
            try
            {
                string result = XCleanCadGeometry.ZoomAndSelectIncorrectObject(document, row.Info.Id, "komandą");
                row.Visited = true;
                status.Text = "Parinktas objektas " + row.Handle + ". " + result;
            }
            catch (System.Exception ex)
            {
                status.Text = "Objekto " + row.Handle + " nepavyko parinkti: " + ex.Message;
            }
        }

        /// <summary>
        /// Fires for every document being destroyed, so it checks for its own. It removes the map
        /// entry and disables the grid but leaves the window open for the user to close.
        /// </summary>
        private void OnDocumentClosing(object sender, DocumentCollectionEventArgs e)
        {
            if (!ReferenceEquals(e.Document, document)) return;
            documentClosed = true;
            Windows.Remove(document);
            grid.IsEnabled = false;
            status.Text = "Šis brėžinys uždarytas. Sąrašas nebeaktyvus; langą gali uždaryti.";
        }

        /// <summary>
        /// Removes the map entry only while it still points to this instance, then unhooks the
        /// document event.
        /// </summary>
        private void OnWindowClosed(object sender, EventArgs e)
        {
            windowClosed = true;
            XHatchDiagnosticsWindow current;
            if (Windows.TryGetValue(document, out current) && ReferenceEquals(current, this)) Windows.Remove(document);
            documents.DocumentToBeDestroyed -= OnDocumentClosing;
        }

        /// <summary>
        /// Wraps one incorrect-object record for binding. Reason joins all of the record's reasons
        /// with single spaces, and Visited raises PropertyChanged only when its value actually
        /// changes.
        /// </summary>
        private sealed class DiagnosticRow : INotifyPropertyChanged
        {
            internal readonly XCleanCadGeometry.IncorrectObjectInfo Info;
            private bool visited;
            internal DiagnosticRow(XCleanCadGeometry.IncorrectObjectInfo info) { Info = info; }
            public string Handle { get { return Info.Handle; } }
            public string TypeName { get { return Info.TypeName; } }
            public string LayerName { get { return Info.LayerName; } }
            public string LinetypeName { get { return Info.LinetypeName; } }
            public string Reason { get { return string.Join(" ", Info.Reasons); } }
            public bool Visited
            {
                get { return visited; }
                set
                {
                    if (visited == value) return;
                    visited = value;
                    PropertyChangedEventHandler changed = PropertyChanged;
                    if (changed != null) changed(this, new PropertyChangedEventArgs(nameof(Visited)));
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
#pragma warning restore CA1416
