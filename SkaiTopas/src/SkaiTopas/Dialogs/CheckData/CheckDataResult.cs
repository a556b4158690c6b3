using System.ComponentModel;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;

namespace SkaiTopas.Dialogs.CheckData
{
    /// <summary>
    /// One finding of the data check: its message, the message background (changed when the row
    /// is visited) and the objects a double click selects and zooms to.
    /// </summary>
    public class CheckDataResult : INotifyPropertyChanged
    {
        Brush messagebackgroundcolor;

        public CheckDataResult(string message, ObjectIdCollection objects, Brush messageBackgroundColor = null)
        {
            Message = message;
            Objects = objects ?? new ObjectIdCollection();
            messagebackgroundcolor = messageBackgroundColor ?? Brushes.Transparent;
        }

        public string Message { get; }
        public ObjectIdCollection Objects { get; }
        public Brush MessageBackgroundColor { get { return messagebackgroundcolor; } set { if (messagebackgroundcolor != value) { messagebackgroundcolor = value; NotifyPropertyChanged("MessageBackgroundColor"); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
