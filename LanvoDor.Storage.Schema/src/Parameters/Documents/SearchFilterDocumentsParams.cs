/*
 * Extends the search-all document parameters with a filter expression held as text; the
 * four-argument constructor hands metadata type, repository type and identity to the base and
 * keeps the expression.
 */
using System;
using System.Runtime.Serialization;

namespace LanvoDor.Storage.Schema.Parameters.Documents
{
    [DataContract]
    public class SearchFilterDocumentsParams : SearchAllDocumentsParams
    {
        public SearchFilterDocumentsParams()
        {

        }

        public SearchFilterDocumentsParams(string strTypeMetadata,
            int intRepositoryType,
            Guid guidIdentityWork,
            string strExpLambda) : base(strTypeMetadata, intRepositoryType, guidIdentityWork)
        {
            // The expression is stored exactly as given, with no parsing or check, so a null or
            // malformed string is kept.
            this.ExpLambda = strExpLambda;
        }

        /// <summary>
        /// Expresión Lambda como string
        /// </summary>
        /// <example>
        /// "x.Cliente == \"NombreCliente\" && ((x.MetaPropiedad[\"MetaProps\"][\"MetaKey_5\"].ToString()==\"MetaValue5\"))"
        /// </example>
        [DataMember]
        public string ExpLambda { get; set; }
    }
}
