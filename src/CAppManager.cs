namespace Welravia.Web.Utils
{

    /// <summary>
    /// Site-wide state that the application class reads on every request; CProjectHandler fills
    /// the settings at start-up, and until then each keeps its default.
    /// </summary>
    public static class CAppManager
    {
        public static readonly CProjectHandler ProjectHandler = new CProjectHandler();
        public static readonly CSessionList ActiveSessions = new CSessionList();

        public static bool IsDebug = false;
        public static string SiteURL = "/";
        // Null leaves each cookie's own path as it is.
        public static string CookiePath = null;
        public static bool IsForceSSL = false;
    }

}
