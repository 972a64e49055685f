using System;
using System.Runtime.Serialization;
using LanvoDor.Common.Base.Schema.Parameters.Base;

namespace LanvoDor.Storage.Schema.Parameters.Base
{
    /// <summary>
    /// Base de los parámetros para consultar en los repositorios de la plataforma
    /// </summary>
    [DataContract]
    public class BaseParamsStorage : IdentityWorkParams
    {
        /// <summary>
        /// Only RepositoryTypeID is assigned here; the identity is passed on to IdentityWorkParams.
        /// </summary>
        public BaseParamsStorage(int repositoryTypeID, Guid identityID) : base( identityID)
        {
            RepositoryTypeID = repositoryTypeID;
        }

        /// <summary>
        /// Parameterless constructor left in place for serializers, which then fill the data
        /// members; RepositoryTypeID stays 0 until set.
        /// </summary>
        public BaseParamsStorage()
        {

        }

        /// <summary>
        /// ID de Repositorio
        /// </summary>
        [DataMember]
        public int RepositoryTypeID { get; set; }
    }
}
