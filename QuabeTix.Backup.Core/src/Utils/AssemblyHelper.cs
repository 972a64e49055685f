/*
 * Resolves folder paths for the program: its base folder normally, a folder above the executable
 * when a debugger is attached, and the user's Downloads folder.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace QuabeTix.Backup.Core.Utils
{
    public static class AssemblyHelper
    {
        public static string GetSpecifiedDirectory()
        {
            return ( Debugger.IsAttached ? DirectoryDebugDB : Directory );
        }

        private static string Directory
        {
            get
            {
                 // The program's own folder: under "dotnet program.dll" (and a test host) the
                 // process's main module is the dotnet launcher, elsewhere.
                 return AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            }
        }

        private static string DirectoryDebugDB
        {
            get
            {
                // getParent with level 5 applies GetParent six times, the first giving the
                // executable's own folder, so this is five folders above it.
                return getParent(Process.GetCurrentProcess().MainModule.FileName,5);
            }
        }

        private static string getParent(string directory, int level = 0)
        {
            if (level == 0)
            {
                return System.IO.Directory.GetParent(directory).FullName;
            }
            else
            {
                return getParent(System.IO.Directory.GetParent(directory).FullName, level -= 1);

            }
        }
        
        public static string GetDownloadsFolder()
        {
            // Joins with a backslash, giving a Windows-style path such as C:\Users\name\Downloads.
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Downloads";
        }
    }
}
