/*
 * Returns the builder's text with leading and trailing line breaks and whitespace removed; inner
 * line breaks stay.
 */
using System.Text;

namespace DesktopApp.Install.CA.Common.Extensions
{
    public static class StringBuilderExtension
    {
        public static string TrimEndOfLine(this StringBuilder text)
        {
            return text.ToString().Trim('\n').Trim('\r').Trim();
        }
    }
}
