// Stand-in for the QConnect library (the messaging host's library, which no registry serves here):
// the message that an event generator puts on the queue it shares with the host.
namespace QConnect.Entities
{
    /// <summary>
    /// One message handed from an event generator to the messaging host.
    /// </summary>
    public class InterProcessMessage
    {
        public InterProcessMessage(string text)
        {
            Text = text;
        }

        /// <summary>
        /// The text of the message.
        /// </summary>
        public string Text { get; }
    }
}
