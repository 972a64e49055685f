using System;

namespace LanvoDor.Security.Policy.Schema
{
    /// <summary>
    /// Identifies a policy version to relate to an assembly name and assembly version.
    /// </summary>
    public class AddAssemblyParams
    {
        public Guid PolicyID { get; set; }

        public int Version { get; set; }

        public string AssemblyName { get; set; }

        public string AssemblyVersion { get; set; }

        public AddAssemblyParams() { }

        /// <summary>
        /// Parameters are copied as given; nothing here checks them.
        /// </summary>
        public AddAssemblyParams(Guid policyID, int version, string assemblyName, string assemblyVersion)
        {
            PolicyID = policyID;
            Version = version;
            AssemblyName = assemblyName;
            AssemblyVersion = assemblyVersion;
        }
    }
}
