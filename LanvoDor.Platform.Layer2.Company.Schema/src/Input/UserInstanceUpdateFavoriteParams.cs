/*
 * Carries the favorite flag for a user instance; Favorite stays false unless set.
 */
namespace LanvoDor.Platform.Layer2.Company.Schema.Input
{
    public class UserInstanceUpdateFavoriteParams
    {
        public bool Favorite { get; set; }

        public UserInstanceUpdateFavoriteParams()
        {
        }

        public UserInstanceUpdateFavoriteParams(bool favorite) : this()
        {
            Favorite = favorite;
        }
    }
}
