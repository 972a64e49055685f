using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
  using LanvoDor.Common.Base.Schema;

  [DataContract]
  public class GetRepositoriesParams : IdentityWorkParams
  {
    public GetRepositoriesParams() : base() { }

    /// <summary>
    /// Sets IdentityWorkID after base(); statusID stays 0 because no constructor assigns it.
    /// </summary>
    public GetRepositoriesParams(System.Guid identityWorkId, int type) : base()
    {
	  this.IdentityWorkID = identityWorkId;
	  this.repositoryTypeID = type;
	}
    [DataMember]
    public int statusID { get; set; }

	/// <summary>
	/// Utilizar los valores
    /// enum RepositoryTypeEnum
	/// </summary>
    [DataMember]
    public int repositoryTypeID { get; set; }
  }
}
