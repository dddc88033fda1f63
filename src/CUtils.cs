using System;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Web;

namespace Welravia.Web.Utils
{

    /// <summary>
    /// Helpers shared by the site: the error log in App_Data/error.log and URL encoding.
    /// </summary>
    public static class CUtils
    {
        // One writer at a time, so records of requests that fail together do not interleave.
        private static readonly object LogLock = new object();

        public static void Log(Exception ex, HttpContext context, bool rethrow)
        {
            string folder = Path.Combine(HttpRuntime.AppDomainAppPath, "App_Data");
            string url = (context != null) ? " " + context.Request.Url : "";
            lock (LogLock)
            {
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "error.log"),
                    string.Format("{0:u}{1}{2}{3}{2}{2}", DateTime.UtcNow, url, Environment.NewLine, ex));
            }
            if (rethrow)
            {
                ExceptionDispatchInfo.Capture(ex).Throw();
            }
        }

        public static void Log(Exception ex, bool rethrow)
        {
            Log(ex, HttpContext.Current, rethrow);
        }

        public static string URLEncode(string value)
        {
            return HttpUtility.UrlEncode(value);
        }
    }

}
