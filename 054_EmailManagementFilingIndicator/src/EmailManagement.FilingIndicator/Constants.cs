/*
 * Shared string, flag and separator constants for the filing indicator code; no behavior.
 */
namespace ZentaNor.EmailManagement.FilingIndicator
{
    class Constants
    {
        public const string FilingIndicatorPropertyName = "FilingIndicator";
        public const long PrintablePropertyFlag = 4;
        public const string PrintablePropertyCode = "[DispID=107]";

        public const string UnsupportedInputParameterOutlookItem = "Unsupported input parameter: Outlook item type.";
        public const string UnsupportedInputParameterNoCabinets = "Unsupported input parameter: Empty cabinets list.";

        /// <summary>
        /// String and char forms of the same separator; keep both equal.
        /// </summary>
        public const string FiledCabinetsSeparatorString = "|";
        public const char FiledCabinetsSeparatorChar = '|';

        public const string FiledCabinetsPropertyName = "GFICollection";
        /// <summary>
        /// .NET format giving two lowercase hex digits, e.g. byte 10 becomes "0a".
        /// </summary>
        public const string HashingFormatHexadecimalLowercase2 = "x2";
        public const string TrueString = "True";
    }
}
