using System.IO;
using Newtonsoft.Json;

namespace QuabeTix.DynamicUtils
{
    /// <summary>
    /// JSON writer for the XML conversions: keeps the property names Json.NET gives XML
    /// ("@" for attributes, element names with or without their prefix) and leaves out the
    /// namespace declarations ("@xmlns", "@xmlns:x") that Json.NET writes back for elements
    /// whose declaration was removed.
    /// </summary>
    public class CustomJsonWriter : JsonTextWriter
    {
        private bool skipValue;

        public CustomJsonWriter(TextWriter textWriter) : base(textWriter)
        {
        }

        public override void WritePropertyName(string name)
        {
            if (name == "@xmlns" || name.StartsWith("@xmlns:"))
            {
                skipValue = true;
                return;
            }
            base.WritePropertyName(name);
        }

        public override void WriteValue(string value)
        {
            if (skipValue)
            {
                skipValue = false;
                return;
            }
            base.WriteValue(value);
        }
    }
}
