namespace LanvoDor.Security.Policy.Schema
{
    public class FormatCollection
    {
        /// <summary>
        /// XML is the only format defined; XMLPolicyManager reads policies as XML.
        /// </summary>
        public enum FormatType { XML }
    }
}
