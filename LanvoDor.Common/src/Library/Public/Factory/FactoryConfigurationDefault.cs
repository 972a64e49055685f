using System;

namespace LanvoDor.Common.Library.Public.Factory
{
    public static class FactoryConfigurationDefault
    {
        /// <summary>
        /// Folder where the factory looks for extension libraries: the program's own folder.
        /// </summary>
        public static string GetDefaultPath()
        {
            return AppContext.BaseDirectory;
        }
    }
}
