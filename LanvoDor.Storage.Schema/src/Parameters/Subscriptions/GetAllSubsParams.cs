/*
 * Paging request for listing subscriptions.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class GetAllSubsParams
    {
		/// <summary>
		/// Builds a fresh PagingParams from the page size, page number and ordering; the other
		/// constructor stores the caller's PagingParams itself.
		/// </summary>
		public GetAllSubsParams(int pageSize, int pageNumber, List<OrderParams> orderParams) { 
            this.Paging = new PagingParams();
            this.Paging.PageSize = pageSize;
            this.Paging.PageNumber = pageNumber;
            this.Paging.OrderParams = orderParams;
        }

        /// <summary>
        /// A null argument leaves Paging null.
        /// </summary>
        public GetAllSubsParams(PagingParams paging) { Paging = paging; }

        [DataMember]
        public PagingParams Paging { get; set; }
    }
}
