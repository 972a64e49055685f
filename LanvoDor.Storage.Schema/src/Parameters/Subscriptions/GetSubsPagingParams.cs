/*
 * Paged subscription query: a filter given as lambda expression text, plus paging data.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    [DataContract]
    public class GetSubsPagingParams
    {
        /// <summary>
        /// Leaves both members null.
        /// </summary>
        public GetSubsPagingParams() { }

		/// <summary>
		/// pageNumber comes before PageSize here, the reverse of GetAllSubsParams; both are int, so
		/// swapped arguments still compile.
		/// </summary>
		public GetSubsPagingParams(string lambdaExpression, int pageNumber, int PageSize, List<OrderParams> order) { 
            LambdaExpression = lambdaExpression;
            this.Paging = new PagingParams();
            this.Paging.PageNumber = pageNumber;
            this.Paging.PageSize = PageSize;
            this.Paging.OrderParams = order;
        }

        public GetSubsPagingParams(string lambdaExpression, PagingParams paging) {
            this.LambdaExpression = lambdaExpression;
            this.Paging = paging;
        }

        [DataMember]
        public string LambdaExpression { get; set; }

        [DataMember]
        public PagingParams Paging { get; set; }
    }
}
