using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    /// <summary>
    /// Carries only a filter string, with no paging and no identity work id.
    /// </summary>
    [DataContract]
    public class GetSubsParams
    {
        /// <summary>
        /// Lo dejo string, tiene hartos problemas el serializar expresiones lambda
        /// </summary>
        [DataMember]
        public string expresionLambdaStr { get; set; }
    }
}
