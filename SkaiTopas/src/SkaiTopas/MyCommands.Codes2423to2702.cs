/*
 * Registers one AutoCAD command per four-digit drawing code, each in the SkaiTopas command group
 * with a global name of STK3_ followed by the code, such as STK3_2423. When a user runs one, its
 * method reads AppLicense.IsActive and, only if that is true, passes the same four digits as a
 * string to AppFunctions.Draw_TIO_entity, which does the drawing. When the license is not active
 * the command ends and this code produces no output. The methods keep no state and never call each
 * other, so the commands can run in any order. Adding a code means copying one method and changing
 * the name in the attribute and the string argument together.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

using System.Windows;
using System.Security.Cryptography;
using JalveBex;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        /// <summary>
        /// The first attribute argument is the command group and the second is the global command
        /// name that the user types. AutoCAD matches typed input against that name, not against the
        /// C# method name, so renaming only the method leaves the command unchanged.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2423", CommandFlags.UsePickSet)]
        public void STK3_2423()
        {
            // IsActive is read again on every run, so a change in license state takes effect at
            // the next command. When it is false the method simply returns, with no message and no
            // drawing from this code.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2423"); }
        }

        /// <summary>
        /// UsePickSet keeps the objects selected before the command was typed available to the
        /// command instead of clearing them when it starts. This method does not read that
        /// selection, so any use of it depends on Draw_TIO_entity.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2424", CommandFlags.UsePickSet)]
        public void STK3_2424()
        {
            // The string passed is the command's own four-digit suffix, so STK3_2424 sends "2424".
            // A typo here would send a different code than the name shows, and nothing in this
            // method would notice the mismatch.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2424"); }
        }

        /// <summary>
        /// These are instance methods, so AutoCAD creates a MyCommands instance for each document
        /// that runs one of them. No method here reads or writes instance fields, so that instance
        /// carries nothing from one command to the next.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2425", CommandFlags.UsePickSet)]
        public void STK3_2425()
        {
            // The code travels as a string, not as a number, so the exact characters written here
            // reach Draw_TIO_entity unchanged. For example, "2425" and "02425" would be different
            // arguments.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2425"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2426", CommandFlags.UsePickSet)]
        public void STK3_2426()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2426"); }
        }

        /// <summary>
        /// No try/catch surrounds the call, so an exception thrown inside Draw_TIO_entity leaves
        /// this method and goes to AutoCAD's own command handling.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2427", CommandFlags.UsePickSet)]
        public void STK3_2427()
        {
            // This method opens no transaction and prompts for nothing. Any database access, user
            // input or locking for code 2427 therefore has to come from Draw_TIO_entity.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2427"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2428", CommandFlags.UsePickSet)]
        public void STK3_2428()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2428"); }
        }

        /// <summary>
        /// Keep each global name distinct from every other STK3_ name so that each code reaches
        /// exactly one method; check a new code against the existing attributes before copying one.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2430", CommandFlags.UsePickSet)]
        public void STK3_2430()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2430"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2431", CommandFlags.UsePickSet)]
        public void STK3_2431()
        {
            // Draw_TIO_entity is called through the type name AppFunctions with the code string as
            // its only argument. Everything that makes 2431 differ from 2432 must therefore be
            // chosen from that string.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2431"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2432", CommandFlags.UsePickSet)]
        public void STK3_2432()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2432"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2433", CommandFlags.UsePickSet)]
        public void STK3_2433()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2433"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2434", CommandFlags.UsePickSet)]
        public void STK3_2434()
        {
            // The license test and the drawing call sit in one if statement with no else branch.
            // If the license check should report something to the user, each method needs the same
            // change, because no shared gate exists in this class.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2434"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2435", CommandFlags.UsePickSet)]
        public void STK3_2435()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2435"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2436", CommandFlags.UsePickSet)]
        public void STK3_2436()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2436"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2437", CommandFlags.UsePickSet)]
        public void STK3_2437()
        {
            // Example path: typing STK3_2437 runs this method. With IsActive true, "2437" goes to
            // Draw_TIO_entity; with IsActive false the command finishes at once.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2437"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2438", CommandFlags.UsePickSet)]
        public void STK3_2438()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2438"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2439", CommandFlags.UsePickSet)]
        public void STK3_2439()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2439"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2440", CommandFlags.UsePickSet)]
        public void STK3_2440()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2440"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2441", CommandFlags.UsePickSet)]
        public void STK3_2441()
        {
            // This is the last command of the 24xx run; the next method moves to the 25xx codes
            // with the same shape.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2441"); }
        }

        /// <summary>
        /// From here the codes are in the 25xx range. Registration, license gate and dispatch are
        /// the same as above, and only the digits in the name and the argument change.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2501", CommandFlags.UsePickSet)]
        public void STK3_2501()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2501"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2502", CommandFlags.UsePickSet)]
        public void STK3_2502()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2502"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2503", CommandFlags.UsePickSet)]
        public void STK3_2503()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2503"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2504", CommandFlags.UsePickSet)]
        public void STK3_2504()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2504"); }
        }

        /// <summary>
        /// The command group SkaiTopas is shared by every command here, so AutoCAD registers them
        /// together under that one group when the assembly is loaded.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2511", CommandFlags.UsePickSet)]
        public void STK3_2511()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2511"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2512", CommandFlags.UsePickSet)]
        public void STK3_2512()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2512"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2514", CommandFlags.UsePickSet)]
        public void STK3_2514()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2514"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2515", CommandFlags.UsePickSet)]
        public void STK3_2515()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2515"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2516", CommandFlags.UsePickSet)]
        public void STK3_2516()
        {
            // The attribute name, the method name and the string all carry 2516. Only the
            // attribute name and the string affect behaviour; the method name just has to be
            // unique within the partial class.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2516"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2517", CommandFlags.UsePickSet)]
        public void STK3_2517()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2517"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2518", CommandFlags.UsePickSet)]
        public void STK3_2518()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2518"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2519", CommandFlags.UsePickSet)]
        public void STK3_2519()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2519"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2520", CommandFlags.UsePickSet)]
        public void STK3_2520()
        {
            // Because each command is its own method, running STK3_2520 twice calls
            // Draw_TIO_entity twice with "2520". Nothing here stops or merges a repeat.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2520"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2521", CommandFlags.UsePickSet)]
        public void STK3_2521()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2521"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2522", CommandFlags.UsePickSet)]
        public void STK3_2522()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2522"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2523", CommandFlags.UsePickSet)]
        public void STK3_2523()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2523"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2524", CommandFlags.UsePickSet)]
        public void STK3_2524()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2524"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2525", CommandFlags.UsePickSet)]
        public void STK3_2525()
        {
            // IsActive is a property read, not a method call, so each command checks the license
            // state before any drawing work begins. If that read throws, the exception propagates
            // like one from the drawing call.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2525"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2526", CommandFlags.UsePickSet)]
        public void STK3_2526()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2526"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2527", CommandFlags.UsePickSet)]
        public void STK3_2527()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2527"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2528", CommandFlags.UsePickSet)]
        public void STK3_2528()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2528"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2529", CommandFlags.UsePickSet)]
        public void STK3_2529()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2529"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2530", CommandFlags.UsePickSet)]
        public void STK3_2530()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2530"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2531", CommandFlags.UsePickSet)]
        public void STK3_2531()
        {
            // The code string is a literal constant, not taken from user input, so a command can
            // only ever pass its own fixed code.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2531"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2532", CommandFlags.UsePickSet)]
        public void STK3_2532()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2532"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2533", CommandFlags.UsePickSet)]
        public void STK3_2533()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2533"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2534", CommandFlags.UsePickSet)]
        public void STK3_2534()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2534"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2535", CommandFlags.UsePickSet)]
        public void STK3_2535()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2535"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2536", CommandFlags.UsePickSet)]
        public void STK3_2536()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2536"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2537", CommandFlags.UsePickSet)]
        public void STK3_2537()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2537"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2538", CommandFlags.UsePickSet)]
        public void STK3_2538()
        {
            // This is the last command of the 25xx run; the next block starts the 26xx codes.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2538"); }
        }

        /// <summary>
        /// In the 26xx range the pattern stays the same. STK3_2601 passes "2601", and so on, with
        /// no lookup table between the name and the code.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2601", CommandFlags.UsePickSet)]
        public void STK3_2601()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2601"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2602", CommandFlags.UsePickSet)]
        public void STK3_2602()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2602"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2603", CommandFlags.UsePickSet)]
        public void STK3_2603()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2603"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2604", CommandFlags.UsePickSet)]
        public void STK3_2604()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2604"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2605", CommandFlags.UsePickSet)]
        public void STK3_2605()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2605"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2606", CommandFlags.UsePickSet)]
        public void STK3_2606()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2606"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2607", CommandFlags.UsePickSet)]
        public void STK3_2607()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2607"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2608", CommandFlags.UsePickSet)]
        public void STK3_2608()
        {
            // Any selection or view change a command makes comes from Draw_TIO_entity; this
            // wrapper leaves the document as it found it when the license is not active.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2608"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2609", CommandFlags.UsePickSet)]
        public void STK3_2609()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2609"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2610", CommandFlags.UsePickSet)]
        public void STK3_2610()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2610"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2611", CommandFlags.UsePickSet)]
        public void STK3_2611()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2611"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2612", CommandFlags.UsePickSet)]
        public void STK3_2612()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2612"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2613", CommandFlags.UsePickSet)]
        public void STK3_2613()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2613"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2614", CommandFlags.UsePickSet)]
        public void STK3_2614()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2614"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2615", CommandFlags.UsePickSet)]
        public void STK3_2615()
        {
            // As in every other command, the return value of Draw_TIO_entity is not used, so its
            // success or failure has no effect on what this method does next.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2615"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2616", CommandFlags.UsePickSet)]
        public void STK3_2616()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2616"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2617", CommandFlags.UsePickSet)]
        public void STK3_2617()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2617"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2618", CommandFlags.UsePickSet)]
        public void STK3_2618()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2618"); }
        }

        /// <summary>
        /// The 26xx codes form several sub-runs, such as 2601 to 2618 and then 2631 onward. Each
        /// still maps one name to one string, and nothing is shared between the sub-runs.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2631", CommandFlags.UsePickSet)]
        public void STK3_2631()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2631"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2632", CommandFlags.UsePickSet)]
        public void STK3_2632()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2632"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2633", CommandFlags.UsePickSet)]
        public void STK3_2633()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2633"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2634", CommandFlags.UsePickSet)]
        public void STK3_2634()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2634"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2635", CommandFlags.UsePickSet)]
        public void STK3_2635()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2635"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2636", CommandFlags.UsePickSet)]
        public void STK3_2636()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2636"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2637", CommandFlags.UsePickSet)]
        public void STK3_2637()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2637"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2640", CommandFlags.UsePickSet)]
        public void STK3_2640()
        {
            // STK3_2640 stands alone between the 2631 to 2637 run and the 2651 run. Its wiring
            // matches the rest, so the digits are the only thing to check when editing it.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2640"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2651", CommandFlags.UsePickSet)]
        public void STK3_2651()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2651"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2652", CommandFlags.UsePickSet)]
        public void STK3_2652()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2652"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2653", CommandFlags.UsePickSet)]
        public void STK3_2653()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2653"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2654", CommandFlags.UsePickSet)]
        public void STK3_2654()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2654"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2655", CommandFlags.UsePickSet)]
        public void STK3_2655()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2655"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2656", CommandFlags.UsePickSet)]
        public void STK3_2656()
        {
            // The UsePickSet flag is repeated on every attribute rather than set once. A new
            // command copied without it would start with the prior selection cleared.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2656"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2657", CommandFlags.UsePickSet)]
        public void STK3_2657()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2657"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2658", CommandFlags.UsePickSet)]
        public void STK3_2658()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2658"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2659", CommandFlags.UsePickSet)]
        public void STK3_2659()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2659"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2660", CommandFlags.UsePickSet)]
        public void STK3_2660()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2660"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2671", CommandFlags.UsePickSet)]
        public void STK3_2671()
        {
            // The 2671 to 2676 run begins here; like the others, each of these commands is
            // independent and can be removed without affecting its neighbours.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2671"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2672", CommandFlags.UsePickSet)]
        public void STK3_2672()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2672"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2673", CommandFlags.UsePickSet)]
        public void STK3_2673()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2673"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2674", CommandFlags.UsePickSet)]
        public void STK3_2674()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2674"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2675", CommandFlags.UsePickSet)]
        public void STK3_2675()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2675"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2676", CommandFlags.UsePickSet)]
        public void STK3_2676()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2676"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2681", CommandFlags.UsePickSet)]
        public void STK3_2681()
        {
            // The 2681 to 2685 run follows the same single-line body, with the license check first
            // and the drawing call second, so an inactive license never reaches the drawing code.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2681"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2682", CommandFlags.UsePickSet)]
        public void STK3_2682()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2682"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2683", CommandFlags.UsePickSet)]
        public void STK3_2683()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2683"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2684", CommandFlags.UsePickSet)]
        public void STK3_2684()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2684"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2685", CommandFlags.UsePickSet)]
        public void STK3_2685()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2685"); }
        }

        /// <summary>
        /// The 27xx codes start here and end the file at 2702, matching the range 2423 to 2702 in
        /// the file name.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_2701", CommandFlags.UsePickSet)]
        public void STK3_2701()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2701"); }
        }

        [CommandMethod("SkaiTopas", "STK3_2702", CommandFlags.UsePickSet)]
        public void STK3_2702()
        {
            // Last command of the file: STK3_2702 sends "2702" to Draw_TIO_entity when the license
            // is active and does nothing otherwise, like every method above it.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2702"); }
        }
    }
}
