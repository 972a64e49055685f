/*
 * Result message carrying a total entity count as an int; the copy constructor copies that single
 * value.
 */
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Entities
{
    [DataContract]
    public class ObjectQueryResultCountEntities
    {
        /// <summary>
        /// The default constructor leaves the count at 0.
        /// </summary>
        public ObjectQueryResultCountEntities()
        {
        }

        public ObjectQueryResultCountEntities(int resultTotal)
        {
            ResultTotalEntities = resultTotal;
        }

        public ObjectQueryResultCountEntities(ObjectQueryResultCountEntities _params)
        {
            ResultTotalEntities = _params.ResultTotalEntities;
           
        }

        [DataMember]
        public int ResultTotalEntities { get; set; }

    }
}
