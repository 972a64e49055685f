using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions.Providers
{
    /// <summary>
    /// Every constructor creates Paging, so it is non-null unless someone later sets it to null.
    /// </summary>
    [DataContract]
    public class GetResourceParams
    {
        /// <summary>
        /// Sin queries y sin paging
        /// </summary>
        public GetResourceParams() {
			this.Paging = new PagingParams();
        }

        /// <summary>
        /// Con la expresion lambda y sin paging
        /// </summary>
        /// <param name="_query"></param>
        public GetResourceParams(string _query)
        {
			this.Paging = new PagingParams();
			ExpresionLambda = _query;
        }

		/// <summary>
		/// Arguments reach PagingParams in the order pageSize, pageNumber, orderParams.
		/// </summary>
		public GetResourceParams(string _query, int pageSize, int pageNumber, IList<OrderParams> orderParams)
		{
			this.Paging = new PagingParams(pageSize, pageNumber, orderParams);
			ExpresionLambda = _query;
		}

		/// <summary>
		/// Adentro el query
		/// </summary>
        [DataMember]
        public string ExpresionLambda { get; set; }


        [DataMember]
        public PagingParams Paging { get; set; }

    }
}
