using System;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;

namespace QuabeTix.DynamicUtils
{
    /// <summary>
    /// XML extensions.
    /// </summary>
    public static class XMLExtensions
    {
        /// <summary>
        /// <para>The value provided is null</para>
        /// </summary>
        private const string MSG_ERROR_EMPTY_XML = "El XML Proporcionado es null";
        /// <summary>
        /// <para>
        /// Error message for InvalidCastException.
        /// </para>
        /// </summary>
        private const string MSG_ERROR_INVALID_CAST = "El XML proporcionado no tiene una estructura válida.";

        #region Methods

        /// <summary>
        /// Converts a XML string into a dynamic object.
        /// </summary>
        /// <exception cref="InvalidDataException">If Xml passed is null or empty.</exception>
        /// <exception cref="InvalidCastException">If the value could not be casted to XDocument.</exception>
        /// <param name="xml">The Object in Xml serialized.</param>
        /// <returns>Dynamic.Object containing the object from serialized from Xml.</returns>
        public static dynamic ConvertXMLToDynamic(this string xml)
        {
            // Empty and null input are rejected before parsing, with a Spanish message.
            if (String.IsNullOrEmpty(xml))
                throw new InvalidDataException(MSG_ERROR_EMPTY_XML);
            XDocument doc;
            try
            {
                doc = XDocument.Parse(xml, LoadOptions.PreserveWhitespace);
            }
            catch (Exception)
            {
                // Any parse failure becomes InvalidCastException and the inner exception is
                // dropped.
                throw new InvalidCastException(MSG_ERROR_INVALID_CAST);
            }

            // Namespace declarations are removed so they do not become "@xmlns" properties in the
            // JSON.
            doc.Descendants().Attributes()
                .Where(a => a.IsNamespaceDeclaration).Remove();
            var jsonText = new StringBuilder();
            var jsonSerializer = JsonSerializer.Create();
            // CustomJsonWriter drops the "@" of attribute names, so keys read as the configuration paths.
            jsonSerializer.Serialize(new CustomJsonWriter(new StringWriter(jsonText)), doc);
            var json = jsonText.ToString();
            dynamic record = JsonConvert.DeserializeObject(json, typeof(ExpandoObject));
            return record;
        }
        #endregion
    }
}
