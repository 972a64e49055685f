/*
 * Merge request for entities given as strings plus a type string; it adds nothing to
 * BaseEntityRelationParams.
 */
using System.Collections.Generic;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    public class MergeEntityRelationParams : BaseEntityRelationParams
    {
        public MergeEntityRelationParams() : base()
        { }
        public MergeEntityRelationParams(List<string> listEntityObject, string strTypeObject) : base(listEntityObject, strTypeObject)
        { }
    }
}
