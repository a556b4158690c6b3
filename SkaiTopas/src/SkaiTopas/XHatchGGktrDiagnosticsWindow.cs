/*
 * Shows a modeless WPF window for each drawing, listing the objects the conversion left unchanged.
 * Update is the entry point. It keeps at most one window per Document in the static Windows map,
 * creates a window only when there are issues, and otherwise refreshes the existing one. Clicking
 * a row posts navigation to the dispatcher; this zooms to and selects the object through
 * XCleanCadGeometry.ZoomAndSelectIncorrectObject and marks the row visited, so the row turns grey.
 * Flags set by the document-destroyed and window-closed handlers stop navigation once either is
 * gone.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas
{
    [Obfuscation(Feature = "renaming")]
    internal sealed class XHatchGGktrDiagnosticsWindow : Window
    {
        private readonly Document document;
        private readonly DocumentCollection documents;
        private readonly DataGrid grid;
        private readonly TextBlock summary;
        private readonly TextBlock status;
        /// <summary>
        /// Each Refresh replaces this list with new row objects. NavigateToRow checks membership
        /// here, so a click queued before a refresh is ignored.
        /// </summary>
        private List<DiagnosticRow> rows = new List<DiagnosticRow>();
        /// <summary>
        /// Set when the owning drawing is being destroyed; after that, navigation is refused and
        /// the grid is disabled.
        /// </summary>
        private bool documentClosed;
        private bool windowClosed;

        /// <summary>
        /// With no window and an empty list nothing happens. An existing window is refreshed even
        /// with an empty list, which shows the "no errors" summary. It is restored and activated
        /// only when there are issues.
        /// </summary>
        internal static void Update(
            Document document,
            List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects)
        {
            XHatchGGktrDiagnosticsWindow window;
            bool exists = Windows.TryGetValue(document, out window);

            if (!exists && incorrectObjects.Count == 0)
                return;

            if (!exists)
            {
                window = new XHatchGGktrDiagnosticsWindow(document);
                // The window is registered and filled before it is shown. If showing fails, the
                // window is closed and the exception is rethrown to the caller's finally handler.
                Windows.Add(document, window);
                window.Refresh(incorrectObjects);
                try { Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(window); }
                catch { window.Close(); throw; }
            }
            else
            {
                window.Refresh(incorrectObjects);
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
                    "\nNepakeisti plotiniai EO pateikti diagnostikos lange ({0}).\n" +
                    "Paspausk eilutę, kad priartintum ir parinktum originalą.",
                    incorrectObjects.Count);
            }
        }

        /// <summary>
        /// The layout is built in code. The summary is docked at the top, and a footer with the
        /// status text and close button at the bottom. The grid is added last, so the DockPanel
        /// fills the remaining space with it.
        /// </summary>
        private XHatchGGktrDiagnosticsWindow(Document document)
        {
            this.document = document;
            documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            Title = "Plotinių EO Id taškų diagnostika – " + Path.GetFileName(document.Name);
            Width = 1080d;
            Height = 510d;
            MinWidth = 760d;
            MinHeight = 320d;
            ShowInTaskbar = false;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            DockPanel root = new DockPanel { Margin = new Thickness(12d) };
            root.Background = SystemColors.WindowBrush;
            summary = new TextBlock { Margin = new Thickness(0d, 0d, 0d, 10d), 
                                      TextWrapping = TextWrapping.Wrap };
            DockPanel.SetDock(summary, Dock.Top);
            root.Children.Add(summary);

            DockPanel footer = new DockPanel { Margin = new Thickness(0d, 10d, 0d, 0d) };
            Button close = new Button { Content = "Uždaryti", MinWidth = 95d,
                                        Padding = new Thickness(12d, 5d, 12d, 5d),
                                        Margin = new Thickness(12d, 0d, 0d, 0d) };
            close.Click += delegate { Close(); };
            DockPanel.SetDock(close, Dock.Right);
            footer.Children.Add(close);
            status = new TextBlock { TextWrapping = TextWrapping.Wrap,
                                     VerticalAlignment = VerticalAlignment.Center };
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

            // Each column binds by property name to a public DiagnosticRow property. Renaming one
            // of those properties leaves its column empty without an error.
            grid.Columns.Add(Column("Handle", "Handle", 85d));
            grid.Columns.Add(Column("Tipas", "TypeName", 115d));
            grid.Columns.Add(Column("Sluoksnis", "LayerName", 110d));
            grid.Columns.Add(Column("Linijos tipas", "LinetypeName", 110d));
            // Reason takes all leftover width as a star column and wraps, because several reason
            // texts are joined into it.
            DataGridTextColumn reason = Column("Priežastis", "Reason", 0d);
            reason.Width = new DataGridLength(1d, DataGridLengthUnitType.Star);
            reason.MinWidth = 250d;
            Style wrap = new Style(typeof(TextBlock));
            wrap.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
            reason.ElementStyle = wrap;
            grid.Columns.Add(reason);

            // The same trigger is set on rows and on cells, and both resolve Visited on the
            // DiagnosticRow item.
            grid.RowStyle = VisitedStyle(typeof(DataGridRow));
            grid.CellStyle = VisitedStyle(typeof(DataGridCell));
            // Clicks are caught at grid level on button release; OnRowClick then works out which
            // row, if any, was hit.
            grid.PreviewMouseLeftButtonUp += OnRowClick;
            root.Children.Add(grid);
            Content = root;

            documents.DocumentToBeDestroyed += OnDocumentClosing;
            Closed += OnWindowClosed;
        }

        private static DataGridTextColumn Column(string header, string property, double width)
        {
            return new DataGridTextColumn
            {
                Header = header,
                Binding = new Binding(property),
                Width = new DataGridLength(width)
            };
        }

        /// <summary>
        /// Builds a style for the given target type with a DataTrigger on Visited. The grey
        /// background appears as soon as DiagnosticRow raises PropertyChanged.
        /// </summary>
        private static Style VisitedStyle(Type targetType)
        {
            Style style = new Style(targetType);
            DataTrigger triggerStyle = new DataTrigger
            {
                Binding = new Binding("Visited"),
                Value = true
            };
            triggerStyle.Setters.Add(new Setter(BackgroundProperty, Brushes.LightGray));
            triggerStyle.Setters.Add(new Setter(ForegroundProperty, Brushes.Black));
            style.Triggers.Add(triggerStyle);
            return style;
        }

        /// <summary>
        /// Builds new rows from the given issues, so visited marks from a previous run are lost.
        /// Any user sort is cleared so rows appear in issue order. The title is rebuilt from the
        /// document's current name.
        /// </summary>
        private void Refresh(List<XCleanCadGeometry.IncorrectObjectInfo> incorrectObjects)
        {
            rows = new List<DiagnosticRow>();
            foreach (XCleanCadGeometry.IncorrectObjectInfo info in incorrectObjects)
                rows.Add(new DiagnosticRow(info));

            grid.Items.SortDescriptions.Clear();
            foreach (DataGridColumn column in grid.Columns)
                column.SortDirection = null;

            grid.ItemsSource = rows;
            Title = "Plotinių EO Id taškų diagnostika – " + Path.GetFileName(document.Name);
            summary.Text = rows.Count == 0
                ? "Plotinių EO klaidų nenustatyta. Langą gali uždaryti."
                : "Diagnostikos įrašų: " + rows.Count + ". " +
                  "Paspausk eilutę, kad priartintum ir parinktum objektą brėžinyje.";
            status.Text = "Pilka eilutė reiškia aplankytą objektą. " +
                          "Pataisęs objektus, vykdyk komandą iš naujo.";
        }

        /// <summary>
        /// ContainerFromElement climbs from the clicked element to its DataGridRow. Clicks on
        /// headers or empty space give null and are ignored. Navigation is posted at Background
        /// priority, so it runs after the grid finishes handling the mouse-up.
        /// </summary>
        private void OnRowClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject source = e.OriginalSource as DependencyObject;
            if (source == null)
                return;
            DataGridRow clickedRow = ItemsControl.ContainerFromElement(grid, source) as DataGridRow;
            DiagnosticRow row = clickedRow == null ? null : clickedRow.Item as DiagnosticRow;
            if (row == null)
                return;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate 
            { 
                NavigateToRow(row); 
            }));
        }

        /// <summary>
        /// Because navigation is deferred, the row is checked again here: the window or drawing may
        /// have closed, or a Refresh may have replaced the rows. The row is marked visited only
        /// when the zoom call returns without throwing. A failure is shown in the status text and
        /// the row stays unmarked.
        /// </summary>
        private void NavigateToRow(DiagnosticRow row)
        {
            if (windowClosed || documentClosed || !rows.Contains(row))
                return;
            try
            {
                string result = XCleanCadGeometry.ZoomAndSelectIncorrectObject(
                    document, row.Info.Id, "komandą");
                row.Visited = true;
                status.Text = "Parinktas objektas " + row.Handle + ". " + result;
            }
            catch (System.Exception ex)
            {
                status.Text = "Objekto " + row.Handle + " nepavyko parinkti: " + ex.Message;
            }
        }

        /// <summary>
        /// The event fires for every drawing, and only this window's own document is handled. The
        /// window stays open but inert, and its map entry is dropped so a later Update cannot reach
        /// it.
        /// </summary>
        private void OnDocumentClosing(
            object sender, 
            DocumentCollectionEventArgs e)
        {
            if (!ReferenceEquals(e.Document, document))
                return;
            documentClosed = true;
            Windows.Remove(document);
            grid.IsEnabled = false;
            status.Text = "Šis brėžinys uždarytas. Sąrašas nebeaktyvus; langą gali uždaryti.";
        }

        /// <summary>
        /// The map entry is removed only if it still points to this window, so another window's
        /// entry is never removed. Unsubscribing releases the reference held by the shared document
        /// collection.
        /// </summary>
        private void OnWindowClosed(object sender, System.EventArgs e)
        {
            windowClosed = true;
            XHatchGGktrDiagnosticsWindow current;
            if (Windows.TryGetValue(document, out current) && 
                ReferenceEquals(current, this))
                Windows.Remove(document);
            documents.DocumentToBeDestroyed -= OnDocumentClosing;
        }

        /// <summary>
        /// Holds at most one window per Document. Entries are added in Update and removed by
        /// OnDocumentClosing or OnWindowClosed.
        /// </summary>
        private static readonly Dictionary<Document, XHatchGGktrDiagnosticsWindow> Windows
            = new Dictionary<Document, XHatchGGktrDiagnosticsWindow>();

        /// <summary>
        /// Wraps one issue for binding. The text properties pass straight through to Info. Visited
        /// is the only mutable state and raises PropertyChanged only when its value actually
        /// changes.
        /// </summary>
        [Obfuscation(Feature = "renaming")]
        private sealed class DiagnosticRow : INotifyPropertyChanged
        {
            internal readonly XCleanCadGeometry.IncorrectObjectInfo Info;
            private bool visited;

            internal DiagnosticRow(XCleanCadGeometry.IncorrectObjectInfo info) 
            { 
                Info = info; 
            }

            public string Handle => Info.Handle;
            public string TypeName => Info.TypeName;
            public string LayerName => Info.LayerName;
            public string LinetypeName => Info.LinetypeName;
            
            /// <summary>
            /// Multiple reasons are joined with single spaces into one cell.
            /// </summary>
            public string Reason => string.Join(" ", Info.Reasons);

            public bool Visited
            {
                get => visited;
                set
                {
                    if (visited == value)
                        return;
                    visited = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, 
                            new PropertyChangedEventArgs("Visited"));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
