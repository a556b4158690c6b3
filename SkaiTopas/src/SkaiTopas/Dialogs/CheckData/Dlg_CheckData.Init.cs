using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace SkaiTopas.Dialogs.CheckData
{
    public partial class Dlg_CheckData
    {
        /// <summary>
        /// Lists the findings; a double click on one selects and zooms to its objects.
        /// </summary>
        public Dlg_CheckData(IEnumerable<CheckDataResult> results)
        {
            InitializeComponent();
            BitmapImage logo = new BitmapImage(new Uri("pack://application:,,,/" + MyCommands.MyAssemblyName + ";component/Resources/logo.ico"));
            this.Resources["Logo"] = logo;
            DataContext = results;
        }
    }
}
