/*
 * Sets up and exposes an AutoCAD plug-in. Its command methods mostly pass straight through to the
 * shared AppFunctions helper, and one of them first checks that the license is active. Initialize
 * runs when the host loads the plug-in and assigns every shared object the commands use: it loads
 * two template drawings, creates the data set and helper objects, loads activity details and
 * creates the license. The commands therefore rely on Initialize having finished first. A
 * double-click handler is attached only while DBLCLKEDIT is 0, and a system-variable listener
 * keeps that in step. Terminate saves the user settings.
 */
using System;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.IO;

using System.Reflection;

using ACApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;

using JalveBex;

using RenraVo;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The constructor is empty because all setup happens in Initialize, so shared fields are
        /// still unset at this point.
        /// </summary>
        public MyCommands() { }
        public static bool DrawingMode = true;

        /// <summary>
        /// These values and the notice text below are passed as licensing parameters to LicenseData
        /// in Initialize, in the order that constructor takes them.
        /// </summary>
        private readonly string mvar_Manufacturer = "ExampleMaker";
        private readonly string mvar_AppName = "SkaiTopas3";
        private readonly string mvar_UPassword = "U_PASSWORD_PLACEHOLDER";
        private readonly string mvar_MPassword = "M_PASSWORD_PLACEHOLDER";
        private readonly string mvar_SubscriptionCommandName = "STK3_PRENUMERATA";
        private readonly string mvar_ActivityDetailsCommandName = "STK3_0001";
        private readonly string mvar_BaseServerAddress = "https://www.licensing-portal.example";
        private readonly string mvar_UpdateLicInfoOnServerPHPaddress = "/dravirio_php/UpdateLicenseInfo.php";
        private readonly string mvar_UpdateLicInfoOnServerPHPauthorization = "AUTHORIZATION_PLACEHOLDER";
        private readonly string mvar_Message3PartApp = @"1. ArcShapeFile - Copyright © Ross Pickard, „GPL-3.0“ licencija;" + Environment.NewLine +
                                                   @"2. Json.NET – Copyright © 2007 James Newton-King, „MIT“ licencija;" + Environment.NewLine +
                                                   @"3. ClipperLib - Copyright © 2010-2024 Angus Johnson, „BSL-1.0“ licencija.";

        /// <summary>
        /// This is the only command here that checks the license, so the other commands run whether
        /// or not a license is active.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_PARINK_PLOTU_RIBAS", CommandFlags.Modal)]
        public void STK3_PARINK_PLOTU_RIBAS()
        {
            // When the license is inactive the command quietly does nothing and gives no message.
            if (AppLicense.IsActive)
            {
                AppFunctions.SelectBoundaryObjects();
            }
        }

        /// <summary>
        /// UsePickSet lets objects selected before the command is started be used as its input.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_POLI_POLI3D", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_POLI_POLI3D()
        {
            AppFunctions.PolylineTo3Dpolyline();
        }
        [CommandMethod("SkaiTopas", "STK3_ISTIESINK_LAUZTE", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_ISTIESINK_LAUZTE()
        {
            AppFunctions.PolylineStraightenOut();
        }

        [CommandMethod("SkaiTopas", "STK3_DANGOS_LIETUI", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_DANGOS_LIETUI()
        {
            AppFunctions.DangosLietui();
        }

        //Z_Altitude
        [CommandMethod("SkaiTopas", "STK3_Z_Altitude", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_Z_Altitude()
        {
            AppFunctions.Z_Altitude();
        }

        /// <summary>
        /// Handles the host's double-click when its own double-click editing is off. Every
        /// implied-selection object that has a TIO row gets its object-data editor opened at the
        /// click point.
        /// </summary>
        private void AppDoubleClicked(object sender, Autodesk.AutoCAD.ApplicationServices.BeginDoubleClickEventArgs e)
        {
            Document adoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Editor myEd = adoc.Editor;
            Database myDB = adoc.Database;
            PromptSelectionResult pSRes;

            // SelectImplied returns what was selected before the double-click; if nothing was
            // selected the status is not OK and the handler exits.
            pSRes = myEd.SelectImplied();
            if (pSRes.Status == PromptStatus.OK)
            {
                // The handler runs outside any command, so the document must be locked before its
                // database can be changed.
                using (DocumentLock docLock = adoc.LockDocument())
                {
                    using (Transaction myT = myDB.TransactionManager.StartTransaction())
                    {
                        foreach (SelectedObject mySObj in pSRes.Value)
                        {
                            ObjectId objId = mySObj.ObjectId;
                            // Objects with no TIO row are skipped.
                            SkaiTopasDataSet.TIO_Row myRow = MyExtensions.GetTIOrow(objId, myT);
                            if (myRow != null)
                            {
                                AppFunctions.CreateEditObjectData(objId, e.Location, myT, myRow);
                            }
                        }
                        // A single commit at the end saves the edits for every selected object
                        // together.
                        myT.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the double-click subscription matching DBLCLKEDIT. At 0 the plug-in handler is
        /// attached; at any other value it is detached.
        /// </summary>
        private void appSysVarChanged(object senderObj, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs sysVarChEvtArgs)
        {
            string sysVar = sysVarChEvtArgs.Name;
            switch (sysVar)
            {
                case "DBLCLKEDIT":
                    if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(sysVar) == 0)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginDoubleClick += new BeginDoubleClickEventHandler(AppDoubleClicked);
                    }
                    else
                    {
                        // Removing a new delegate works because delegates compare equal when their
                        // target and method match.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginDoubleClick -= new BeginDoubleClickEventHandler(AppDoubleClicked);
                    }
                    break;
                default:
                    break;
            }

        }

        //initial settings
        void IExtensionApplication.Initialize()
        {
            try
            {
                MyAssemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                MyAssemblyName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                //Template databasecreation
                TemplateDatabase = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                // Template drawings are looked up in the plug-in assembly's own folder.
                string Filepath = MyAssemblyPath + "\\SkaiTopas3_GKTR_3.01.2023.dwg";
                TemplateDatabase.ReadDwgFile(Filepath, System.IO.FileShare.Read, true, null);
                // CloseInput(true) reads the whole file into memory so the drawing file is no
                // longer held open.
                TemplateDatabase.CloseInput(true);
                //SKAD template databasecreation
                SKadaTemplateDatabase = new Autodesk.AutoCAD.DatabaseServices.Database(false, true);
                Filepath = MyAssemblyPath + "\\SkaiTopas3_SKada.dwg";
                SKadaTemplateDatabase.ReadDwgFile(Filepath, System.IO.FileShare.Read, true, null);
                SKadaTemplateDatabase.CloseInput(true);

                DataSet = new SkaiTopasDataSet();
                AppFunctions = new MyDwgSubroutines();
                MyActivityDetails = new ActivityDetails();
                // Default specialists are set before the data file is opened.
                MyActivityDetails.InitializeDefaultSpecialistai();
                MyActivityDetails.Open(SkaiTopas.Properties.Settings.Default.ActivityDetails_CurrentDataFile);
                LicenseData mLicData = new LicenseData(
                    mvar_Manufacturer,
                    mvar_AppName,
                    mvar_Message3PartApp,
                    mvar_MPassword,
                    mvar_UPassword,
                    mvar_SubscriptionCommandName,
                    mvar_ActivityDetailsCommandName,
                    mvar_BaseServerAddress,
                    mvar_UpdateLicInfoOnServerPHPaddress,
                    mvar_UpdateLicInfoOnServerPHPauthorization,
                    true
               );
                BuyerData mBuyerData = new BuyerData();
                // The buyer data is filled in from the activity details by reference, and this
                // must happen before the license object is built from it.
                MyActivityDetails.SetBuyerData(ref mBuyerData);
                AppLicense = new Dravirio_License(mLicData, mBuyerData);
                // The license has to be initialized here because IsActive is read right after,
                // both for the two subroutine objects below and in later commands.
                AppLicense.InitializeLicense();
                // This is the same check as in appSysVarChanged, applied once at load because no
                // change event fires for the starting value.
                if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("DBLCLKEDIT") == 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginDoubleClick += new BeginDoubleClickEventHandler(AppDoubleClicked);
                }
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += new SystemVariableChangedEventHandler(appSysVarChanged);
                NetworksLineWeightBold = SkaiTopas.Properties.Settings.Default.NetworksLineWeightBold;

                // IsActive is passed as a bool value, so these objects receive the license state
                // as it was at load time.
                CoordExDwgSubroutines = new EvleTec.DwgSubroutines(AppLicense.IsActive) ;

                KELDDwgSubroutines = new DwgSubroutines(AppLicense.IsActive);
            }
            catch (System.Exception ex)
            {
                // Any failure shows this message and skips every later step, so fields assigned
                // after the failing step remain unset.
                System.Windows.Forms.MessageBox.Show("Programos „SkaiTopas“ užkrovimo klaida:" + Environment.NewLine + ex.ToString());
            }
        }

        void IExtensionApplication.Terminate()
        {
            // Saves settings changed during the session, for example the current activity-details
            // data file.
            SkaiTopas.Properties.Settings.Default.Save();
        }
    }
}
