/*
 * Shared number styles, input-character patterns, fixed names and tolerances.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace RenraVo
{
    public class Constants
    {
        public const NumberStyles KELDIntegerNumberStyle = NumberStyles.None;
        /// <summary>
        /// Allows a leading sign and a decimal point, but no thousands separator or exponent.
        /// </summary>
        public const NumberStyles KELDRealNumberStyle =
            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint; 

        /// <summary>
        /// Each of these patterns is an unanchored character class, so IsMatch is true for any text
        /// containing one matching character; for example, "a5" matches the first.
        /// </summary>
        public static Regex KELDinputPositiveIntegerNumber6 = new ("[1-6]"); // konstanta
        public static Regex KELDinputPositiveDecimalNumber = new ("[0-9.,]"); // konstanta
        public static Regex KELDinputDate = new ("[0-9-]"); // konstanta

        public const string KELDXdataAppNamePrefix = "KELD_";
        public const string KELDCommDataDictName = "KELD_COMMDATA";
        /// <summary>
        /// Anchored only at the start, so any text may follow the digits and two dashes.
        /// </summary>
        public const string KELDRegexPattern_TrumpojiData = @"^\d{4}-\d{2}-\d{2}";  // must be in the format - 4 symbols-2 symbols-2 symbols (example: 2021-07-07)

        public const double KELDChordHeightTolerance = 0.002; // in meters

        public const int KELDDefaulDoubleToLongMultiplier = 1000000;
    }
}
