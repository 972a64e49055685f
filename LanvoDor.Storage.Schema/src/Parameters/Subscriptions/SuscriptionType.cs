/*
 * Subscription targets numbered 1 to 3; the default value 0 matches none.
 */
namespace LanvoDor.Storage.Schema.Parameters.Subscriptions
{
    public enum SuscriptionType
    {
        Blob = 1,
        Platform = 2,
        App = 3
    }
}
