using System.IO;
using Newtonsoft.Json;

namespace QuabeTix.DynamicUtils
{
    /// <summary>
    /// JSON writer for the XML conversions: drops the "@" and "#" Json.NET puts before attribute
    /// and text names, so an attribute reads as a plain child (add.@value becomes add.value, the
    /// form of the products' configuration keys such as "configuration.appSettings.add[0].value").
    /// </summary>
    public class CustomJsonWriter : JsonTextWriter
    {
        public CustomJsonWriter(TextWriter textWriter) : base(textWriter)
        {
        }

        public override void WritePropertyName(string name)
        {
            if (name.StartsWith("@") || name.StartsWith("#"))
            {
                name = name.Substring(1);
            }
            base.WritePropertyName(name);
        }
    }
}
