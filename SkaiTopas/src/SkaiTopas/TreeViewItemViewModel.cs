/*
 * Provides a view-model node for a WPF tree. Each node holds its parent and an observable list of
 * children, and it raises PropertyChanged for IsExpanded, BackgroundColor and ToolTipMessage so
 * bound views refresh. Subclasses call the protected constructor and override LoadChildren to fill
 * a lazy node when it is first expanded.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace SkaiTopas
{
    /// <summary>
    /// Base of the topology tree's items: parent, children, background and tooltip. With lazy
    /// loading the item holds a placeholder child until it is first expanded, and LoadChildren
    /// then fills it.
    /// </summary>
    public class TreeViewItemViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// A single placeholder is shared by every lazy node and recognised by reference. It is
        /// built with the private constructor, so its Parent and Children are null.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();

        private bool isexpanded;
        private Brush backgroundcolor = Brushes.Transparent;
        private string tooltipmessage;

        protected TreeViewItemViewModel(TreeViewItemViewModel parent, bool lazyLoadChildren)
        {
            Parent = parent;
            Children = new ObservableCollection<TreeViewItemViewModel>();
            if (lazyLoadChildren) Children.Add(DummyChild);
        }

        private TreeViewItemViewModel()
        {
        }

        public TreeViewItemViewModel Parent { get; }
        public ObservableCollection<TreeViewItemViewModel> Children { get; }

        public bool IsExpanded
        {
            get { return isexpanded; }
            set
            {
                if (isexpanded != value) { isexpanded = value; NotifyPropertyChanged("IsExpanded"); }
                // Expanding a node expands each ancestor in turn up to the root. Collapsing leaves
                // the parents as they are.
                if (isexpanded && Parent != null) Parent.IsExpanded = true;
                // This check runs on every set, including false, so even a collapse loads the
                // children once.
                if (Children.Count == 1 && Children[0] == DummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        /// <summary>
        /// For a Brush, != compares references, so assigning a new brush of the same colour still
        /// raises the notification.
        /// </summary>
        public Brush BackgroundColor { get { return backgroundcolor; } set { if (backgroundcolor != value) { backgroundcolor = value; NotifyPropertyChanged("BackgroundColor"); } } }
        public string ToolTipMessage { get { return tooltipmessage; } set { if (tooltipmessage != value) { tooltipmessage = value; NotifyPropertyChanged("ToolTipMessage"); } } }

        protected virtual void LoadChildren()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
