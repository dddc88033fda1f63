using System;
using System.Collections.Specialized;
using System.Configuration;

namespace Welravia.Web.Utils
{

    /// <summary>
    /// Start-up work of the site: copies the appSettings of Web.config into CAppManager.
    /// </summary>
    public class CProjectHandler
    {
        public void OnApplicationStartUp()
        {
            NameValueCollection settings = ConfigurationManager.AppSettings;
            // A missing key keeps the default; a value that is not a bool throws, so a mistyped
            // setting reaches the error log instead of passing as false.
            if (settings["IsDebug"] != null)
            {
                CAppManager.IsDebug = bool.Parse(settings["IsDebug"]);
            }
            if (settings["SiteURL"] != null)
            {
                CAppManager.SiteURL = settings["SiteURL"];
            }
            if (settings["CookiePath"] != null)
            {
                CAppManager.CookiePath = settings["CookiePath"];
            }
            if (settings["IsForceSSL"] != null)
            {
                CAppManager.IsForceSSL = bool.Parse(settings["IsForceSSL"]);
            }
        }
    }

}
