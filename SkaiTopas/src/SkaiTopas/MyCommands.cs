/*
 * Registers AutoCAD commands in the SkaiTopas group, each handing one fixed object code string to
 * AppFunctions.Draw_TIO_entity, so the code string alone decides what gets drawn. Nearly every
 * command first reads AppLicense.IsActive and stops quietly when it is false; STK3_0001 alone
 * skips that test. The state these commands read lives in static fields, because AutoCAD runs the
 * non-static command methods on MyCommands objects it creates itself. AppLicense and AppFunctions
 * must therefore be assigned before the first command is typed. Each command carries UsePickSet,
 * so objects selected before it starts can still be read as the pickfirst set while
 * Draw_TIO_entity runs.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.ApplicationServices;


namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {

        //global variables for storing and using settings from settings file
        public static string MyAssemblyPath;
        /// <summary>
        /// Assembly path and name are kept as statics so every command in this partial class can
        /// read them without reloading settings.
        /// </summary>
        public static string MyAssemblyName;

        /// <summary>
        /// Every command except STK3_0001 reads IsActive on this before drawing, so it must be
        /// assigned before the first command runs.
        /// </summary>
        public static JalveBex.Dravirio_License AppLicense;
        /// <summary>
        /// This is shared by all command instances. AutoCAD may create a new MyCommands object per
        /// document for non-static command methods, so state kept here must stay static to be seen
        /// by all of them.
        /// </summary>
        public static SkaiTopasDataSet DataSet;
        /// <summary>
        /// Every command calls this, including the unlicensed one, so a null value makes each
        /// command throw rather than do nothing.
        /// </summary>
        public static MyDwgSubroutines AppFunctions;
        /// <summary>
        /// This is held open for the whole session so commands can read from it without reopening
        /// the file each time.
        /// </summary>
        public static Database TemplateDatabase;
        /// <summary>
        /// Being static, one ActivityDetails value is shared by every MyCommands object AutoCAD
        /// creates, so assigning it affects all open drawings at once rather than only the current
        /// one.
        /// </summary>
        public static ActivityDetails MyActivityDetails;

        /// <summary>
        /// This is a session-wide setting. It is read by the drawing code, not by the commands in
        /// this file.
        /// </summary>
        public static bool NetworksLineWeightBold;

        /// <summary>
        /// This is a second template database, kept separately from TemplateDatabase.
        /// </summary>
        public static Database SKadaTemplateDatabase;

        /// <summary>
        /// A static instance of the DwgSubroutines type from EvleTec, kept beside AppFunctions. The
        /// namespace has to be written out because two different types called DwgSubroutines are
        /// used here and neither namespace is imported.
        /// </summary>
        public static EvleTec.DwgSubroutines CoordExDwgSubroutines;
        /// <summary>
        /// The RenraVo type of the same simple name. Swapping the two namespace qualifiers would
        /// swap which type each field holds, and the field names are the only other thing that
        /// tells them apart.
        /// </summary>
        public static RenraVo.DwgSubroutines KELDDwgSubroutines;



        /// <summary>
        /// Command names follow the pattern "STK3_" plus the object code passed to Draw_TIO_entity.
        /// Here the code "_XY" already starts with an underscore, which is why the command name has
        /// two underscores. A new command needs both the attribute name and the code string kept in
        /// step.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3__XY", CommandFlags.UsePickSet)]
        public void STK3__XY()
        {
            // When the licence is not active, the command returns without drawing anything and
            // shows no message. If AppLicense is still null, this line throws a
            // NullReferenceException, so it must be assigned before any command is invoked.
            if (AppLicense.IsActive)
            {
                // The object code is passed as a string and looked up by Draw_TIO_entity. A
                // mistyped code is not caught here at compile time.
                AppFunctions.Draw_TIO_entity("_XY");
            }
        }

        /// <summary>
        /// This block of codes, 0000_1 to 0000_8, follows the same gated pattern as every other
        /// command.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0000_1", CommandFlags.UsePickSet)]
        public void STK3_0000_1()
        {
            // IsActive is read anew each time the command is typed, so whatever the property
            // returns at that moment decides whether anything is drawn for this one run.
            if (AppLicense.IsActive)
            {
                // The underscore is part of the code. The command name STK3_0000_1 is "STK3_"
                // followed by this literal "0000_1", and the two must match character for
                // character.
                AppFunctions.Draw_TIO_entity("0000_1");
            }
        }

        /// <summary>
        /// The eight commands 0000_1 to 0000_8 differ only in their last digit, both in the
        /// attribute name and in the literal passed below.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0000_2", CommandFlags.UsePickSet)]
        public void STK3_0000_2()
        {
            if (AppLicense.IsActive)
            {
                // Because the code travels as a string, "0000_2" can carry its underscore and its
                // leading zeros; neither would survive as a number.
                AppFunctions.Draw_TIO_entity("0000_2");
            }
        }

        /// <summary>
        /// UsePickSet keeps a selection made before STK3_0000_3 is typed available as the pickfirst
        /// set, so Draw_TIO_entity can use objects the user had already picked.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0000_3", CommandFlags.UsePickSet)]
        public void STK3_0000_3()
        {
            if (AppLicense.IsActive)
            {
                // Draw_TIO_entity returns nothing, so this method has no result to check; the
                // command is over as soon as that call returns or throws.
                AppFunctions.Draw_TIO_entity("0000_3");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_0000_4", CommandFlags.UsePickSet)]
        public void STK3_0000_4()
        {
            if (AppLicense.IsActive)
            {
                // Nothing in this method catches exceptions, so a failure inside Draw_TIO_entity
                // leaves the command and reaches AutoCAD instead of being handled here.
                AppFunctions.Draw_TIO_entity("0000_4");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_0000_5", CommandFlags.UsePickSet)]
        public void STK3_0000_5()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("0000_5");
            }
        }
        
        /// <summary>
        /// The group name SkaiTopas is the same on every attribute in this class, so all of these
        /// commands are registered under one command group.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0000_6", CommandFlags.UsePickSet)]
        public void STK3_0000_6()
        {
            if (AppLicense.IsActive)
            {
                // Worked example: STK3_0000_6 is the 5 characters of "STK3_" plus the 6 characters
                // of "0000_6", 11 in all, and the last six must equal this literal.
                AppFunctions.Draw_TIO_entity("0000_6");
            }
        }

        /// <summary>
        /// CommandFlags.Modal has the value zero, so a command flagged only UsePickSet is still
        /// modal. It cannot be started transparently while another command is in progress.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0000_7", CommandFlags.UsePickSet)]
        public void STK3_0000_7()
        {
            if (AppLicense.IsActive)
            {
                // When IsActive is false, AppFunctions is never read, so an unassigned
                // AppFunctions only throws here once the licence reports active.
                AppFunctions.Draw_TIO_entity("0000_7");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_0000_8", CommandFlags.UsePickSet)]
        public void STK3_0000_8()
        {
            if (AppLicense.IsActive)
            {
                // Only this literal decides what gets drawn. The method name plays no part,
                // because AutoCAD finds and names the command through the attribute string.
                AppFunctions.Draw_TIO_entity("0000_8");
            }
        }

        /// <summary>
        /// This is the only command in the class that runs without checking AppLicense.IsActive.
        /// Adding a check here would change who can use it.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0001", CommandFlags.UsePickSet)]
        public void STK3_0001()
        {
            // Because there is no licence check, this line runs even when AppLicense is null or
            // inactive. It relies only on AppFunctions being set.
            AppFunctions.Draw_TIO_entity("0001");
        }

        /// <summary>
        /// From here on, every command is gated by the licence again.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_0002", CommandFlags.UsePickSet)]
        public void STK3_0002()
        {
            // AutoCAD invokes this on a MyCommands object it creates itself, so the method has to
            // stay public and parameterless for the attribute to register it as a command.
            if (AppLicense.IsActive)
            {
                // Held as a string, "0002" keeps all four characters, which are also the four
                // characters after STK3_ in the command name above.
                AppFunctions.Draw_TIO_entity("0002");
            }
        }

        /// <summary>
        /// Each command below differs only in its name and code string. Keeping the pattern
        /// identical means a change to gating or flags has to be repeated in each method.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_1100", CommandFlags.UsePickSet)]
        public void STK3_1100()
        {
            // Every code from here to the end of this file is four digits without an underscore,
            // so each command name is nine characters; for example, "STK3_" plus "1100" gives
            // STK3_1100.
            if (AppLicense.IsActive)
            {
                // 1100, 1105, 1107, 1108 and 1112 are the 11xx codes with commands here. Each is
                // passed whole, so no command in this class handles a range of codes.
                AppFunctions.Draw_TIO_entity("1100");
            }
        }

        /// <summary>
        /// Renaming the method alone leaves the typed command as STK3_1105; only editing the
        /// attribute string changes what the user types.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_1105", CommandFlags.UsePickSet)]
        public void STK3_1105()
        {
            if (AppLicense.IsActive)
            {
                // When copying a method to add a code, the attribute name, the method name and
                // this literal all have to change together. A leftover literal would make the new
                // command draw the old code.
                AppFunctions.Draw_TIO_entity("1105");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_1107", CommandFlags.UsePickSet)]
        public void STK3_1107()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("1107");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_1108", CommandFlags.UsePickSet)]
        public void STK3_1108()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("1108");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_1112", CommandFlags.UsePickSet)]
        public void STK3_1112()
        {
            if (AppLicense.IsActive)
            {
                // With no Session flag, the command runs in the context of the document whose
                // command line received STK3_1112, so Draw_TIO_entity is called while that
                // document is the one issuing the command.
                AppFunctions.Draw_TIO_entity("1112");
            }
        }

        /// <summary>
        /// 1202 and 1203 are the only 12xx codes with commands in this class. A further 12xx code
        /// needs its own method with a matching name and literal.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_1202", CommandFlags.UsePickSet)]
        public void STK3_1202()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("1202");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_1203", CommandFlags.UsePickSet)]
        public void STK3_1203()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("1203");
            }
        }

        /// <summary>
        /// 2101 and 2110 share three digits but are two commands with two literals; nothing in this
        /// class maps one code onto another.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2101", CommandFlags.UsePickSet)]
        public void STK3_2101()
        {
            if (AppLicense.IsActive)
            {
                // Worked example: typing STK3_2101 runs this method and reads IsActive once. When
                // it is true, the method passes exactly "2101" on, and the command ends when that
                // call returns.
                AppFunctions.Draw_TIO_entity("2101");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2102", CommandFlags.UsePickSet)]
        public void STK3_2102()
        {
            if (AppLicense.IsActive)
            {
                // The licence test and the call read two separate static fields. A licensed user
                // needs AppFunctions set as well, while an unlicensed one needs only AppLicense.
                AppFunctions.Draw_TIO_entity("2102");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2103", CommandFlags.UsePickSet)]
        public void STK3_2103()
        {
            if (AppLicense.IsActive)
            {
                // A slip of one digit in "2103" would still compile, since the code is only a
                // string and nothing here checks it against the command name.
                AppFunctions.Draw_TIO_entity("2103");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2104", CommandFlags.UsePickSet)]
        public void STK3_2104()
        {
            if (AppLicense.IsActive)
            {
                // 2104 sits inside the 2101 to 2108 run. Each code in that run has exactly one
                // command, so no two names in this class draw the same code.
                AppFunctions.Draw_TIO_entity("2104");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2105", CommandFlags.UsePickSet)]
        public void STK3_2105()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2105");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2106", CommandFlags.UsePickSet)]
        public void STK3_2106()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2106");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2107", CommandFlags.UsePickSet)]
        public void STK3_2107()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2107");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2108", CommandFlags.UsePickSet)]
        public void STK3_2108()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2108");
            }
        }

        /// <summary>
        /// 2110 is the only 211x code with a command here. It follows 2108 directly, and the order
        /// of methods in the file has no effect on how they are registered.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2110", CommandFlags.UsePickSet)]
        public void STK3_2110()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2110");
            }
        }

        /// <summary>
        /// 2121 and 2122 form the 212x pair, and 2131 to 2134 form the 213x run that follows. Each
        /// of them keeps the same flags, gate and single call.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2121", CommandFlags.UsePickSet)]
        public void STK3_2121()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2121");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2122", CommandFlags.UsePickSet)]
        public void STK3_2122()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2122");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2131", CommandFlags.UsePickSet)]
        public void STK3_2131()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2131");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2132", CommandFlags.UsePickSet)]
        public void STK3_2132()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2132");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2133", CommandFlags.UsePickSet)]
        public void STK3_2133()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2133");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2134", CommandFlags.UsePickSet)]
        public void STK3_2134()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2134");
            }
        }

        /// <summary>
        /// The 22xx codes start here with 2201 to 2208, followed by 2221 to 2223 and 2231 to 2244.
        /// Each command still passes a single fixed literal.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2201", CommandFlags.UsePickSet)]
        public void STK3_2201()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2201");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2202", CommandFlags.UsePickSet)]
        public void STK3_2202()
        {
            if (AppLicense.IsActive)
            {
                // This method itself writes nothing to the command line, so any output seen while
                // STK3_2202 runs is not produced here.
                AppFunctions.Draw_TIO_entity("2202");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2203", CommandFlags.UsePickSet)]
        public void STK3_2203()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2203");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2204", CommandFlags.UsePickSet)]
        public void STK3_2204()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2204");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2205", CommandFlags.UsePickSet)]
        public void STK3_2205()
        {
            if (AppLicense.IsActive)
            {
                // Because the method reads only static fields, it behaves the same whichever
                // document's MyCommands object AutoCAD uses to run it.
                AppFunctions.Draw_TIO_entity("2205");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2206", CommandFlags.UsePickSet)]
        public void STK3_2206()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2206");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2207", CommandFlags.UsePickSet)]
        public void STK3_2207()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2207");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2208", CommandFlags.UsePickSet)]
        public void STK3_2208()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2208");
            }
        }

        /// <summary>
        /// 2221 to 2223 have the same gate as the other licensed commands; STK3_0001 is the only
        /// command in this class that runs without it.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2221", CommandFlags.UsePickSet)]
        public void STK3_2221()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2221");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2222", CommandFlags.UsePickSet)]
        public void STK3_2222()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2222");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2223", CommandFlags.UsePickSet)]
        public void STK3_2223()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2223");
            }
        }

        /// <summary>
        /// 2231 to 2244 is the longest unbroken run in the 22xx codes, fourteen commands, each
        /// passing its own number as a string.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2231", CommandFlags.UsePickSet)]
        public void STK3_2231()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2231");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2232", CommandFlags.UsePickSet)]
        public void STK3_2232()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2232");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2233", CommandFlags.UsePickSet)]
        public void STK3_2233()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2233");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2234", CommandFlags.UsePickSet)]
        public void STK3_2234()
        {
            if (AppLicense.IsActive)
            {
                // Nothing in this method reads or changes the pickfirst selection. The flag on the
                // attribute only keeps it available while the call runs.
                AppFunctions.Draw_TIO_entity("2234");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2235", CommandFlags.UsePickSet)]
        public void STK3_2235()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2235");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2236", CommandFlags.UsePickSet)]
        public void STK3_2236()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2236");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2237", CommandFlags.UsePickSet)]
        public void STK3_2237()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2237");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2238", CommandFlags.UsePickSet)]
        public void STK3_2238()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2238");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2239", CommandFlags.UsePickSet)]
        public void STK3_2239()
        {
            if (AppLicense.IsActive)
            {
                // AppLicense is read on every call, so if it is assigned late, commands typed
                // before that throw, while those typed afterwards pass the test normally.
                AppFunctions.Draw_TIO_entity("2239");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2240", CommandFlags.UsePickSet)]
        public void STK3_2240()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2240");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2241", CommandFlags.UsePickSet)]
        public void STK3_2241()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2241");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2242", CommandFlags.UsePickSet)]
        public void STK3_2242()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2242");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2243", CommandFlags.UsePickSet)]
        public void STK3_2243()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2243");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2244", CommandFlags.UsePickSet)]
        public void STK3_2244()
        {
            if (AppLicense.IsActive)
            {
                // 2244 is the last 22xx code with a command. A new 22xx code would need a new
                // method, since no command here builds its code from user input.
                AppFunctions.Draw_TIO_entity("2244");
            }
        }



        /// <summary>
        /// Codes in this group start with 23. As elsewhere, the numeric suffix in the command name
        /// equals the string passed, for example STK3_2301 draws "2301".
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2301", CommandFlags.UsePickSet)]
        public void STK3_2301()
        {
            // In the 23xx run, the codes are 2301 to 2308, 2310, 2321 to 2325, 2330 to 2336 and
            // 2340, each with its own method.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2301");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2302", CommandFlags.UsePickSet)]
        public void STK3_2302()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2302");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2303", CommandFlags.UsePickSet)]
        public void STK3_2303()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2303");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2304", CommandFlags.UsePickSet)]
        public void STK3_2304()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2304");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2305", CommandFlags.UsePickSet)]
        public void STK3_2305()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2305");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2306", CommandFlags.UsePickSet)]
        public void STK3_2306()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2306");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2307", CommandFlags.UsePickSet)]
        public void STK3_2307()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2307");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2308", CommandFlags.UsePickSet)]
        public void STK3_2308()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2308");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2310", CommandFlags.UsePickSet)]
        public void STK3_2310()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2310");
            }
        }

        /// <summary>
        /// Codes 2321 to 2325 follow the same three-part pattern: the attribute name, the method
        /// name and the literal all carry the same four digits.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2321", CommandFlags.UsePickSet)]
        public void STK3_2321()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2321");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2322", CommandFlags.UsePickSet)]
        public void STK3_2322()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2322");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2323", CommandFlags.UsePickSet)]
        public void STK3_2323()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2323");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2324", CommandFlags.UsePickSet)]
        public void STK3_2324()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2324");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2325", CommandFlags.UsePickSet)]
        public void STK3_2325()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2325");
            }
        }

        /// <summary>
        /// 2330 starts a run of seven commands that ends at 2336, after which 2340 stands alone
        /// before the 24xx group.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2330", CommandFlags.UsePickSet)]
        public void STK3_2330()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2330");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2331", CommandFlags.UsePickSet)]
        public void STK3_2331()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2331");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2332", CommandFlags.UsePickSet)]
        public void STK3_2332()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2332");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2333", CommandFlags.UsePickSet)]
        public void STK3_2333()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2333");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2334", CommandFlags.UsePickSet)]
        public void STK3_2334()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2334");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2335", CommandFlags.UsePickSet)]
        public void STK3_2335()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2335");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2336", CommandFlags.UsePickSet)]
        public void STK3_2336()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2336");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2340", CommandFlags.UsePickSet)]
        public void STK3_2340()
        {
            if (AppLicense.IsActive)
            {
                // Worked example: STK3_2340 with IsActive true calls Draw_TIO_entity once with
                // "2340"; with IsActive false, it makes no call at all.
                AppFunctions.Draw_TIO_entity("2340");
            }
        }



        /// <summary>
        /// Codes in this group start with 24. As elsewhere, the numeric suffix in the command name
        /// equals the string passed.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2401", CommandFlags.UsePickSet)]
        public void STK3_2401()
        {
            // The 24xx codes run from 2401 to 2414 without a break, fourteen commands, then
            // continue with 2421 and 2422.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2401");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2402", CommandFlags.UsePickSet)]
        public void STK3_2402()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2402");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2403", CommandFlags.UsePickSet)]
        public void STK3_2403()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2403");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2404", CommandFlags.UsePickSet)]
        public void STK3_2404()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2404");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2405", CommandFlags.UsePickSet)]
        public void STK3_2405()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2405");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2406", CommandFlags.UsePickSet)]
        public void STK3_2406()
        {
            if (AppLicense.IsActive)
            {
                // Like every command here, this one takes no arguments; the only input that
                // changes between commands is the code string.
                AppFunctions.Draw_TIO_entity("2406");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2407", CommandFlags.UsePickSet)]
        public void STK3_2407()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2407");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2408", CommandFlags.UsePickSet)]
        public void STK3_2408()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2408");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2409", CommandFlags.UsePickSet)]
        public void STK3_2409()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2409");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2410", CommandFlags.UsePickSet)]
        public void STK3_2410()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2410");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2411", CommandFlags.UsePickSet)]
        public void STK3_2411()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2411");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2412", CommandFlags.UsePickSet)]
        public void STK3_2412()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2412");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2413", CommandFlags.UsePickSet)]
        public void STK3_2413()
        {
            if (AppLicense.IsActive)
            {
                // The strings are compile-time constants, so a code can only be added or changed
                // by editing and rebuilding this class.
                AppFunctions.Draw_TIO_entity("2413");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2414", CommandFlags.UsePickSet)]
        public void STK3_2414()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("2414");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2421", CommandFlags.UsePickSet)]
        public void STK3_2421()
        {
            if (AppLicense.IsActive)
            {
                // 2421 and 2422 are the last two commands in this file and follow the same gate
                // and call as the rest.
                AppFunctions.Draw_TIO_entity("2421");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_2422", CommandFlags.UsePickSet)]
        public void STK3_2422()
        {
            if (AppLicense.IsActive)
            {
                // When this call returns, the command ends. The static state it used, such as
                // AppFunctions, stays in place for the next command.
                AppFunctions.Draw_TIO_entity("2422");
            }
        }
    }
}
