using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Repositories
{
  using LanvoDor.Common.Base.Schema;
  using LanvoDor.Storage.Schema.Repositories;

  [DataContract]
  public class CreateRepositoryParams: IdentityWorkParams
  {
    /// <summary>
    /// Objetos para actualizar o guardar
    /// Enviar objeto repository
    /// </summary>
    [DataMember]
    public List<Repository> toCreateUpdate { get; set; }
  }
}
