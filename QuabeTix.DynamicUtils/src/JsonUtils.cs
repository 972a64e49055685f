using System.Dynamic;
using Newtonsoft.Json;

namespace QuabeTix.DynamicUtils
{
    /// <summary>
    /// JSON Serializer class.
    /// </summary>
    public static class JsonUtils
    {
        #region Methods

        /// <summary>
        /// Converts a valid JSON string into a dynamic object.
        /// </summary>
        /// <param name="json">Object serialized as JSON string.</param>
        /// <exception cref="JsonReaderException">When a JSON Parsing error occurs.</exception>
        /// <returns>Dynamic.Object containing the object from serialized from JSON.</returns>
        public static dynamic ConvertToDynamic(this string json)
        {
            // Every "$" is removed from the text, including those inside values, before
            // deserializing; null json throws before parsing.
            dynamic d = JsonConvert.DeserializeObject<ExpandoObject>(json.Replace("$", string.Empty));
            return d;
        }
        #endregion
    }
}
