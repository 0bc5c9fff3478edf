/*
 * Holds a pair of FileInfo objects for an old and a new file location, passed together as one
 * value.
 */
using System.IO;

namespace DesktopApp.Install.CA.Common.Structs
{
    public struct PathsStruct
    {
        public PathsStruct(FileInfo oldPath, FileInfo newPath)
        {
            OldFile = oldPath;
            NewFile = newPath;
        }

        public FileInfo OldFile { get; set; }
        public FileInfo NewFile { get; set; }
    }
}
