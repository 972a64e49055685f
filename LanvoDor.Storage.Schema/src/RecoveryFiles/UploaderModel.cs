/*
 * Data-contract types for a JSON request body. UploadAssemblyParams carries a list of
 * AssemblyDetails, and each AssemblyDetails pairs a File string with a FileName. Each type has a
 * parameterless constructor for deserializers and a constructor that stores its arguments as
 * given.
 */
namespace LanvoDor.Storage.Schema.RecoveryFiles
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Json;
    using System.Xml.Serialization;

    #region JSon
    [DataContract]
    public class AssemblyDetails
    {
        [DataMember]
        public string File { get; set; }
        [DataMember]
        public string FileName { get; set; }

        public AssemblyDetails()
        {

        }

        public AssemblyDetails(string file, string filename)
        {
            this.File = file;
            this.FileName = filename;
        }
    }

    [DataContract]
    public class UploadAssemblyParams
    {
        [DataMember]
        public List<AssemblyDetails> Files { get; set; }

        public UploadAssemblyParams()
        {

        }

        /// <summary>
        /// The list reference is stored, not copied, so later changes to the caller's list show up
        /// in Files; a null argument leaves Files null.
        /// </summary>
        public UploadAssemblyParams(List<AssemblyDetails> files)
        {
            this.Files = files;
        }
    }
    #endregion
}
