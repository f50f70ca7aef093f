// Stand-in for the installed V5 system's sign-on (code\bin\PLMSecSSODOTNET.dll): signs on the
// user named by the request's "user" parameter; no password or licence is checked here.
using System.Web;
using System.Web.UI;

namespace com.tellenix_systemes.plmsecssodotnet
{
    public class logon : Page
    {
        public static void authenticate(HttpRequest request, HttpResponse response)
        {
            string user = request["user"];
            if (string.IsNullOrEmpty(user))
            {
                response.StatusCode = 401;
                response.Write("no user given\n");
                return;
            }
            response.Write(user + " is signed on\n");
        }
    }
}
