/*
 * Adds each newline-separated name in files to the list as path plus a backslash plus the name,
 * and returns the same list.
 */
using System.Collections.Generic;

namespace DesktopApp.Install.CA.Common.Extensions
{
    public static class IListGenericExtension
    {
        public static IList<string> ConvertExeFilesToList(this IList<string> list, string files, string path)
        {
            // A trailing newline leaves an empty name, which adds a bare path-and-backslash entry.
            var filesInDirectory = files.Replace("\r", string.Empty).Split('\n');
            foreach (var file in filesInDirectory)
            {
                list.Add(path + "\\" + file);
            }

            return list;
        }
    }
}
