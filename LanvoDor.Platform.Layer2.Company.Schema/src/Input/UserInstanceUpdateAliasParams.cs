/*
 * Carries a new alias for a user instance; the one-argument constructor chains to the empty one,
 * then sets Alias.
 */
namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class UserInstanceUpdateAliasParams
    {
        public string Alias { get; set; }

        public UserInstanceUpdateAliasParams()
        {
        }

        public UserInstanceUpdateAliasParams(string alias) : this()
        {
            Alias = alias;
        }
    }
}
