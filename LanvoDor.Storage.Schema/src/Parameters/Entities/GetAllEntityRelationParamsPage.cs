/*
 * Paged query request for entities of one type string, with optional include paths, page size and
 * number, and a list of ordering parameters. A copy constructor lets derived requests start from
 * an existing page request.
 */
using LanvoDor.Common.Base.Schema.Parameters.Base;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class GetAllEntityRelationParamsPage : IdentityWorkParams
    {
        public GetAllEntityRelationParamsPage()
        {
            // Setting 0 only restates the int default; the string-only constructors also leave
            // PageSize and PageNumber at 0.
            PageSize = 0;
            OrderParamsList = new List<OrderParams>();
        }

        /// <summary>
        /// A call with only a type string binds here rather than to the next overload, because C#
        /// prefers the candidate without omitted optional arguments; both overloads give null
        /// includes.
        /// </summary>
        public GetAllEntityRelationParamsPage(string strTypeObject)
        {
            TypeObject = strTypeObject;
            OrderParamsList = new List<OrderParams>();
        }

        public GetAllEntityRelationParamsPage(string strTypeObject, string[] includes = null)
        {
            TypeObject = strTypeObject;
            OrderParamsList = new List<OrderParams>();
            // The conditional yields includes either way, so null stays null.
            EntityIncludes = includes == null
                 ? null
                 : includes;
        }

        public GetAllEntityRelationParamsPage(string strTypeObject, int pageSize, int pageNumber, string[] includes = null, List<OrderParams> orderParamsList = null)
        {
            TypeObject = strTypeObject;
            EntityIncludes = includes == null
                 ? null
                 : includes;
            PageSize = pageSize;
            PageNumber = pageNumber;
            // A null ordering list becomes an empty one, so this constructor never leaves
            // OrderParamsList null.
            OrderParamsList = orderParamsList
                ?? new List<OrderParams>();
        }

        public GetAllEntityRelationParamsPage(GetAllEntityRelationParamsPage _params)
        {
            TypeObject = _params.TypeObject;
            EntityIncludes = _params.EntityIncludes;
            PageSize = _params.PageSize;
            PageNumber = _params.PageNumber;
            // The copy shares the source's include array and ordering list; only a null ordering
            // list is replaced with a new empty one.
            OrderParamsList = _params.OrderParamsList ?? new List<OrderParams>();
        }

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
