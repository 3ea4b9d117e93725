/*
 * String helpers marked DebuggerStepThrough so the debugger steps over them. EnsureTrailingSlash
 * adds a slash only when one is missing. IsMissing and IsPresent are exact opposites and treat
 * null, empty and whitespace-only as missing.
 */
using System.Diagnostics;

namespace DorneNo.Web.Common
{
    internal static class StringExtensions
    {
        [DebuggerStepThrough]
        public static string EnsureTrailingSlash(this string input)
        {
            // Called on a null string this throws, since EndsWith runs on the instance.
            if (!input.EndsWith("/"))
            {
                return input + "/";
            }

            return input;
        }

        [DebuggerStepThrough]
        public static bool IsMissing(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }

        [DebuggerStepThrough]
        public static bool IsPresent(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }
    }
}
