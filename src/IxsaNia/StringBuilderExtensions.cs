using System.Text;

namespace IxsaNia
{
    /// <summary>
    /// Appends numbers and formatted values to a StringBuilder and returns it, for the score and
    /// stats text that is rebuilt every frame. In namespace IxsaNia so that callers there, and
    /// callers importing it, find these without a using of their own.
    /// </summary>
    public static class StringBuilderExtensions
    {
        public static StringBuilder Concat(this StringBuilder stringBuilder, int value)
        {
            return stringBuilder.Append(value);
        }

        /// <summary>
        /// Formats like string.Format, e.g. "{0:000000000}" with 1234 appends "000001234".
        /// </summary>
        public static StringBuilder ConcatFormat<T>(this StringBuilder stringBuilder, string format, T arg)
        {
            return stringBuilder.AppendFormat(format, arg);
        }
    }
}

namespace Utility
{
    // Kept for the "using Utility;" in FloatingScores.cs; the extensions are in IxsaNia.
}
