using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Common.Base.Schema.Parameters.Base
{
    /// <summary>
    /// Parameters of a call made on behalf of a work identity (the company it acts for).
    /// </summary>
    [DataContract]
    public class IdentityWorkParams
    {
        public IdentityWorkParams() { }

        public IdentityWorkParams(Guid identityWorkID)
        {
            IdentityWorkID = identityWorkID;
        }

        [DataMember]
        public Guid IdentityWorkID { get; set; }

        /// <summary>
        /// The resource the call works on, where it names one.
        /// </summary>
        [DataMember]
        public Guid ResourceID { get; set; }
    }

    [DataContract]
    public class PagingParams
    {
        public PagingParams() { }

        public PagingParams(int pageSize, int pageNumber, IList<OrderParams> orderParams)
        {
            PageSize = pageSize;
            PageNumber = pageNumber;
            OrderParams = orderParams;
        }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public IList<OrderParams> OrderParams { get; set; }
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

        public QueryParams(Guid identityWorkID, string query, PagingParams paging) : base(identityWorkID)
        {
            Query = query;
            Paging = paging;
        }

        [DataMember]
        public string Query { get; set; }

        [DataMember]
        public PagingParams Paging { get; set; }
    }

    /// <summary>
    /// The new name, description and status of one catalog entry.
    /// </summary>
    [DataContract]
    public class UpdateCatalogParams
    {
        public UpdateCatalogParams() { }

        public UpdateCatalogParams(Guid id, string name, string description, int statusID)
        {
            ID = id;
            Name = name;
            Description = description;
            StatusID = statusID;
        }

        [DataMember]
        public Guid ID { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public int StatusID { get; set; }
    }
}
