/*
 * Carries one storage-used total as a double, zero until set.
 */
namespace QuabeTix.Backup.Schema.Params
{
    public class ResultParams
    {
        public ResultParams() { }
        public double totalstorageused { get; set; }
    }
}
