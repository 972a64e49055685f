/*
 * Request for entities of one type string, selected by a list of Guids, with the same include,
 * paging and ordering members as the paged relation request.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class GetEntitiesByIdParams : IdentityWorkParams
    {
        public GetEntitiesByIdParams()
        {
            // This constructor leaves Ids null, while OrderParamsList starts empty.
            PageSize = 0;
            OrderParamsList = new List<OrderParams>();
        }

        public GetEntitiesByIdParams(List<Guid> Ids, string strTypeObject)
        {
            // The ID list is stored by reference, not copied; a call without includes binds to
            // this overload rather than the next.
            this.Ids = Ids;
            TypeObject = strTypeObject;
            OrderParamsList = new List<OrderParams>();
        }

        public GetEntitiesByIdParams(List<Guid> Ids, string strTypeObject, string[] includes = null)
        {
            this.Ids = Ids;
            TypeObject = strTypeObject;
            OrderParamsList = new List<OrderParams>();
            EntityIncludes = includes == null
                 ? null
                 : includes;
        }

        public GetEntitiesByIdParams(List<Guid> Ids,string strTypeObject, int pageSize, int pageNumber, string[] includes = null, List<OrderParams> orderParamsList = null)
        {
            this.Ids = Ids;
            TypeObject = strTypeObject;
            EntityIncludes = includes == null
                 ? null
                 : includes;
            PageSize = pageSize;
            PageNumber = pageNumber;
            // A null ordering list becomes an empty one, so OrderParamsList is not null after this
            // constructor.
            OrderParamsList = orderParamsList
                ?? new List<OrderParams>();
        }

        public GetEntitiesByIdParams(GetEntitiesByIdParams _params)
        {
            // The copy shares the source's arrays and lists rather than cloning them; members
            // inherited from IdentityWorkParams are not assigned here.
            TypeObject = _params.TypeObject;
            EntityIncludes = _params.EntityIncludes;
            PageSize = _params.PageSize;
            PageNumber = _params.PageNumber;
            OrderParamsList = _params.OrderParamsList ?? new List<OrderParams>();
            // Unlike the other constructors, the copy replaces a null ID list with an empty one.
            Ids = _params.Ids ?? new List<Guid>();
        }

        [DataMember]
        public List<System.Guid> Ids { get; set; }

        [DataMember]
        public string TypeObject { get; set; }

        [DataMember]
        public string[] EntityIncludes { get; set; }

        [DataMember]
        public int PageSize { get; set; }

        [DataMember]
        public int PageNumber { get; set; }

        [DataMember]
        public List<OrderParams> OrderParamsList { get; set; }
    }
}
