/*
 * Wraps a numberday string, which the parameterless constructor leaves null.
 */
namespace QuabeTix.Backup.Schema
{
    public class Days: BaseEntity
    {
        public Days() { }
        public Days(string numberday)
        {
            this.numberday = numberday;
        }
        public string numberday { get; set; }
    }
}
