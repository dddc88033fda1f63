using System.Collections.Concurrent;
using System.Web.SessionState;

namespace Welravia.Web.Utils
{

    /// <summary>
    /// The register of active sessions, keyed by session ID; concurrent because sessions start
    /// and end on many request threads at once.
    /// </summary>
    public class CSessionList : ConcurrentDictionary<string, HttpSessionState>
    {
        public void SetItem(HttpSessionState session)
        {
            this[session.SessionID] = session;
        }

        public void RemoveItem(HttpSessionState session)
        {
            HttpSessionState removed;
            TryRemove(session.SessionID, out removed);
        }
    }

}
