/*
 * Empty result contract for an assembly upload; it has no members.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.RecoveryFiles
{
    [DataContract]
    public class UploadAssemblyResult
    {
        public UploadAssemblyResult() { }
    }
}
