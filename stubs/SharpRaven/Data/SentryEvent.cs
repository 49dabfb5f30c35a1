// Stand-in for the SharpRaven error-reporting client: the event built from an exception.
using System;

namespace SharpRaven.Data
{
    /// <summary>
    /// One error to report.
    /// </summary>
    public class SentryEvent
    {
        public SentryEvent(Exception exception)
        {
        }
    }
}
