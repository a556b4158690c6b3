using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;

namespace SkaiTopas
{
    /// <summary>
    /// Εφαρμογή Topas
    /// </summary>
    public partial class MyCommands : IExtensionApplication
    {
        //
        // ---------------------------------------------------------------------------------------------------
        //
        // ΤΟΠΟΓΡΑΦΙΑ - ΣΧΕΔΙΑΣΜΟΣ - ΑΥΤΟΜΑΤΙΣΜΟΙ
        //
        //
        #region TIO
        //
        // ΣΗΜΕΙΑ ΤΙΟ (ΚΩΔΙΚΟΣ ΤΟΠΟΓΡΑΦΙΚΗΣ ΕΡΓΑΣΙΑΣ - ΜΜΕ) 
        // ΚΑΙ ΣΥΝΔΕΟΜΕΝΑ ΣΤΟΙΧΕΙΑ (ΩΣ ΕΝΤΙΤΕΙΣ ΣΤΑ DWG)
        //
        #region "3600-3699_ TIO_PRIMARY"
        //
        /// <summary>
        /// (3631) Σημείο στη ΓΕΣ ‘87 (GGRS ‘87 PRIMARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3631", CommandFlags.UsePickSet)]
        public void STK3_3631()
		{
            // Every command in this file runs only while AppLicense.IsActive is true. When it is
            // false, the method returns without drawing and without any message from this code, so
            // an inactive subscription looks like a command that did nothing.
            if (AppLicense.IsActive)
            {
                // The code string must stay identical to the suffix of the command name, here
                // "3631" for STK3_3631. Draw_TIO_entity receives only this string, so a typo
                // silently places the wrong point type or a type it does not know.
                AppFunctions.Draw_TIO_entity("3631");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3642) Σημείο κορυφής πολυγώνου (TRAVERSE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3642", CommandFlags.UsePickSet)]
        public void STK3_3642()
		{
            // The licence is read again on every call rather than cached here. A subscription that
            // lapses during a session stops the next command, not only new sessions.
            if (AppLicense.IsActive)
            {
                // Passed as a string, not a number. Keep the four digits exactly as the official
                // code reads, because this method gets no other key for the point type.
                AppFunctions.Draw_TIO_entity("3642");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3651) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3651", CommandFlags.UsePickSet)]
        public void STK3_3651()
		{
            // Same gate as every other command. A change to the licence rule belongs in
            // AppLicense, so that all of these commands stay consistent.
            if (AppLicense.IsActive)
            {
                // "3651" must match both the command name STK3_3651 and the code in the summary
                // above. The three are kept in step by hand.
                AppFunctions.Draw_TIO_entity("3651");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3652) Σημείο αποκοπής αντικειμένου (OBJECT  ALTITUDE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3652", CommandFlags.UsePickSet)]
        public void STK3_3652()
		{
            // When the licence is inactive, nothing runs past this check, including anything
            // Draw_TIO_entity would do with the pick set.
            if (AppLicense.IsActive)
            {
                // CommandFlags.UsePickSet lets AutoCAD hand any objects the user selected before
                // the command to the code that runs inside it. Only Draw_TIO_entity can make use
                // of that selection.
                AppFunctions.Draw_TIO_entity("3652");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3653) Θέση γωνιομέτρησης με σάρωση - Σημείο γωνιομέτρησης με σάρωση (SCANNING QUOTE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3653", CommandFlags.UsePickSet)]
        public void STK3_3653()
		{
            // The gate comes first, so an unlicensed call has no side effects in the drawing.
            if (AppLicense.IsActive)
            {
                // The code "3653" is the only thing that tells this call apart from the other
                // commands in this file.
                AppFunctions.Draw_TIO_entity("3653");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3654) Οριογραμμή - Σημείο μέτρησης οριογραμμής (PROFILING POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3654", CommandFlags.UsePickSet)]
        public void STK3_3654()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Keep "3654" in step with the command name STK3_3654.
                AppFunctions.Draw_TIO_entity("3654");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3655) Ρέμα - Σημείο όδευσης ρέματος (STREAM COURSE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3655", CommandFlags.UsePickSet)]
        public void STK3_3655()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3655", matching STK3_3655.
                AppFunctions.Draw_TIO_entity("3655");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3656) Σημείο ακμής - απότομης μεταβολής πρανούς (OBSTACLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3656", CommandFlags.UsePickSet)]
        public void STK3_3656()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3656", matching STK3_3656.
                AppFunctions.Draw_TIO_entity("3656");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3657) Εθνικό Τριγωνομετρικό Δίκτυο '87 (CONVENTIONAL NATIONAL TRIANGLE NETWORK)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3657", CommandFlags.UsePickSet)]
        public void STK3_3657()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3657", matching STK3_3657.
                AppFunctions.Draw_TIO_entity("3657");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3658) Οριογραμμή επί φυσικού εδάφους - επί μεταβλητού εδάφους (3D field feature Altitude data)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3658", CommandFlags.UsePickSet)]
        public void STK3_3658()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3658", matching STK3_3658.
                AppFunctions.Draw_TIO_entity("3658");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3659) Σημείο κορυφογραμμής ανάγλυφου
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3659", CommandFlags.UsePickSet)]
        public void STK3_3659()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3659", matching STK3_3659.
                AppFunctions.Draw_TIO_entity("3659");
            }
		}
        #endregion
        // ---------------------------------------------------------------------------------------------------
        //
        #region "3700-3749_ TIO_LIGDAR"
        //
        /// <summary>
        /// (3698) Σημείο ελέγχου φωτογραμμετρικής λήψης ανάγλυφου (PHOTOGRAMMETRIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3698", CommandFlags.UsePickSet)]
        public void STK3_3698()
		{
            // The region label gives a code range, but it is only a label. Which code is drawn is
            // decided by the string passed below, not by the region the method sits in.
            if (AppLicense.IsActive)
            {
                // Code "3698", matching STK3_3698. Moving this method to another region changes
                // nothing at run time.
                AppFunctions.Draw_TIO_entity("3698");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3699) Σημείο αποκοπής φωτογραμμετρικής λήψης αντικειμένου (PHOTOGRAMMETRIC OBJECT  ALTITUDE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3699", CommandFlags.UsePickSet)]
        public void STK3_3699()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3699", matching STK3_3699.
                AppFunctions.Draw_TIO_entity("3699");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3701) Φωτογραμμετρικό Σημείο στη ΓΕΣ ‘87 Πρωτεύον (GGRS ‘87 PHOTOGRAMMETRIC PRIMARY GEODETIC POINT )
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3701", CommandFlags.UsePickSet)]
        public void STK3_3701()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3701", matching STK3_3701.
                AppFunctions.Draw_TIO_entity("3701");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3702) Φωτογραμμετρικό Σημείο κορυφής πολυγώνου Τραβέρσας - Σημείο τρίγωνης (PHOTOGRAMMETRIC TRAVERSE POINT (TIE POINT))
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3702", CommandFlags.UsePickSet)]
        public void STK3_3702()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3702", matching STK3_3702.
                AppFunctions.Draw_TIO_entity("3702");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3703) Φωτογραμμετρικός Βοηθητικός τοπογραφικός δείκτης Εθνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PHOTOGRAMMETRIC GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3703", CommandFlags.UsePickSet)]
        public void STK3_3703()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3703", matching STK3_3703.
                AppFunctions.Draw_TIO_entity("3703");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3709) Φωτογραμμετρικό Σημείο γωνιομέτρησης με σάρωση – Φωτογραμμετρικό Σημείο Μέτρησης χάρτη ράστερ (PHOTOGRAMMETRIC SCANNING QUOTE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3709", CommandFlags.UsePickSet)]
        public void STK3_3709()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3709", matching STK3_3709.
                AppFunctions.Draw_TIO_entity("3709");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3710) Φωτογραμμετρικό Σημείο μέτρησης οριογραμμής - έδαφος στερεο-μοντέλου (PHOTOGRAMMETRIC PROFILING POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3710", CommandFlags.UsePickSet)]
        public void STK3_3710()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3710", matching STK3_3710.
                AppFunctions.Draw_TIO_entity("3710");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3721) Φωτογραμμετρικό Σημείο ελάχιστης επιτρεπόμενης πλευράς - Φωτογραμμετρικό Σημείο ζώνης μέτρησης - Φωτογραμμετρικό Σημείο ζώνης ενδιαφέροντος (PHOTOGRAMMETRIC MINIMUM SIDE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3721", CommandFlags.UsePickSet)]
        public void STK3_3721()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3721", matching STK3_3721.
                AppFunctions.Draw_TIO_entity("3721");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3722) Φωτογραμμετρικό Ακραίο σημείο ζώνης ενδιαφέροντος - ζώνης μέτρησης άνω (PHOTOGRAMMETRIC EXTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3722", CommandFlags.UsePickSet)]
        public void STK3_3722()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3722", matching STK3_3722.
                AppFunctions.Draw_TIO_entity("3722");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3723) Φωτογραμμετρικό Ακραίο σημείο ζώνης ενδιαφέροντος – ζώνης μέτρησης κάτω (PHOTOGRAMMETRIC INTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3723", CommandFlags.UsePickSet)]
        public void STK3_3723()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3723", matching STK3_3723.
                AppFunctions.Draw_TIO_entity("3723");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3724) Φωτογραμμετρικό Σημείο αναφοράς αριστερά ζώνης μέτρησης - Φωτογραμμετρικό Σημείο αναφοράς εικόνας αριστερό καθολικό (PHOTOGRAMMETRIC LEFT POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3724", CommandFlags.UsePickSet)]
        public void STK3_3724()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3724", matching STK3_3724.
                AppFunctions.Draw_TIO_entity("3724");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3725) Φωτογραμμετρικό Σημείο αναφοράς δεξιά ζώνης μέτρησης - Φωτογραμμετρικό Σημείο αναφοράς εικόνας δεξιό καθολικό (PHOTOGRAMMETRIC RIGHT POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3725", CommandFlags.UsePickSet)]
        public void STK3_3725()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3725", matching STK3_3725.
                AppFunctions.Draw_TIO_entity("3725");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3730) Φωτογραμμετρικό Θέση γωνιομέτρησης με σάρωση – Φωτογραμμετρικό Σημείο Μέτρησης χάρτη ράστερ (PHOTOGRAMMETRIC SCANNING QUOTE)
        /// <para>(παλαιότερο PHOTOGRAMMETRIC PROTOTYPE STATION - Φωτογραμμετρικό σημείο ενδεικτικής θέσης γωνιομέτρησης με σάρωση)</para>
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3730", CommandFlags.UsePickSet)]
        public void STK3_3730()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3730", matching STK3_3730. The second paragraph of the summary does not
                // change what is drawn; only this string does.
                AppFunctions.Draw_TIO_entity("3730");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3742) Φωτογραμμετρικός Σημείο κορυφής πολυγώνου - Σημείο τρίγωνης έτερων προμηθειών (PHOTOGRAMMETRIC TRAVERSE POINT (TIE POINT))
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3742", CommandFlags.UsePickSet)]
        public void STK3_3742()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3742", matching STK3_3742.
                AppFunctions.Draw_TIO_entity("3742");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3751) Φωτογραμμετρικός Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 Επηρεασμού Λέιζερ (PHOTOGRAMMETRIC LASER AFFECTED GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3751", CommandFlags.UsePickSet)]
        public void STK3_3751()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3751", matching STK3_3751.
                AppFunctions.Draw_TIO_entity("3751");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3752) Φωτογραμμετρικός Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PHOTOGRAMMETRIC PROTECTED GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3752", CommandFlags.UsePickSet)]
        public void STK3_3752()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3752", matching STK3_3752.
                AppFunctions.Draw_TIO_entity("3752");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3753) Φωτογραμμετρικός βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (PHOTOGRAMMETRIC GROUND GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3753", CommandFlags.UsePickSet)]
        public void STK3_3753()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3753", matching STK3_3753.
                AppFunctions.Draw_TIO_entity("3753");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3754) Φωτογραμμετρικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού Λέιζερ υπό το έδαφος (PHOTOGRAMMETRIC GROUND PROTECTED LASER AFFECTED GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3754", CommandFlags.UsePickSet)]
        public void STK3_3754()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3754", matching STK3_3754.
                AppFunctions.Draw_TIO_entity("3754");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3755) Φωτογραμμετρικός Βοηθητικός ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PHOTOGRAMMETRIC ASSURED GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3755", CommandFlags.UsePickSet)]
        public void STK3_3755()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3755", matching STK3_3755.
                AppFunctions.Draw_TIO_entity("3755");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3756) Φωτογραμμετρικός ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (PHOTOGRAMMETRIC ASSURED GROUND GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3756", CommandFlags.UsePickSet)]
        public void STK3_3756()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3756", matching STK3_3756.
                AppFunctions.Draw_TIO_entity("3756");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3757) Φωτογραμμετρικός ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού Λέιζερ υπό το έδαφος (PHOTOGRAMMETRIC ASSURED GROUND LASER AFFECTED GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3757", CommandFlags.UsePickSet)]
        public void STK3_3757()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3757", matching STK3_3757.
                AppFunctions.Draw_TIO_entity("3757");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3770) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού Λέιζερ (GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3770", CommandFlags.UsePickSet)]
        public void STK3_3770()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3770", matching STK3_3770.
                AppFunctions.Draw_TIO_entity("3770");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3771) Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PROTECTED GGRS ‘87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3771", CommandFlags.UsePickSet)]
        public void STK3_3771()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3771", matching STK3_3771.
                AppFunctions.Draw_TIO_entity("3771");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3772) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (GROUND GGRS ‘87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3772", CommandFlags.UsePickSet)]
        public void STK3_3772()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3772", matching STK3_3772.
                AppFunctions.Draw_TIO_entity("3772");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3773) Προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού Λέιζερ υπό το έδαφος (PROTECTED GROUND LASER AFFECTED GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3773", CommandFlags.UsePickSet)]
        public void STK3_3773()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3773", matching STK3_3773.
                AppFunctions.Draw_TIO_entity("3773");
            }
		}
        #endregion
        // ---------------------------------------------------------------------------------------------------
        #region "3780-3799_ TIO_PHOTO"
        /// <summary>
        /// (3798) Φωτογραμμετρικό Σημείο ελέγχου φωτογραμμετρικής λήψης ανάγλυφου (PHOTOGRAMMETRIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3798", CommandFlags.UsePickSet)]
        public void STK3_3798()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3798", matching STK3_3798.
                AppFunctions.Draw_TIO_entity("3798");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3799) Φωτογραμμετρικό Σημείο αποκοπής φωτογραμμετρικής λήψης αντικειμένου (PHOTOGRAMMETRIC OBJECT  ALTITUDE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3799", CommandFlags.UsePickSet)]
        public void STK3_3799()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3799", matching STK3_3799.
                AppFunctions.Draw_TIO_entity("3799");
            }
		}
        #endregion
        // ---------------------------------------------------------------------------------------------------
        //
        #region "3800-3849_ TIO_TM3"
        //
        /// <summary>
        /// (3801) Σημείο στο ΕΓΣΑ ’87 (GGRS ‘87 PRIMARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3801", CommandFlags.UsePickSet)]
        public void STK3_3801()
		{
            // Several summaries in this file repeat the same wording under different codes. The
            // code string, not the description, is what distinguishes these commands.
            if (AppLicense.IsActive)
            {
                // Code "3801", matching STK3_3801. It is drawn separately from "3631" even where
                // the summaries read alike.
                AppFunctions.Draw_TIO_entity("3801");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3802) Σημείο κορυφής πολυγώνου (TRAVERSE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3802", CommandFlags.UsePickSet)]
        public void STK3_3802()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3802", matching STK3_3802.
                AppFunctions.Draw_TIO_entity("3802");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3803) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87  (GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3803", CommandFlags.UsePickSet)]
        public void STK3_3803()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3803", matching STK3_3803.
                AppFunctions.Draw_TIO_entity("3803");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3809) Σημείο γωνιομέτρησης με σάρωση - Σημείο μέτρησης χάρτης raster (SCANNING QUOTE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3809", CommandFlags.UsePickSet)]
        public void STK3_3809()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3809", matching STK3_3809.
                AppFunctions.Draw_TIO_entity("3809");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3810) Σημείο μέτρησης οριογραμμής - σημείο στερεομοντέλου (PROFILING POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3810", CommandFlags.UsePickSet)]
        public void STK3_3810()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3810", matching STK3_3810.
                AppFunctions.Draw_TIO_entity("3810");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3821) Ελάχιστη επιτρεπόμενη πλευρά - ζώνη ενδιαφέροντος - ζώνη μέτρησης (MINIMUM SIDE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3821", CommandFlags.UsePickSet)]
        public void STK3_3821()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3821", matching STK3_3821.
                AppFunctions.Draw_TIO_entity("3821");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3822) Ακραίο σημείο ζώνης ενδιαφέροντος - ζώνης μέτρησης άνω (EXTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3822", CommandFlags.UsePickSet)]
        public void STK3_3822()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3822", matching STK3_3822.
                AppFunctions.Draw_TIO_entity("3822");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3823) Ακραίο σημείο ζώνης ενδιαφέροντος – ζώνης μέτρησης κάτω (INTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3823", CommandFlags.UsePickSet)]
        public void STK3_3823()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3823", matching STK3_3823.
                AppFunctions.Draw_TIO_entity("3823");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3824) Σημείο αναφοράς αριστερά ζώνης μέτρησης - σημείο αναφοράς εικόνας αριστερό καθολικό (LEFT POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3824", CommandFlags.UsePickSet)]
        public void STK3_3824()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3824", matching STK3_3824.
                AppFunctions.Draw_TIO_entity("3824");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3825) Σημείο αναφοράς δεξιά ζώνης μέτρησης - σημείο αναφοράς εικόνας δεξιό καθολικό (RIGHT POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3825", CommandFlags.UsePickSet)]
        public void STK3_3825()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3825", matching STK3_3825.
                AppFunctions.Draw_TIO_entity("3825");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3831) Θέση γωνιομέτρησης με σάρωση - σημείο βίβλου πορείας (PATH BOOK POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3831", CommandFlags.UsePickSet)]
        public void STK3_3831()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3831", matching STK3_3831.
                AppFunctions.Draw_TIO_entity("3831");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3832) Κορυφή ρέματος (SCANNING QUOTE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3832", CommandFlags.UsePickSet)]
        public void STK3_3832()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3832", matching STK3_3832.
                AppFunctions.Draw_TIO_entity("3832");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3834) Πόσιμο νερό - ορατό στοιχείο ύδρευσης (WATER PIPE, HARD TO SEE) | Περιμετρικό σημείο βολβώδους όψεως αποθηκευτικής δεξαμενής πόσιμου νερού (APB )
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3834", CommandFlags.UsePickSet)]
        public void STK3_3834()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3834", matching STK3_3834. The summary names two descriptions, but a
                // single code is passed.
                AppFunctions.Draw_TIO_entity("3834");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3851) Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3851", CommandFlags.UsePickSet)]
        public void STK3_3851()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3851", matching STK3_3851.
                AppFunctions.Draw_TIO_entity("3851");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3852) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3852", CommandFlags.UsePickSet)]
        public void STK3_3852()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3852", matching STK3_3852.
                AppFunctions.Draw_TIO_entity("3852");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3853) Προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (PROTECTED GROUND GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3853", CommandFlags.UsePickSet)]
        public void STK3_3853()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3853", matching STK3_3853.
                AppFunctions.Draw_TIO_entity("3853");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3854) Προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού λέιζερ στο έδαφος (PROTECTED GROUND LASER AFFECTED GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3854", CommandFlags.UsePickSet)]
        public void STK3_3854()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3854", matching STK3_3854.
                AppFunctions.Draw_TIO_entity("3854");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3855) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (ASSURED GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3855", CommandFlags.UsePickSet)]
        public void STK3_3855()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3855", matching STK3_3855.
                AppFunctions.Draw_TIO_entity("3855");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3856) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος (ASSURED GROUND GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3856", CommandFlags.UsePickSet)]
        public void STK3_3856()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3856", matching STK3_3856.
                AppFunctions.Draw_TIO_entity("3856");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3857) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 επηρεασμού Λέιζερ στο έδαφος (ASSURED GROUND GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3857", CommandFlags.UsePickSet)]
        public void STK3_3857()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3857", matching STK3_3857.
                AppFunctions.Draw_TIO_entity("3857");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3858) Σημείο τρίγωνης έτερων προμηθειών - «Κλαδί δένδρου» (TIE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3858", CommandFlags.UsePickSet)]
        public void STK3_3858()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3858", matching STK3_3858.
                AppFunctions.Draw_TIO_entity("3858");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3863) Κορυφή έκτασης βλάστησης δένδρου σε εξέλιξη (TREE CROWN IN EVOLUTION)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3863", CommandFlags.UsePickSet)]
        public void STK3_3863()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3863", matching STK3_3863.
                AppFunctions.Draw_TIO_entity("3863");
            }
		}
        #endregion
        // ---------------------------------------------------------------------------------------------------
        #region "3880-3899_ TIO_Z"
        /// <summary>
        /// (3881) Ελάχιστη επιτρεπόμενη πλευρά - ζώνη ενδιαφέροντος - ζώνη μέτρησης (MINIMUM SIDE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3881", CommandFlags.UsePickSet)]
        public void STK3_3881()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3881", matching STK3_3881.
                AppFunctions.Draw_TIO_entity("3881");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3882) Ακραίο σημείο ζώνης ενδιαφέροντος - ζώνης μέτρησης άνω (EXTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3882", CommandFlags.UsePickSet)]
        public void STK3_3882()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3882", matching STK3_3882.
                AppFunctions.Draw_TIO_entity("3882");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3883) Ακραίο σημείο ζώνης ενδιαφέροντος - ζώνης μέτρησης κάτω (INTERIOR BOUNDARY POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3883", CommandFlags.UsePickSet)]
        public void STK3_3883()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3883", matching STK3_3883.
                AppFunctions.Draw_TIO_entity("3883");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3884) Σημείο αναφοράς αριστερά ζώνης μέτρησης - Σημείο αναφοράς εικόνας αριστερό καθολικό (LEFT POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3884", CommandFlags.UsePickSet)]
        public void STK3_3884()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3884", matching STK3_3884.
                AppFunctions.Draw_TIO_entity("3884");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3890) Υδάτινα stribs - "horizontal planes" - ψάθα (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3890", CommandFlags.UsePickSet)]
        public void STK3_3890()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3890", matching STK3_3890.
                AppFunctions.Draw_TIO_entity("3890");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3891) Υδάτινα stribs - στήλες - παράλληλο σύστημα 2 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3891", CommandFlags.UsePickSet)]
        public void STK3_3891()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3891", matching STK3_3891.
                AppFunctions.Draw_TIO_entity("3891");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3892) Υδάτινα stribs - στήλες - παράλληλο σύστημα 3 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3892", CommandFlags.UsePickSet)]
        public void STK3_3892()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3892", matching STK3_3892.
                AppFunctions.Draw_TIO_entity("3892");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3893) Υδάτινα stribs - στήλες - παράλληλο σύστημα 4 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3893", CommandFlags.UsePickSet)]
        public void STK3_3893()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3893", matching STK3_3893.
                AppFunctions.Draw_TIO_entity("3893");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3898) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 Επηρεασμού Λέιζερ (GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3898", CommandFlags.UsePickSet)]
        public void STK3_3898()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3898", matching STK3_3898.
                AppFunctions.Draw_TIO_entity("3898");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3899) Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PROTECTED GGRS ‘87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3899", CommandFlags.UsePickSet)]
        public void STK3_3899()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3899", matching STK3_3899.
                AppFunctions.Draw_TIO_entity("3899");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3901) Σημείο στο ΕΓΣΑ ’87 (GGRS ‘87 PRIMARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3901", CommandFlags.UsePickSet)]
        public void STK3_3901()
		{
            // This method lies inside the "3880-3899" region although its code is outside that
            // range. The region label has no effect on behaviour.
            if (AppLicense.IsActive)
            {
                // Code "3901", matching STK3_3901.
                AppFunctions.Draw_TIO_entity("3901");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3902) Σημείο κορυφής πολυγώνου (TRAVERSE POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3902", CommandFlags.UsePickSet)]
        public void STK3_3902()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3902", matching STK3_3902.
                AppFunctions.Draw_TIO_entity("3902");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3903) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (GGRS ‘87 SECONDARY GEODETIC POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3903", CommandFlags.UsePickSet)]
        public void STK3_3903()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3903", matching STK3_3903.
                AppFunctions.Draw_TIO_entity("3903");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3904) Σημείο γωνιομέτρησης με σάρωση - Σημείο μέτρησης χάρτης raster (SCANNING QUOTE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3904", CommandFlags.UsePickSet)]
        public void STK3_3904()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3904", matching STK3_3904.
                AppFunctions.Draw_TIO_entity("3904");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3909) Σημείο μέτρησης οριογραμμής - σημείο στερεομοντέλου (PROFILING POINT)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3909", CommandFlags.UsePickSet)]
        public void STK3_3909()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3909", matching STK3_3909.
                AppFunctions.Draw_TIO_entity("3909");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3910) Φωτογραμμετρικό Σημείο όψης ορατού προσανατολισμού προς δυτικά
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3910", CommandFlags.UsePickSet)]
        public void STK3_3910()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3910", matching STK3_3910.
                AppFunctions.Draw_TIO_entity("3910");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3921) Ελάχιστη επιτρεπόμενη πλευρά στο χαρτονόμιο Β2
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3921", CommandFlags.UsePickSet)]
        public void STK3_3921()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3921", matching STK3_3921.
                AppFunctions.Draw_TIO_entity("3921");
            }
		}
        // -------------------------------------
        //
        /// <summary>
        /// (3922) Ακραίο σημείο ζώνης ενδιαφέροντος - ζώνης μέτρησης κάτω
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3922", CommandFlags.UsePickSet)]
        public void STK3_3922()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3922", matching STK3_3922.
                AppFunctions.Draw_TIO_entity("3922");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3924) Σημείο αναφοράς αριστερά ζώνης μέτρησης - σημείο αναφοράς εικόνας αριστερό καθολικό
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3924", CommandFlags.UsePickSet)]
        public void STK3_3924()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3924", matching STK3_3924.
                AppFunctions.Draw_TIO_entity("3924");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3930) Φωτογραμμετρικό Σημείο ενδεικτικής θέσης γωνιομέτρησης με σάρωση
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3930", CommandFlags.UsePickSet)]
        public void STK3_3930()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3930", matching STK3_3930.
                AppFunctions.Draw_TIO_entity("3930");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3951) Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3951", CommandFlags.UsePickSet)]
        public void STK3_3951()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3951", matching STK3_3951.
                AppFunctions.Draw_TIO_entity("3951");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3952) Βοηθητικός τοπογραφικός δείκτης ΕΓΣΑ 87 στο έδαφος
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3952", CommandFlags.UsePickSet)]
        public void STK3_3952()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3952", matching STK3_3952.
                AppFunctions.Draw_TIO_entity("3952");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3953) Προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3953", CommandFlags.UsePickSet)]
        public void STK3_3953()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3953", matching STK3_3953.
                AppFunctions.Draw_TIO_entity("3953");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3954) Προστατευτικός τοπογραφικός δείκτης επηρεασμού λέιζερ στο έδαφος
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3954", CommandFlags.UsePickSet)]
        public void STK3_3954()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3954", matching STK3_3954.
                AppFunctions.Draw_TIO_entity("3954");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3955) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3955", CommandFlags.UsePickSet)]
        public void STK3_3955()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3955", matching STK3_3955.
                AppFunctions.Draw_TIO_entity("3955");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3956) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3956", CommandFlags.UsePickSet)]
        public void STK3_3956()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3956", matching STK3_3956. Its summary matches the one for 3955, but the
                // two codes are passed on separately.
                AppFunctions.Draw_TIO_entity("3956");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3957) Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 στο έδαφος
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3957", CommandFlags.UsePickSet)]
        public void STK3_3957()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3957", matching STK3_3957.
                AppFunctions.Draw_TIO_entity("3957");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3959) Σημείο τρίγωνης έτερων προμηθειών - Βλέπε μόνο περιπτώσεις: Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 - Ασφαλιστικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3959", CommandFlags.UsePickSet)]
        public void STK3_3959()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3959", matching STK3_3959.
                AppFunctions.Draw_TIO_entity("3959");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3960) Σημείο τρίγωνης έτερων προμηθειών - Σημείο ελέγχου φωτογραμμετρικής λήψης ανάγλυφου - Σημείο αποκοπής φωτογραμμετρικής λήψης
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3960", CommandFlags.UsePickSet)]
        public void STK3_3960()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3960", matching STK3_3960.
                AppFunctions.Draw_TIO_entity("3960");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3961) Κορυφή έκτασης βλάστησης δένδρου σε εξέλιξη, ενώ το κλαδί ποδιάς δένδρου είναι κατεστραμμένο
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3961", CommandFlags.UsePickSet)]
        public void STK3_3961()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3961", matching STK3_3961.
                AppFunctions.Draw_TIO_entity("3961");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3962) Κορυφή έκτασης βλάστησης δένδρου σε εξέλιξη, ενώ το κλαδί ποδιάς δένδρου φαίνεται ανέπαφο
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3962", CommandFlags.UsePickSet)]
        public void STK3_3962()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3962", matching STK3_3962.
                AppFunctions.Draw_TIO_entity("3962");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3991) Υδάτινα stribs - «οριζόντια επίπεδα» - ψάθα (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3991", CommandFlags.UsePickSet)]
        public void STK3_3991()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3991", matching STK3_3991.
                AppFunctions.Draw_TIO_entity("3991");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3992) Υδάτινα stribs - στήλες - παράλληλο σύστημα 2 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3992", CommandFlags.UsePickSet)]
        public void STK3_3992()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3992", matching STK3_3992.
                AppFunctions.Draw_TIO_entity("3992");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3993) Υδάτινα stribs - στήλες - παράλληλο σύστημα 3 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3993", CommandFlags.UsePickSet)]
        public void STK3_3993()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3993", matching STK3_3993.
                AppFunctions.Draw_TIO_entity("3993");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3994) Υδάτινα stribs - στήλες - παράλληλο σύστημα 4 γραμμών (blind irradiating objects)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3994", CommandFlags.UsePickSet)]
        public void STK3_3994()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3994", matching STK3_3994.
                AppFunctions.Draw_TIO_entity("3994");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3995) Φωτογραμμετρικό Σημείο μέτρησης χάρτη Raster - ορατού προσανατολισμού προς δυτικά - tie point
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3995", CommandFlags.UsePickSet)]
        public void STK3_3995()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3995", matching STK3_3995.
                AppFunctions.Draw_TIO_entity("3995");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3998) Βοηθητικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 Επηρεασμού Λέιζερ (GGRS '87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3998", CommandFlags.UsePickSet)]
        public void STK3_3998()
		{
            // Inactive licence: the command ends here silently.
            if (AppLicense.IsActive)
            {
                // Code "3998", matching STK3_3998.
                AppFunctions.Draw_TIO_entity("3998");
            }
		}
        //-------------------------------------
        //
        /// <summary>
        /// (3999) Βοηθητικός προστατευτικός τοπογραφικός δείκτης Ελληνικού Γεωδαιτικού Συστήματος Αναφοράς ‘87 (PROTECTED GGRS ‘87 HAND HOLE)
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3999", CommandFlags.UsePickSet)]
        public void STK3_3999()
		{
            // Same licence condition as all other commands in this class.
            if (AppLicense.IsActive)
            {
                // Code "3999", matching STK3_3999. A new command must follow the same pattern: the
                // attribute name, the method name and this string all carry the same four digits.
                AppFunctions.Draw_TIO_entity("3999");
            }
		}
        #endregion
        #endregion
    }
}
