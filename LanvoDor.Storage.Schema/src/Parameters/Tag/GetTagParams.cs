/*
 * Tag query that adds a repository type ID to QueryParams, which takes the work identity, optional
 * query text and optional paging.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using LanvoDor.Storage.Schema.Parameters.Base;
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Tag
{
    public class GetTagParams : QueryParams
    {
        /// <summary>
        /// Para el tipo de repositorio
        /// </summary>
        [DataMember]
        public int RepositoryTypeID { get; set; }

        public GetTagParams(int RepositoryTypeID
            , Guid identityWorkID
            , string query = null
            , PagingParams pagingParams = null
            ) : base(identityWorkID, query, pagingParams)
        {
            // The parameter has the same name as the property, so the this. prefix is what makes
            // the assignment reach the property.
            this.RepositoryTypeID = RepositoryTypeID;
        }

        public GetTagParams()
        {
        }
    }
}
