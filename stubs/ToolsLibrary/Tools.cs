// Stand-in for the maker's utility library (ToolsLibrary), which is not part of this project.
// It holds only the two conversions that SelectSystemPlugin.Initialize calls.
using System;
namespace ToolsLibrary.util
{
    public static class Tools
    {
        /// <summary>
        /// True for "true" in any case; false for anything else, empty and null included.
        /// </summary>
        public static bool StrToBool(string str)
        {
            return String.Equals(str, "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The number that the text holds, or 0 for text that is no number, null included.
        /// </summary>
        public static int StrToInt(string str)
        {
            int value;
            int.TryParse(str, out value);
            return value;
        }
    }
}
