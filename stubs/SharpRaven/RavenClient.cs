// Stand-in for the SharpRaven error-reporting client: there is no error server here,
// so a captured event is sent nowhere.
using SharpRaven.Data;

namespace SharpRaven
{
    /// <summary>
    /// Error-reporting client for one project address (DSN).
    /// </summary>
    public class RavenClient
    {
        public RavenClient(string dsn)
        {
        }

        /// <summary>
        /// Sends nothing: there is no server to send the event to.
        /// </summary>
        public void Capture(SentryEvent sentryEvent)
        {
        }
    }
}
