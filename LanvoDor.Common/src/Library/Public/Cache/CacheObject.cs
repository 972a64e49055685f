namespace LanvoDor.Common.Library.Public.Cache
{
    /// <summary>
    /// A key and its value, both fixed at construction.
    /// </summary>
    public class CacheObject
    {
        public CacheObject(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public object Value { get; }
    }
}
