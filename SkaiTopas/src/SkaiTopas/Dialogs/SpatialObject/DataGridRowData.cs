/*
 * Bindable state of one grid row. Value, error text, value background and visibility raise
 * PropertyChanged when they change, so a bound grid refreshes them. The other properties are plain
 * auto-properties and raise nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Media;

namespace SkaiTopas.Dialogs.SpatialObject
{
    /// <summary>
    /// One property row of Dlg_TIOproperties: name, description, value with its background and
    /// error text, the classifier values offered, read-only and visibility flags.
    /// </summary>
    public class DataGridRowData : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields for the four properties whose setters raise the change event.
        /// </summary>
        string reiksme;
        string klaidosinfo;
        Color reiksmesfonas;
        bool matomas;

        public string Pavadinimas { get; set; }
        public string Apibudinimas { get; set; }
        /// <summary>
        /// Each setter compares before assigning, so writing an equal value raises no event; a
        /// binding that writes back the same value stops there.
        /// </summary>
        public string Reiksme { get { return reiksme; } set { if (reiksme != value) { reiksme = value; NotifyPropertyChanged("Reiksme"); } } }
        public string KlaidosInfo { get { return klaidosinfo; } set { if (klaidosinfo != value) { klaidosinfo = value; NotifyPropertyChanged("KlaidosInfo"); } } }
        public Color ReiksmesFonas { get { return reiksmesfonas; } set { if (reiksmesfonas != value) { reiksmesfonas = value; NotifyPropertyChanged("ReiksmesFonas"); } } }
        public List<Classifier> ReiksmiuSarasas { get; set; }
        public bool ReiksmeTikSkaitymui { get; set; }
        public bool Matomas { get { return matomas; } set { if (matomas != value) { matomas = value; NotifyPropertyChanged("Matomas"); } } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so callers can also raise the event for the auto-properties, which never raise
        /// it themselves.
        /// </summary>
        public void NotifyPropertyChanged(string propName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }
    }
}
