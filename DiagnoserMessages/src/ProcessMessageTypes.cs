/*
 * One ProcessMessageTypes row: a process ID and the IsSingle value that GetMessage matches against
 * Messages.IsSingle.
 */
namespace DiagnoserMessages
{
    public class ProcessMessageTypes
    {
        public int ProcessId { get; set; }
        public int IsSingle { get; set; }
    }
}
