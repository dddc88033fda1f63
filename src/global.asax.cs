/*
 * Connects the ASP.NET application, session and request lifecycle events to CAppManager and
 * CUtils. Startup is handed to the project handler. Sessions are added to and removed from
 * CAppManager.ActiveSessions. Outside debug mode, unhandled errors are logged and redirected to
 * the site's error page. On each request, cookies in both the request and response collections get
 * the configured path and, when SSL is forced, the Secure and HttpOnly flags, while BeginRequest
 * also adds an X-Frame-Options header.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Welravia.Web.Utils;

namespace ASP
{

    public class global_asax : HttpApplication
    {

        #region Methods - Page Substate
        void Application_Start(Object sender, EventArgs e)
        {
            try
            {
                // Startup failures are logged rather than rethrown, so the application still
                // starts if the project handler throws.
                CAppManager.ProjectHandler.OnApplicationStartUp();
            }
            catch (Exception ex)
            {
                CUtils.Log(ex, null, false);
            }
        }// event
        void Application_End(Object sender, EventArgs e)
        {
        }// event   
        void Application_Error(Object sender, EventArgs e)
        {
            // When IsDebug is true nothing below runs and the error is not cleared, so ASP.NET's
            // default error handling applies.
            if (!CAppManager.IsDebug)
            {//Debug mode is not allowed to log error

                // The empty catch also receives the ThreadAbortException that Redirect with true
                // raises; the runtime rethrows that exception after the catch, so the redirect
                // still ends the request.
                try
                {
                    var exMain = Server.GetLastError();
                    bool bErrorRedirected = false;
                    bool isFileUploadSizeExceedingLimit = false;
                    string sErrorType = "unknown";

                    // Only one level is unwrapped; the inner exception replaces the outer one for
                    // both matching and logging.
                    if (exMain.InnerException != null)
                    {
                        exMain = exMain.InnerException;
                    }
                    // The match is on the exact message text, ignoring case, so any other wording
                    // falls through to the generic branch.
                    if ("Maximum request length exceeded.".Equals(exMain.Message, StringComparison.InvariantCultureIgnoreCase))
                    {
                        bErrorRedirected = true;
                        isFileUploadSizeExceedingLimit = true;
                        sErrorType = "file_upload_size";
                    }

                    // Upload-size errors are redirected without being logged; every other error is
                    // logged.
                    if (!bErrorRedirected)
                    {
                        CUtils.Log(exMain, false);
                    }
                    // Clearing the error before redirecting keeps ASP.NET from also rendering its
                    // own error page for it.
                    Server.ClearError();
                    // Both flags are set together, so this branch is the upload case; "from"
                    // carries the encoded path and query of the failing request and "type" carries
                    // "file_upload_size".
                    if (bErrorRedirected && isFileUploadSizeExceedingLimit)
                    {
                        Response.Redirect(string.Format("{0}error/default.aspx?from={1}&type={2}",
                                                    CAppManager.SiteURL,
                                                        CUtils.URLEncode(HttpContext.Current.Request.Url.PathAndQuery),
                                                            CUtils.URLEncode(sErrorType)), true);
                    }
                    else if (!bErrorRedirected)
                    {
                        // The generic error page receives no parameters about the failing request.
                        Response.Redirect(string.Format("{0}error/default.aspx", CAppManager.SiteURL), true);
                    }
                }
                catch (Exception)
                {
                }
            }
        }// event     
        void Session_Start(Object sender, EventArgs e)
        {
            CAppManager.ActiveSessions.SetItem(this.Session);
        }// event   
        void Session_End(Object sender, EventArgs e)
        {
            CAppManager.ActiveSessions.RemoveItem(this.Session);
        }// event       

        void Application_BeginRequest(object sender, EventArgs e)
        {
            try
            {
                // A null CookiePath leaves each cookie's path as it is; the SSL flags are applied
                // whether or not a path is set.
                string path = CAppManager.CookiePath;

                foreach (string c in Response.Cookies.Keys)
                {
                    HttpCookie thisCookie = Response.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
                // Request cookies receive the same path and flags, so later code reading
                // Request.Cookies sees the adjusted values.
                foreach (string c in Request.Cookies.Keys)
                {
                    HttpCookie thisCookie = Request.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CUtils.Log(ex, false);
            }
            try
            {
                // With "sameorigin", browsers allow this response to be framed only by pages of
                // the same origin.
                Response.AddHeader("X-Frame-Options", "sameorigin");
            }
            catch (Exception ex)
            {
                CUtils.Log(ex, false);
            }

            // This pass sits in its own try block, so a failure in the header step does not stop
            // it from running.
            try
            {
                string path = CAppManager.CookiePath;
                foreach (string c in Response.Cookies.Keys)
                {
                    HttpCookie thisCookie = Response.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
                foreach (string c in Request.Cookies.Keys)
                {
                    HttpCookie thisCookie = Request.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CUtils.Log(ex, false);
            }
        }// event

        /// <summary>
        /// Running the same pass at the end of the request also reaches cookies that page code
        /// added to Response.Cookies during processing, which the BeginRequest passes could not
        /// see.
        /// </summary>
        void Application_EndRequest()
        {
            try
            {
                string path = CAppManager.CookiePath;

                foreach (string c in Response.Cookies.Keys)
                {
                    HttpCookie thisCookie = Response.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
                foreach (string c in Request.Cookies.Keys)
                {
                    HttpCookie thisCookie = Request.Cookies[c];
                    if (path != null)
                    {
                        thisCookie.Path = path;
                    }
                    if (CAppManager.IsForceSSL)
                    {
                        thisCookie.Secure = true;
                        thisCookie.HttpOnly = true;
                    }
                }
            }
            catch (Exception ex)
            {
                CUtils.Log(ex, false);
            }
        }
        #endregion
    }

}
