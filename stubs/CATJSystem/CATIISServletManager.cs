// Stand-in for the installed V5 system's servlet manager (code\bin\CATJSystem.dll): answers each
// request with a line naming its path and whether init has run.
using System.Web;

namespace com.tellenix_systemes.catjsystem.catjsydotnet
{
    public class CATIISServletManager : IHttpHandler
    {
        private static bool _initialized = false;

        public static void init()
        {
            _initialized = true;
        }

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Write("servlet " + context.Request.Path + " init=" + _initialized + "\n");
        }

        public bool IsReusable
        {
            get { return true; }
        }
    }
}
