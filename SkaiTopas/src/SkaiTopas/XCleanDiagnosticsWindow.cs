/*
 * Shows, for each drawing, one modeless list of the line objects that failed the checks or took
 * part in a rejected cleanup plan, and lets the user click a row to zoom to and select that
 * object. Update is the only entry point: it reuses the window already registered for the document
 * in a static map, or builds, fills and shows a new one, and then writes a count to the command
 * line. A row click queues navigation through the dispatcher, marks the row visited and reports in
 * the status line. Closing the drawing disables the list and drops it from the map; closing the
 * window also removes it and unhooks the document event.
 */
using Autodesk.AutoCAD.ApplicationServices;
using ADApp = Autodesk.AutoCAD.ApplicationServices.Application;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace SkaiTopas
{
    internal sealed class XCleanDiagnosticsWindow : Window
    {
        /// <summary>
        /// Holds at most one window per document; entries are removed when the document is
        /// destroyed or the window closes, whichever comes first.
        /// </summary>
        private static readonly Dictionary<Document, XCleanDiagnosticsWindow> Windows =
            new Dictionary<Document, XCleanDiagnosticsWindow>();

        /// <summary>
        /// Wraps one info record for binding; only Visited changes, and it raises PropertyChanged
        /// so the grey row and cell triggers update without rebuilding the grid.
        /// </summary>
        private sealed class DiagnosticRow : INotifyPropertyChanged
        {
            internal readonly XCleanCadGeometry.IncorrectObjectInfo Info;
            private bool visited;

            internal DiagnosticRow(XCleanCadGeometry.IncorrectObjectInfo info)
            {
                Info = info;
            }

            public string Handle { get { return Info.Handle; } }
            public string TypeName { get { return Info.TypeName; } }
            public string LayerName { get { return Info.LayerName; } }
            public string LinetypeName { get { return Info.LinetypeName; } }
            /// <summary>
            /// All reasons for one object are joined with single spaces into one cell.
            /// </summary>
            public string Reason { get { return String.Join(" ", Info.Reasons); } }
            public string RoleName { get { return Info.RoleName; } }
            public bool Visited
            {
                get { return visited; }
                set
                {
                    // Equal values raise nothing, so clicking an already visited row again fires
                    // no event.
                    if (visited == value)
                        return;
                    visited = value;
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs("Visited"));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }

        private readonly Document document;
        private readonly DocumentCollection documents;
        /// <summary>
        /// Replaced on each Refresh; NavigateToRow checks membership so a click queued before a
        /// refresh is ignored.
        /// </summary>
        private List<DiagnosticRow> rows = new List<DiagnosticRow>();
        private readonly DataGrid grid;
        private readonly DataGridTextColumn roleColumn;
        private readonly TextBlock summary;
        private readonly TextBlock status;
        /// <summary>
        /// Both flags are read by NavigateToRow, which runs later on the dispatcher and must not
        /// touch a closed drawing or window.
        /// </summary>
        private bool documentClosed;
        private bool windowClosed;

        internal static void Update(
            Document document,
            List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects,
            bool geometryConflict = false)
        {
            XCleanDiagnosticsWindow window;
            bool hadWindow = Windows.TryGetValue(document, out window);

            // With no window and nothing to report, nothing is created, so a clean run never opens
            // a window; an existing window is still refreshed with an empty list so it shows its
            // all-clear text.
            if (!hadWindow && incorrectObjects.Count == 0)
                return;

            if (!hadWindow)
            {
                // The window is registered and filled before it is shown; if showing fails it is
                // closed and the exception passes on to the caller.
                window = new XCleanDiagnosticsWindow(document);
                Windows.Add(document, window);
                window.Refresh(incorrectObjects, geometryConflict);
                try
                {
                    ADApp.ShowModelessWindow(window);
                }
                catch
                {
                    window.Close();
                    throw;
                }
            }
            else
            {
                window.Refresh(incorrectObjects, geometryConflict);
                // Only a non-empty list restores and activates the window; an all-clear refresh
                // updates it quietly.
                if (incorrectObjects.Count > 0)
                {
                    if (window.WindowState == WindowState.Minimized)
                        window.WindowState = WindowState.Normal;
                    window.Activate();
                }
            }

            if (incorrectObjects.Count > 0)
            {
                document.Editor.WriteMessage(
                    (geometryConflict
                        ? "\nTaisymo planas atmestas. Susijusių linijinių EO: {0}."
                        : "\nRasta nekorektiškų linijinių EO: {0}. Taisymas nevykdytas.") +
                    " Originalūs linijiniai EO nepakeisti." +
                    "\nObjektų sąrašas pateiktas XCLEAN lange. Paspausk eilutę, kad priartintum ir parinktum originalą.",
                    incorrectObjects.Count);
            }
        }

        /// <summary>
        /// The title set here is overwritten by Refresh, which Update always calls before showing.
        /// The summary is docked at the top, the footer with the status and close button at the
        /// bottom, and the grid, added last, fills the rest.
        /// </summary>
        private XCleanDiagnosticsWindow(Document document)
        {
            this.document = document;
            documents = ADApp.DocumentManager;
            Title = "XCLEAN – nekorektiški objektai – " + Path.GetFileName(document.Name);
            Width = 1080;
            Height = 510;
            MinWidth = 760;
            MinHeight = 320;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var root = new DockPanel { Margin = new Thickness(12), Background = SystemColors.WindowBrush };
            summary = new TextBlock { Margin = new Thickness(0, 0, 0, 10), TextWrapping = TextWrapping.Wrap };
            DockPanel.SetDock(summary, Dock.Top);
            root.Children.Add(summary);

            var footer = new DockPanel { Margin = new Thickness(0, 10, 0, 0) };
            var close = new Button { Content = "Uždaryti", MinWidth = 95, Padding = new Thickness(12, 5, 12, 5), Margin = new Thickness(12, 0, 0, 0) };
            close.Click += delegate { Close(); };
            DockPanel.SetDock(close, Dock.Right);
            footer.Children.Add(close);
            status = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
            footer.Children.Add(status);
            DockPanel.SetDock(footer, Dock.Bottom);
            root.Children.Add(footer);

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
            grid.Columns.Add(Column("Handle", "Handle", 85));
            // Hidden by default; Refresh shows it only for a geometry conflict.
            roleColumn = Column("Vaidmuo", "RoleName", 230);
            roleColumn.Visibility = Visibility.Collapsed;
            grid.Columns.Add(roleColumn);
            grid.Columns.Add(Column("Tipas", "TypeName", 115));
            grid.Columns.Add(Column("Sluoksnis", "LayerName", 110));
            grid.Columns.Add(Column("Linijos tipas", "LinetypeName", 110));
            // The width passed is replaced by a star width, so this column takes all remaining
            // space but never less than 250.
            var reason = Column("Priežastis", "Reason", 0);
            reason.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
            reason.MinWidth = 250;
            var wrap = new Style(typeof(TextBlock));
            wrap.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
            reason.ElementStyle = wrap;
            roleColumn.ElementStyle = wrap;
            grid.Columns.Add(reason);
            // The same Visited trigger is set on rows and on cells so both turn light grey with
            // black text once visited.
            grid.RowStyle = VisitedStyle(typeof(DataGridRow));
            grid.CellStyle = VisitedStyle(typeof(DataGridCell));
            // Mouse-up on the grid is used instead of selection changes, so clicking the already
            // selected row navigates again; OnRowClick filters out clicks outside rows.
            grid.PreviewMouseLeftButtonUp += OnRowClick;
            root.Children.Add(grid);
            Content = root;

            // Unsubscribed in OnWindowClosed; while subscribed, the document collection keeps a
            // reference to this window.
            documents.DocumentToBeDestroyed += OnDocumentClosing;
            Closed += OnWindowClosed;
        }

        /// <summary>
        /// Binds by property name on DiagnosticRow; a misspelled name yields an empty column, not
        /// an error.
        /// </summary>
        private static DataGridTextColumn Column(string header, string property, double width)
        {
            var column = new DataGridTextColumn();
            column.Header = header;
            column.Binding = new Binding(property);
            column.Width = new DataGridLength(width);
            return column;
        }

        private static Style VisitedStyle(Type targetType)
        {
            var style = new Style(targetType);
            var visitedTrigger = new DataTrigger { Binding = new Binding("Visited"), Value = true };
            visitedTrigger.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.LightGray));
            visitedTrigger.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            style.Triggers.Add(visitedTrigger);
            return style;
        }

        /// <summary>
        /// Rebuilds rows in the order given, clears any user sort (both the sort descriptions and
        /// the header arrows) so that order is shown, and switches texts and the role column
        /// between check-failure and conflict modes.
        /// </summary>
        private void Refresh(List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects, bool geometryConflict)
        {
            rows = new List<DiagnosticRow>();
            foreach (XCleanCadGeometry.IncorrectObjectInfo info in incorrectObjects)
                rows.Add(new DiagnosticRow(info));

            grid.Items.SortDescriptions.Clear();
            foreach (DataGridColumn column in grid.Columns)
                column.SortDirection = null;
            roleColumn.Visibility = geometryConflict ? Visibility.Visible : Visibility.Collapsed;
            grid.ItemsSource = rows;
            Title = "XCLEAN – " + (geometryConflict ? "taisymo plano konfliktas" : "nekorektiški objektai") +
                " – " + Path.GetFileName(document.Name);
            summary.Text = rows.Count == 0
                ? "Pradinės linijinių EO patikros klaidų nerasta. Langą gali uždaryti."
                : (geometryConflict ? "Taisymo plano konflikte dalyvaujančių linijinių EO: "
                    : "Nekorektiškų linijinių EO: ") +
                    rows.Count + ". Paspausk eilutę, kad priartintum ir parinktum objektą brėžinyje.";
            status.Text = geometryConflict
                ? "Originalūs linijiniai EO nepakeisti. Pirmiausia patikrink korekcijos šaltinį, jei jis nurodytas. Pilka eilutė reiškia aplankytą objektą."
                : "Pilka eilutė reiškia aplankytą objektą. Pataisęs objektus, vykdyk XCLEAN iš naujo.";
        }

        private void OnRowClick(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as DependencyObject;
            if (source == null)
                return;

            // Walks up from the clicked element to its row; clicks on headers or empty space give
            // no row and are ignored.
            var row = ItemsControl.ContainerFromElement(grid, source) as DataGridRow;
            var item = row == null ? null : row.Item as DiagnosticRow;
            if (item == null)
                return;

            // Navigation is queued at Background priority rather than run inside the mouse
            // handler, so it starts after the grid has finished handling the click.
            Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(delegate { NavigateToRow(item); }));
        }

        private void NavigateToRow(DiagnosticRow row)
        {
            // The queued call may run after the window or drawing closed or after Refresh replaced
            // the rows; any of these drops it.
            if (windowClosed || documentClosed || !rows.Contains(row))
                return;

            try
            {
                // Visited is set only when this succeeds; a failure shows the exception message
                // and leaves the row unvisited.
                string message = XCleanCadGeometry.ZoomAndSelectIncorrectObject(
                    document, row.Info.Id, "XCLEAN");
                row.Visited = true;
                status.Text = "Parinktas objektas " + row.Handle + ". " + message;
            }
            catch (Exception ex)
            {
                status.Text = "Objekto " + row.Handle + " nepavyko parinkti: " + ex.Message;
            }
        }

        private void OnDocumentClosing(object sender, DocumentCollectionEventArgs e)
        {
            // The event fires for every drawing that closes; each window reacts only to its own.
            if (!ReferenceEquals(e.Document, document))
                return;

            // The window stays open with a disabled grid; it is dropped from the map so it no
            // longer counts as the window for this document.
            documentClosed = true;
            Windows.Remove(document);
            grid.IsEnabled = false;
            status.Text = "Šis brėžinys uždarytas. Sąrašas nebeaktyvus; langą gali uždaryti.";
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // Set first so any navigation still queued is dropped.
            windowClosed = true;
            XCleanDiagnosticsWindow windowForDocument;
            // Removes the entry only if it still points to this window.
            if (Windows.TryGetValue(document, out windowForDocument) && ReferenceEquals(windowForDocument, this))
                Windows.Remove(document);
            documents.DocumentToBeDestroyed -= OnDocumentClosing;
        }
    }
}
