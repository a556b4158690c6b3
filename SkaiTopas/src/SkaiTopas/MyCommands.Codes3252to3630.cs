/*
 * Registers AutoCAD commands named STK3_ plus a four-digit code in the SkaiTopas command group.
 * When the license check passes, each one hands its own code as a string to
 * AppFunctions.Draw_TIO_entity; when it fails, the command ends doing nothing. The handlers keep
 * no state of their own: their only inputs are the static AppLicense.IsActive flag, read afresh on
 * every run, and the literal written into each method. AutoCAD finds them through their
 * CommandMethod attributes when the assembly loads, so no call order is needed. The codes rise
 * from 3252 to 3630 with gaps, the same bounds as in the file name.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {
        #region ENTITIES BLOCK start
        /// <summary>
        /// The first attribute argument puts the command in the SkaiTopas group, and the second is
        /// the global name users type. AutoCAD matches typed command names without regard to case,
        /// so stk3_3252 also reaches this handler. Modal stops the command from starting
        /// transparently while another command is in progress. UsePickSet lets the command read,
        /// through the editor's implied selection, objects the user selected before typing it.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3252", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3252()
        {
            // The flag is read each time the command runs, not cached at load, so whatever value
            // it holds at that moment decides the outcome. When it is false the method returns
            // silently, with no prompt, no message and no call into AppFunctions. The user sees
            // nothing happen.
            if (AppLicense.IsActive)
            {
                // The string literal is the only thing that tells this handler apart from its
                // neighbours. It must equal the digits in both the method name and the command
                // name. Nothing checks that the three agree, so a mismatch would pass a different
                // code than the one the user typed, with no error.
                AppFunctions.Draw_TIO_entity("3252");
            }
        }
        /// <summary>
        /// Example: typing STK3_3253 runs this method, and with the license active it calls
        /// Draw_TIO_entity("3253"). The code travels as a string, so the callee receives exactly
        /// these four characters rather than a number.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3253", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3253()
        {
            if (AppLicense.IsActive)
            {
                // No try/catch surrounds the call. Any exception thrown while drawing propagates
                // out of this handler to AutoCAD's command dispatch unchanged, and the same holds
                // for every handler in this class.
                AppFunctions.Draw_TIO_entity("3253");
            }
        }

        /// <summary>
        /// These handlers are instance methods. AutoCAD therefore creates a MyCommands object for
        /// each document the first time one of these commands runs there, and later calls in that
        /// document reuse that object.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3254", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3254()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3254");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3255", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3255()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3255");
            }
        }

        /// <summary>
        /// Command handlers registered this way take no parameters and return nothing, so the code
        /// string is the only value this method supplies. Any further input has to be obtained at
        /// run time.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3256", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3256()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3256");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3257", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3257()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3257");
            }
        }

        /// <summary>
        /// This closes the first unbroken run of seven codes, 3252 through 3258, each with its own
        /// handler.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3258", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3258()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3258");
            }
        }

        /// <summary>
        /// The sequence jumps here from 3258 to 3286. No command for codes 3259 through 3285 is
        /// declared in this class, so typing, for example, STK3_3260 finds no handler among these
        /// methods.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3286", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3286()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3286");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3287", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3287()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3287");
            }
        }

        /// <summary>
        /// Code 3288 is skipped, so the handler for 3289 directly follows the one for 3287.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3289", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3289()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3289");
            }
        }

        /// <summary>
        /// The codes 3298 and 3299 are followed by 3301 with no 3300. This pairing around a missing
        /// round hundred recurs at 3398/3401, 3498/3501 and 3598/3601.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3298", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3298()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3298");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3299", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3299()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3299");
            }
        }

        /// <summary>
        /// Registration depends only on the attribute, not on where the method sits in the class.
        /// The ascending order keeps the file easy to search by code, but it has no effect at run
        /// time.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3301", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3301()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3301");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3302", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3302()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3302");
            }
        }

        /// <summary>
        /// 3309 and 3310 form a pair, and the next handler jumps to 3321. The same pattern of a
        /// pair ending in 9 and 0 recurs at 3409/3410, 3509/3510 and 3609/3610.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3309", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3309()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3309");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3310", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3310()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3310");
            }
        }

        /// <summary>
        /// This starts a run of five consecutive codes, 3321 through 3325. Runs of the same shape
        /// appear at 3421, 3521 and 3621.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3321", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3321()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3321");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3322", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3322()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3322");
            }
        }

        /// <summary>
        /// As in every handler here, the attribute name, the method name and the literal below
        /// share the digits 3323. Keeping all three in step is what makes the typed command and the
        /// drawn code agree.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3323", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3323()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3323");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3324", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3324()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3324");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3325", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3325()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3325");
            }
        }

        /// <summary>
        /// 3330 and 3331 are the only codes declared between 3325 and 3338.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3330", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3330()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3330");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3331", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3331()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3331");
            }
        }

        /// <summary>
        /// 3338 has no neighbour on either side in this class: 3337 and 3339 are not declared.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3338", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3338()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3338");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3340", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3340()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3340");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3341", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3341()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3341");
            }
        }

        /// <summary>
        /// This starts the longest kind of run, eight codes from 3351 through 3358. It is matched
        /// by 3451–3458 and 3551–3558.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3351", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3351()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3351");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3352", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3352()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3352");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3353", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3353()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3353");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3354", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3354()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3354");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3355", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3355()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3355");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3356", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3356()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3356");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3357", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3357()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3357");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3358", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3358()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3358");
            }
        }

        /// <summary>
        /// After 3358 the next declared code is 3389, a gap of thirty.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3389", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3389()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3389");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3398", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3398()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3398");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3399", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3399()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3399");
            }
        }

        /// <summary>
        /// 3401 and 3402 follow 3398 and 3399 with 3400 absent, mirroring the 3298/3301 pairing.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3401", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3401()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3401");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3402", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3402()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3402");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3409", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3409()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3409");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3410", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3410()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3410");
            }
        }

        /// <summary>
        /// This run of five, 3421 through 3425, mirrors the 3321–3325 run one hundred lower.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3421", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3421()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3421");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3422", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3422()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3422");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3423", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3423()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3423");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3424", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3424()
        {
            // When the license is active, every handler in this class passes its literal through
            // unchanged. Example: STK3_3424 calls Draw_TIO_entity("3424") and nothing else.
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3424");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3425", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3425()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3425");
            }
        }

        /// <summary>
        /// 3438 stands alone between 3425 and 3451.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3438", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3438()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3438");
            }
        }

        /// <summary>
        /// This starts the eight-code run 3451 through 3458.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3451", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3451()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3451");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3452", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3452()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3452");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3453", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3453()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3453");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3454", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3454()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3454");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3455", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3455()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3455");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3456", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3456()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3456");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3457", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3457()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3457");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3458", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3458()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3458");
            }
        }

        /// <summary>
        /// The gap after 3458 runs to 3498, and 3498 and 3499 are then followed by 3501 with 3500
        /// absent.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3498", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3498()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3498");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3499", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3499()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3499");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3501", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3501()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3501");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3502", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3502()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3502");
            }
        }

        /// <summary>
        /// 3506 sits alone between the pair ending at 3502 and the pair starting at 3509. It has no
        /// counterpart in the other hundreds declared here.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3506", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3506()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3506");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3509", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3509()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3509");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3510", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3510()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3510");
            }
        }

        /// <summary>
        /// This run of five, 3521 through 3525, matches those starting at 3321, 3421 and 3621.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3521", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3521()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3521");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3522", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3522()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3522");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3523", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3523()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3523");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3524", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3524()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3524");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3525", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3525()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3525");
            }
        }

        /// <summary>
        /// Only four consecutive codes, 3531 through 3534, are declared in this run. Isolated codes
        /// 3538 and 3542 follow.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3531", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3531()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3531");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3532", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3532()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3532");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3533", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3533()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3533");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3534", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3534()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3534");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3538", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3538()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3538");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3542", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3542()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3542");
            }
        }

        /// <summary>
        /// This is the third eight-code run, 3551 through 3558.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3551", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3551()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3551");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3552", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3552()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3552");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3553", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3553()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3553");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3554", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3554()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3554");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3555", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3555()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3555");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3556", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3556()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3556");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3557", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3557()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3557");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3558", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3558()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3558");
            }
        }

        /// <summary>
        /// 3586 stands alone between 3558 and 3598.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3586", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3586()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3586");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3598", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3598()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3598");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3599", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3599()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3599");
            }
        }

        /// <summary>
        /// 3601 through 3606 form a run of six, the only one of that length in this class.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3601", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3601()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3601");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3602", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3602()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3602");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3603", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3603()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3603");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3604", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3604()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3604");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3605", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3605()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3605");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3606", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3606()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3606");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3609", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3609()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3609");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3610", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3610()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3610");
            }
        }

        /// <summary>
        /// The last run of five, 3621 through 3625, precedes the final isolated code 3630.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3621", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3621()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3621");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3622", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3622()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3622");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3623", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3623()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3623");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3624", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3624()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3624");
            }
        }

        [CommandMethod("SkaiTopas", "STK3_3625", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3625()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3625");
            }
        }

        /// <summary>
        /// 3630 is the highest code declared and matches the upper bound in the file name. To add a
        /// command, copy one handler and change its digits in three places: the command name, the
        /// method name and the string literal. A method name must also be unique within the partial
        /// class.
        /// </summary>
        [CommandMethod("SkaiTopas", "STK3_3630", CommandFlags.Modal | CommandFlags.UsePickSet)]
        public void STK3_3630()
        {
            if (AppLicense.IsActive)
            {
                AppFunctions.Draw_TIO_entity("3630");
            }
        }
        #endregion ENTITIES BLOCK end
    }
}
