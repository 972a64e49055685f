namespace LanvoDor.Diagnostic.Tracking.Schema.Parameters
{
    #region Namespace

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    #endregion


    /// <summary>
    /// Resultado con las entidades representadas en bytes.
    /// </summary>
    [DataContract]
    public class ObjectQueryResultEntities
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public ObjectQueryResultEntities()
        {
            // Starts empty rather than null so callers can add entries directly.
            ResultEntities = new List<string>();
        }

        /// <summary>
        /// Constructor con la lista de entidades.
        /// </summary>
        public ObjectQueryResultEntities(List<string> listResultEntities)
        {
            ResultEntities = new List<string>();
            // The list is stored as passed, not copied, so null stays null and later changes by
            // the caller show through.
            ResultEntities = listResultEntities;
        }

        /// <summary>
        /// Lista de entidades representadas en bytes
        /// </summary>
        [DataMember]
        public List<string> ResultEntities
        {
            get;
            set;
        }
    }
}
