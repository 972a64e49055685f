using System;
using System.Runtime.Serialization;

namespace LanvoDor.Common.Base.Schema.Parameters.Base
{
    /// <summary>
    /// Parameters of a call made on behalf of a work identity (the company it acts for).
    /// </summary>
    [DataContract]
    public class IdentityWorkParams
    {
        [DataMember]
        public Guid IdentityWorkID { get; set; }
    }

    [DataContract]
    public class PagingParams
    {
        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int PageSize { get; set; }
    }

    /// <summary>
    /// Sorts a query by one property.
    /// </summary>
    [DataContract]
    public class OrderParams
    {
        public OrderParams() { }

        public OrderParams(string property, bool ascending)
        {
            Property = property;
            Ascending = ascending;
        }

        [DataMember]
        public string Property { get; set; }

        [DataMember]
        public bool Ascending { get; set; }
    }

    /// <summary>
    /// A query (text of a serialized expression) with its paging, for a work identity.
    /// </summary>
    [DataContract]
    public class QueryParams : IdentityWorkParams
    {
        public QueryParams() { }

        public QueryParams(Guid identityWorkID, string query, PagingParams paging)
        {
            IdentityWorkID = identityWorkID;
            Query = query;
            Paging = paging;
        }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public PagingParams Paging { get; set; }
    }

    /// <summary>
    /// The new name and description of one catalog entry.
    /// </summary>
    [DataContract]
    public class UpdateCatalogParams
    {
        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }
    }
}
