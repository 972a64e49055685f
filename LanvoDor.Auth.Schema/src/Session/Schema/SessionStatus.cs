/*
 * Session states; the explicit values keep each number fixed even if members are reordered.
 */
namespace LanvoDor.Session.Schema
{
    public enum SessionStatus
    {
        Inactive = 0,
        Active = 1,
        Blocked = 2,
        Paused = 3
    }

}
