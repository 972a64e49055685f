/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    internal class InstanceUpdateAliasParams
    {
        public InstanceUpdateAliasParams()
        {
        }
    }
}
