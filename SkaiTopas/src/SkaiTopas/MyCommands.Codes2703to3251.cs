/*
 * Registers AutoCAD commands that each place one drawing object picked by a four-digit code, from
 * 2703 up to 3251 in consecutive blocks with gaps between them. Each command is a thin wrapper.
 * AutoCAD calls the method when the user types its name, the method reads AppLicense.IsActive, and
 * only when that is true does it pass the code string to AppFunctions.Draw_TIO_entity, which does
 * all of the drawing. The methods share no state, call one another nowhere and can run in any
 * order. This part of the partial class MyCommands adds 98 such commands and no other members.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using JalveBex;


using Acad = Autodesk.AutoCAD.ApplicationServices.Application;

namespace SkaiTopas
{
    public partial class MyCommands : IExtensionApplication
    {

        /// <summary>
        /// Every command in this class follows one pattern: it is registered in the "SyroZo"
        /// command group under the name STK3_ followed by an object code, and it passes that same
        /// code, as a string, to AppFunctions.Draw_TIO_entity. The attribute name, the method name,
        /// the trailing comment and the string argument must all carry the same code. If one of
        /// them is changed without the others, the command the user types will place a different
        /// object than its name promises.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2703", CommandFlags.UsePickSet)] //2703
        public void STK3_2703()
        {
            // The licence flag is read on every call, not once at load, so each run follows its
            // value at that moment. For STK3_2703 with IsActive true, Draw_TIO_entity receives
            // "2703". With it false, the method returns at once, nothing is drawn and this code
            // shows no message, so the command simply ends.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2703"); }
        }
        /// <summary>
        /// Each registration sits directly above its method, so the attribute, the method and the
        /// code can be checked together at a glance when one of them is edited.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2704", CommandFlags.UsePickSet)] //2704
        public void STK3_2704()
        {
            // The code travels as a string literal, and that literal alone decides which object is
            // drawn. Nothing here compares it with the method name or the attribute, so a wrong
            // literal still compiles and runs.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2704"); }
        }
        /// <summary>
        /// CommandFlags.UsePickSet keeps any objects the user selected before starting the command
        /// available to code run from it. Without the flag, AutoCAD clears that selection when the
        /// command starts.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2705", CommandFlags.UsePickSet)] //2705
        public void STK3_2705()
        {
            // These are instance methods, so AutoCAD creates an object of the class to call them
            // on. None of them reads or writes an instance field, so which instance is used has no
            // effect on the result.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2705"); }
        }
        [CommandMethod("SyroZo", "STK3_2706", CommandFlags.UsePickSet)] //2706
        public void STK3_2706()
        {
            // The flag set has no Transparent flag, so each command runs as an ordinary modal
            // command and cannot be started while another command is still in progress.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2706"); }
        }
        [CommandMethod("SyroZo", "STK3_2707", CommandFlags.UsePickSet)] //2707
        public void STK3_2707()
        {
            // AutoCAD dispatches on the global name in the attribute, not on the method name.
            // Renaming only the method leaves what the user types unchanged, while renaming only
            // the attribute changes the typed name and keeps the old drawing code.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2707"); }
        }
        [CommandMethod("SyroZo", "STK3_2708", CommandFlags.UsePickSet)] //2708
        public void STK3_2708()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2708"); }
        }
        [CommandMethod("SyroZo", "STK3_2709", CommandFlags.UsePickSet)] //2709
        public void STK3_2709()
        {
            // No try/catch surrounds the call, so any exception from Draw_TIO_entity leaves this
            // method unhandled and reaches AutoCAD's command handling as it is.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2709"); }
        }
        [CommandMethod("SyroZo", "STK3_2710", CommandFlags.UsePickSet)] //2710
        public void STK3_2710()
        {
            // The codes are plain four-character strings. "2710" follows "2709" here only because
            // of their order in the source, and no step relies on numeric order or on the previous
            // command.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2710"); }
        }
        [CommandMethod("SyroZo", "STK3_2711", CommandFlags.UsePickSet)] //2711
        public void STK3_2711()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2711"); }
        }
        [CommandMethod("SyroZo", "STK3_2712", CommandFlags.UsePickSet)] //2712
        public void STK3_2712()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2712"); }
        }
        /// <summary>
        /// After 2712 the codes jump to 2721, so 2713 to 2720 have no STK3_ command registered
        /// here. Typing STK3_2715 does not reach this wrapper.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2721", CommandFlags.UsePickSet)] //2721
        public void STK3_2721()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2721"); }
        }
        [CommandMethod("SyroZo", "STK3_2722", CommandFlags.UsePickSet)] //2722
        public void STK3_2722()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2722"); }
        }
        [CommandMethod("SyroZo", "STK3_2723", CommandFlags.UsePickSet)] //2723
        public void STK3_2723()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2723"); }
        }
        [CommandMethod("SyroZo", "STK3_2724", CommandFlags.UsePickSet)] //2724
        public void STK3_2724()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2724"); }
        }
        [CommandMethod("SyroZo", "STK3_2725", CommandFlags.UsePickSet)] //2725
        public void STK3_2725()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2725"); }
        }
        [CommandMethod("SyroZo", "STK3_2726", CommandFlags.UsePickSet)] //2726
        public void STK3_2726()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2726"); }
        }
        [CommandMethod("SyroZo", "STK3_2727", CommandFlags.UsePickSet)] //2727
        public void STK3_2727()
        {
            // The codes from 2721 to 2739 form the longest run in the 27xx range at 19 commands,
            // each passing its own value to the same drawing routine.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2727"); }
        }
        [CommandMethod("SyroZo", "STK3_2728", CommandFlags.UsePickSet)] //2728
        public void STK3_2728()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2728"); }
        }
        [CommandMethod("SyroZo", "STK3_2729", CommandFlags.UsePickSet)] //2729
        public void STK3_2729()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2729"); }
        }
        [CommandMethod("SyroZo", "STK3_2730", CommandFlags.UsePickSet)] //2730
        public void STK3_2730()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2730"); }
        }
        [CommandMethod("SyroZo", "STK3_2731", CommandFlags.UsePickSet)] //2731
        public void STK3_2731()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2731"); }
        }
        [CommandMethod("SyroZo", "STK3_2732", CommandFlags.UsePickSet)] //2732
        public void STK3_2732()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2732"); }
        }
        [CommandMethod("SyroZo", "STK3_2733", CommandFlags.UsePickSet)] //2733
        public void STK3_2733()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2733"); }
        }
        [CommandMethod("SyroZo", "STK3_2734", CommandFlags.UsePickSet)] //2734
        public void STK3_2734()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2734"); }
        }
        [CommandMethod("SyroZo", "STK3_2735", CommandFlags.UsePickSet)] //2735
        public void STK3_2735()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2735"); }
        }
        [CommandMethod("SyroZo", "STK3_2736", CommandFlags.UsePickSet)] //2736
        public void STK3_2736()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2736"); }
        }
        [CommandMethod("SyroZo", "STK3_2737", CommandFlags.UsePickSet)] //2737
        public void STK3_2737()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2737"); }
        }
        [CommandMethod("SyroZo", "STK3_2738", CommandFlags.UsePickSet)] //2738
        public void STK3_2738()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2738"); }
        }
        [CommandMethod("SyroZo", "STK3_2739", CommandFlags.UsePickSet)] //2739
        public void STK3_2739()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2739"); }
        }
        /// <summary>
        /// The codes move from the 27xx range to 2801, and 2801 and 2810 are the only 28xx codes
        /// with commands here. 2740 to 2800 and 2802 to 2809 are skipped.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2801", CommandFlags.UsePickSet)] //2801
        public void STK3_2801()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2801"); }
        }
        /// <summary>
        /// This is a single command with no neighbours on either side. Adding 2811 would mean a new
        /// attribute, a new method with a unique name and a new literal, all showing the same code.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_2810", CommandFlags.UsePickSet)] //2810
        public void STK3_2810()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("2810"); }
        }

        /// <summary>
        /// The blank line above marks the jump from 28xx to 31xx, where the codes restart at 3101.
        /// Nothing from 2811 to 3100 is registered here.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3101", CommandFlags.UsePickSet)] //3101
        public void STK3_3101()
        {
            // Trace for this command: when the user types STK3_3101 and the licence is active, the
            // only action is Draw_TIO_entity("3101"). Every prompt, selection and drawing step
            // comes from that call, not from this method.
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3101"); }
        }
        [CommandMethod("SyroZo", "STK3_3102", CommandFlags.UsePickSet)] //3102
        public void STK3_3102()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3102"); }
        }
        [CommandMethod("SyroZo", "STK3_3103", CommandFlags.UsePickSet)] //3103
        public void STK3_3103()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3103"); }
        }
        [CommandMethod("SyroZo", "STK3_3104", CommandFlags.UsePickSet)] //3104
        public void STK3_3104()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3104"); }
        }
        [CommandMethod("SyroZo", "STK3_3105", CommandFlags.UsePickSet)] //3105
        public void STK3_3105()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3105"); }
        }
        [CommandMethod("SyroZo", "STK3_3106", CommandFlags.UsePickSet)] //3106
        public void STK3_3106()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3106"); }
        }
        [CommandMethod("SyroZo", "STK3_3107", CommandFlags.UsePickSet)] //3107
        public void STK3_3107()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3107"); }
        }
        [CommandMethod("SyroZo", "STK3_3108", CommandFlags.UsePickSet)] //3108
        public void STK3_3108()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3108"); }
        }
        [CommandMethod("SyroZo", "STK3_3109", CommandFlags.UsePickSet)] //3109
        public void STK3_3109()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3109"); }
        }
        [CommandMethod("SyroZo", "STK3_3110", CommandFlags.UsePickSet)] //3110
        public void STK3_3110()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3110"); }
        }
        /// <summary>
        /// The 3101 to 3110 block ends here and the next block starts at 3121, leaving 3111 to 3120
        /// without commands.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3121", CommandFlags.UsePickSet)] //3121
        public void STK3_3121()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3121"); }
        }
        [CommandMethod("SyroZo", "STK3_3122", CommandFlags.UsePickSet)] //3122
        public void STK3_3122()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3122"); }
        }
        [CommandMethod("SyroZo", "STK3_3123", CommandFlags.UsePickSet)] //3123
        public void STK3_3123()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3123"); }
        }
        [CommandMethod("SyroZo", "STK3_3124", CommandFlags.UsePickSet)] //3124
        public void STK3_3124()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3124"); }
        }
        [CommandMethod("SyroZo", "STK3_3125", CommandFlags.UsePickSet)] //3125
        public void STK3_3125()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3125"); }
        }
        /// <summary>
        /// After 3125 the codes go on at 3130, so 3126 to 3129 are skipped. The 3130 to 3136 block
        /// that starts here has seven commands.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3130", CommandFlags.UsePickSet)] //3130
        public void STK3_3130()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3130"); }
        }
        [CommandMethod("SyroZo", "STK3_3131", CommandFlags.UsePickSet)] //3131
        public void STK3_3131()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3131"); }
        }
        [CommandMethod("SyroZo", "STK3_3132", CommandFlags.UsePickSet)] //3132
        public void STK3_3132()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3132"); }
        }
        [CommandMethod("SyroZo", "STK3_3133", CommandFlags.UsePickSet)] //3133
        public void STK3_3133()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3133"); }
        }
        [CommandMethod("SyroZo", "STK3_3134", CommandFlags.UsePickSet)] //3134
        public void STK3_3134()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3134"); }
        }
        [CommandMethod("SyroZo", "STK3_3135", CommandFlags.UsePickSet)] //3135
        public void STK3_3135()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3135"); }
        }
        [CommandMethod("SyroZo", "STK3_3136", CommandFlags.UsePickSet)] //3136
        public void STK3_3136()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3136"); }
        }
        /// <summary>
        /// The codes jump from 3136 to 3151. The block that starts here runs through 3158 with no
        /// breaks.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3151", CommandFlags.UsePickSet)] //3151
        public void STK3_3151()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3151"); }
        }
        [CommandMethod("SyroZo", "STK3_3152", CommandFlags.UsePickSet)] //3152
        public void STK3_3152()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3152"); }
        }
        [CommandMethod("SyroZo", "STK3_3153", CommandFlags.UsePickSet)] //3153
        public void STK3_3153()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3153"); }
        }
        [CommandMethod("SyroZo", "STK3_3154", CommandFlags.UsePickSet)] //3154
        public void STK3_3154()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3154"); }
        }
        [CommandMethod("SyroZo", "STK3_3155", CommandFlags.UsePickSet)] //3155
        public void STK3_3155()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3155"); }
        }
        [CommandMethod("SyroZo", "STK3_3156", CommandFlags.UsePickSet)] //3156
        public void STK3_3156()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3156"); }
        }
        [CommandMethod("SyroZo", "STK3_3157", CommandFlags.UsePickSet)] //3157
        public void STK3_3157()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3157"); }
        }
        [CommandMethod("SyroZo", "STK3_3158", CommandFlags.UsePickSet)] //3158
        public void STK3_3158()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3158"); }
        }
        /// <summary>
        /// 3163 stands alone between the 3151 to 3158 block and the 3181 block, so no commands
        /// exist for 3159 to 3162 or for 3164 to 3180.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3163", CommandFlags.UsePickSet)] //3163
        public void STK3_3163()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3163"); }
        }
        /// <summary>
        /// The block from 3181 to 3185 follows, then a short gap before 3190.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3181", CommandFlags.UsePickSet)] //3181
        public void STK3_3181()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3181"); }
        }
        [CommandMethod("SyroZo", "STK3_3182", CommandFlags.UsePickSet)] //3182
        public void STK3_3182()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3182"); }
        }
        [CommandMethod("SyroZo", "STK3_3183", CommandFlags.UsePickSet)] //3183
        public void STK3_3183()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3183"); }
        }
        [CommandMethod("SyroZo", "STK3_3184", CommandFlags.UsePickSet)] //3184
        public void STK3_3184()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3184"); }
        }
        [CommandMethod("SyroZo", "STK3_3185", CommandFlags.UsePickSet)] //3185
        public void STK3_3185()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3185"); }
        }
        /// <summary>
        /// 3186 to 3189 have no commands, and the block that starts here stops at 3193.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3190", CommandFlags.UsePickSet)] //3190
        public void STK3_3190()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3190"); }
        }
        [CommandMethod("SyroZo", "STK3_3191", CommandFlags.UsePickSet)] //3191
        public void STK3_3191()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3191"); }
        }
        [CommandMethod("SyroZo", "STK3_3192", CommandFlags.UsePickSet)] //3192
        public void STK3_3192()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3192"); }
        }
        [CommandMethod("SyroZo", "STK3_3193", CommandFlags.UsePickSet)] //3193
        public void STK3_3193()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3193"); }
        }
        /// <summary>
        /// Only 3198 and 3199 follow 3193, so 3194 to 3197 are skipped. The next command after them
        /// is 3201.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3198", CommandFlags.UsePickSet)] //3198
        public void STK3_3198()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3198"); }
        }
        [CommandMethod("SyroZo", "STK3_3199", CommandFlags.UsePickSet)] //3199
        public void STK3_3199()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3199"); }
        }
        /// <summary>
        /// The codes cross from 31xx to 32xx here. 3200 itself has no command and the 32xx range
        /// starts at 3201.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3201", CommandFlags.UsePickSet)] //3201
        public void STK3_3201()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3201"); }
        }
        [CommandMethod("SyroZo", "STK3_3202", CommandFlags.UsePickSet)] //3202
        public void STK3_3202()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3202"); }
        }
        [CommandMethod("SyroZo", "STK3_3203", CommandFlags.UsePickSet)] //3203
        public void STK3_3203()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3203"); }
        }
        [CommandMethod("SyroZo", "STK3_3204", CommandFlags.UsePickSet)] //3204
        public void STK3_3204()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3204"); }
        }
        /// <summary>
        /// After 3204 the codes jump to the pair 3209 and 3210, so 3205 to 3208 are skipped.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3209", CommandFlags.UsePickSet)] //3209
        public void STK3_3209()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3209"); }
        }
        [CommandMethod("SyroZo", "STK3_3210", CommandFlags.UsePickSet)] //3210
        public void STK3_3210()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3210"); }
        }
        /// <summary>
        /// 3211 to 3220 are skipped. The 3221 to 3225 block mirrors the 3121 to 3125 block in its
        /// last two digits.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3221", CommandFlags.UsePickSet)] //3221
        public void STK3_3221()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3221"); }
        }
        [CommandMethod("SyroZo", "STK3_3222", CommandFlags.UsePickSet)] //3222
        public void STK3_3222()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3222"); }
        }
        [CommandMethod("SyroZo", "STK3_3223", CommandFlags.UsePickSet)] //3223
        public void STK3_3223()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3223"); }
        }
        [CommandMethod("SyroZo", "STK3_3224", CommandFlags.UsePickSet)] //3224
        public void STK3_3224()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3224"); }
        }
        [CommandMethod("SyroZo", "STK3_3225", CommandFlags.UsePickSet)] //3225
        public void STK3_3225()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3225"); }
        }
        /// <summary>
        /// The block that starts here runs without a break from 3230 to 3242, thirteen commands. It
        /// is the longest consecutive run in the 32xx range.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3230", CommandFlags.UsePickSet)] //3230
        public void STK3_3230()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3230"); }
        }
        [CommandMethod("SyroZo", "STK3_3231", CommandFlags.UsePickSet)] //3231
        public void STK3_3231()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3231"); }
        }
        [CommandMethod("SyroZo", "STK3_3232", CommandFlags.UsePickSet)] //3232
        public void STK3_3232()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3232"); }
        }
        [CommandMethod("SyroZo", "STK3_3233", CommandFlags.UsePickSet)] //3233
        public void STK3_3233()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3233"); }
        }
        [CommandMethod("SyroZo", "STK3_3234", CommandFlags.UsePickSet)] //3234
        public void STK3_3234()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3234"); }
        }
        [CommandMethod("SyroZo", "STK3_3235", CommandFlags.UsePickSet)] //3235
        public void STK3_3235()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3235"); }
        }
        [CommandMethod("SyroZo", "STK3_3236", CommandFlags.UsePickSet)] //3236
        public void STK3_3236()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3236"); }
        }
        [CommandMethod("SyroZo", "STK3_3237", CommandFlags.UsePickSet)] //3237
        public void STK3_3237()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3237"); }
        }
        [CommandMethod("SyroZo", "STK3_3238", CommandFlags.UsePickSet)] //3238
        public void STK3_3238()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3238"); }
        }
        [CommandMethod("SyroZo", "STK3_3239", CommandFlags.UsePickSet)] //3239
        public void STK3_3239()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3239"); }
        }
        [CommandMethod("SyroZo", "STK3_3240", CommandFlags.UsePickSet)] //3240
        public void STK3_3240()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3240"); }
        }
        [CommandMethod("SyroZo", "STK3_3241", CommandFlags.UsePickSet)] //3241
        public void STK3_3241()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3241"); }
        }
        [CommandMethod("SyroZo", "STK3_3242", CommandFlags.UsePickSet)] //3242
        public void STK3_3242()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3242"); }
        }
        /// <summary>
        /// The last command, at 3251, matches the upper bound in the name of this part of the
        /// class. A new method added in any part of the partial class must not reuse an existing
        /// method name, or the class will not compile.
        /// </summary>
        [CommandMethod("SyroZo", "STK3_3251", CommandFlags.UsePickSet)] //3251
        public void STK3_3251()
        {
            if (AppLicense.IsActive) { AppFunctions.Draw_TIO_entity("3251"); }
        }



    }

}
