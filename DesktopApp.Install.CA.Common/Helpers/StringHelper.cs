/*
 * Returns the text with a trailing backslash added unless one is already there; calling it on null
 * throws.
 */
using System;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public static class StringHelper
    {
        public static string EndsWithSlash(this string inText)
        {
            if (inText.EndsWith("\\"))
            {
                return inText;
            }

            return inText += "\\";
        }
    }
}
