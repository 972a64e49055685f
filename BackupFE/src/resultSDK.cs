/*
 * Holds the exit code and message that Main serializes as its JSON output.
 */
namespace BackupFE
{
    public struct resultSDK{
        public int exitCode {get; set;}
        public string message {get; set;}
    }
}
