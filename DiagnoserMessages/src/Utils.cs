/*
 * Resolves the base directory for the database path and maps message-type names to embedded
 * resource images. GetSpecifiedDirectory returns the executable's folder normally, but when a
 * debugger is attached it climbs four levels through getParent.
 */
using DiagnoserMessages.Properties;
using System.Diagnostics;
using System.Drawing;
using System.IO;

namespace DiagnoserMessages
{
    class Utils
    {
        private static string Directory
        {
            get { return System.IO.Directory.GetParent(System.Windows.Forms.Application.ExecutablePath).FullName; }
        }

        private static string DirectoryDebugDB
        {
            get { return getParent(System.Windows.Forms.Application.ExecutablePath, 3); }
        }

        /// <summary>
        /// The match is exact and case-sensitive, and any other string, including null, returns
        /// null.
        /// </summary>
        public static System.Drawing.Image imageType(string imgType)
        {
            Image image = null;
            switch (imgType)
            {
                case "OK":
                    image = Resources.OK;
                    break;
                case "ERROR":
                    image = Resources.ERROR;
                    break;
                case "WARNING":
                    image = Resources.WARNING;
                    break;
                case "INFO":
                    image = Resources.INFO;
                    break;
            }
            return image;
        }

        /// <summary>
        /// level counts the extra steps up: level 0 returns the immediate parent, and each higher
        /// level adds one more GetParent. So level 3 from C:\S\DiagnoserMessages\bin\Debug\app.exe
        /// passes through Debug, bin and DiagnoserMessages, then returns C:\S.
        /// </summary>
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

        public static string GetSpecifiedDirectory()
        {
            if (!Debugger.IsAttached)
                return Directory;
            else
                return DirectoryDebugDB;
        }
    }
}
