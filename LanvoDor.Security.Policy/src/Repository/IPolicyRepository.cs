/*
 * Returns stored content as a string for a file name and a component.
 */
namespace LanvoDor.Security.Policy.Repository
{
    public interface IPolicyRepository
    {
        string Get(string fileName, string component);
    }
}
