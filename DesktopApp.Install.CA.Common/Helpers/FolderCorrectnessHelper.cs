/*
 * Tests whether a folder path can be written to, creating the folder and any missing parents for
 * the test and removing them afterwards. IsCorrect validates the format, creates the folders,
 * writes a temporary file, and sets answer to the valid or invalid constant along with the
 * matching bool. The static fields are reset at the start of each IsCorrect call. They let the
 * recursive GetHighestFolder pass back the topmost folder it created, which IsCorrect then deletes
 * with all its contents.
 */
using DesktopApp.Install.CA.Common.Constants;
using System;
using System.IO;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class FolderCorrectnessHelper
    {

        private static string recursivelyDeletingStart = string.Empty;
        private static bool recursivelyDeletingStartDetected = false;
        private static bool foundRoot = false;

        public static bool IsCorrect(string path, ref string answer)
        {
            recursivelyDeletingStart = string.Empty;
            recursivelyDeletingStartDetected = false;
            foundRoot = false;
            try
            {
                if (!IsValidPath(path))
                {
                    throw new Exception("Nevalidni format");
                }

                var exist = true;
                if (!Directory.Exists(path))
                {
                    // For D:\New\Sub with only D:\ existing, this creates D:\New and records it
                    // for recursive deletion.
                    GetHighestFolder(path);
                    Directory.CreateDirectory(path);
                    exist = false;
                }
                // Creating and disposing a randomly named file proves write access; DeleteOnClose
                // removes the file when the using block ends.
                using (File.Create(Path.Combine(path, Path.GetRandomFileName()),
                    1,
                    FileOptions.DeleteOnClose))
                { }

                answer = CustomActionsConstants.IsValid;

                if (!exist)
                {
                    // The probed folder must be deleted before the recursive delete; otherwise
                    // that delete removes it first and this call throws.
                    Directory.Delete(path);
                }

                if (recursivelyDeletingStart != string.Empty)
                    Directory.Delete(recursivelyDeletingStart, true);
                return true;
            }
            catch
            {
                answer = CustomActionsConstants.IsInValid;
                return false;
            }
        }

        /// <summary>
        /// Creates each missing ancestor from the top down. The frame that finds an existing parent
        /// sets the flags, so its caller one level below records the folder it has just created.
        /// </summary>
        private static void GetHighestFolder(string path)
        {
            // A trailing backslash is skipped, so "C:\A\B\" walks up to "C:\A" as "C:\A\B" does. A
            // path with no backslash makes LastIndexOf return -1, so Remove throws and IsCorrect
            // answers "No".
            path = path.Remove(path.TrimEnd('\\').LastIndexOf('\\'));
            if (!Directory.Exists(path))
            {
                GetHighestFolder(path);
                Directory.CreateDirectory(path);
            }
            if (recursivelyDeletingStartDetected)
            {
                recursivelyDeletingStart = path;
                recursivelyDeletingStartDetected = false;
                return;
            }
            if (!foundRoot)
            {
                foundRoot = true;
                recursivelyDeletingStartDetected = true;
            }
        }
        /// <summary>
        /// Rejects doubled backslashes outside a UNC prefix, UNC paths that do not exist, invalid
        /// characters, and paths without a drive or share root; for example, C:\x passes while \x
        /// and x fail.
        /// </summary>
        private static bool IsValidPath(string path, bool allowRelativePaths = false)
        {
            bool isValid = true;

            try
            {
                if (!path.StartsWith("\\\\") && path.Contains("\\\\")) throw new Exception();

                if (path.StartsWith("\\\\") && !new DirectoryInfo(path).Exists) throw new Exception();

                foreach (char invalidChar in Path.GetInvalidPathChars())
                {
                    if (path.Contains(invalidChar.ToString())) throw new Exception();
                }

                Path.GetFullPath(path);

                if (allowRelativePaths)
                {
                    isValid = Path.IsPathRooted(path);
                }
                else
                {
                    string root = Path.GetPathRoot(path);
                    isValid = string.IsNullOrEmpty(root.Trim(new char[] { '\\', '/' })) == false;
                }
            }
            catch (Exception)
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
