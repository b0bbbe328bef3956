namespace Crowd.Alerting
{
    /// <summary>
    /// Created dynamic to use MessagingCenter for communication between pages and viewmodels
    /// </summary>
    public class Messages
    {
        public Messages()
        {
        }
        /// <summary>
        /// Message key. Senders and subscribers must use this exact string to pair up.
        /// </summary>
        public static readonly string ExceptionOccurred = "ExceptionOccurred";
    }
}
