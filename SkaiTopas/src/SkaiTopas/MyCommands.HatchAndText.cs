using Autodesk.AutoCAD.Runtime;
namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// Queued by Draw_TIO_entity for area codes: fills the area around a picked point for the
        /// code kept in AppFunctions.HatchCode.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_HATCH", CommandFlags.Modal)]
        public void STK3_HATCH()
        {
            if (AppLicense.IsActive) { AppFunctions.HatchByCode(); }
        }

        /// <summary>
        /// Queued by Draw_TIO_entity for text codes: the text gets the style and height that the
        /// LISP functions STLF3_TextStyleName and STLF3_TextHeight give.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_DTEXT", CommandFlags.Modal)]
        public void STK3_DTEXT()
        {
            if (AppLicense.IsActive) { AppFunctions.TextByCode(STLF3_TextStyleName(null), STLF3_TextHeight(null)); }
        }
    }
}
