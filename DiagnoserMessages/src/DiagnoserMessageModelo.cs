/*
 * Holds one Messages row, built by GetMessage from the MessageID, Message, MessageType and
 * TimeToShow columns in that order; private setters fix the values at construction.
 */
namespace DiagnoserMessages
{
    public class DiagnoserMessageModelo
    {
        public int messageId_
        {
            get; private set;
        }
        public string message_
        {
            get; private set;
        }
        public int messageType_
        {
            get; private set;
        }
        public int timeToShow_
        {
            get; private set;
        }
        public DiagnoserMessageModelo(int messageId, string message, int messageType, int timeToShow)
        {
            this.messageId_ = messageId;
            this.message_ = message;
            this.messageType_ = messageType;
            this.timeToShow_ = timeToShow;
        }
    }
}
