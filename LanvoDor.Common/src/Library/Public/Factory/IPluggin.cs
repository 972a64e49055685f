namespace LanvoDor.Common.Library.Public.Factory
{
    /// <summary>
    /// A component loaded by the factory, known by its id.
    /// </summary>
    public interface IPluggin
    {
        string PluginID { get; }
    }
}
