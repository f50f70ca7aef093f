// Stand-in for the installed V5 system's redirect module (code\bin\CATJSystem.dll): sends a
// request for the application root to Logon.aspx.
using System;
using System.Web;

namespace com.tellenix_systemes.catjsystem.catjsydotnet
{
    public class CATIISServletRedirect : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.BeginRequest += delegate (object sender, EventArgs e)
            {
                HttpContext context = ((HttpApplication)sender).Context;
                if (context.Request.Path == context.Request.ApplicationPath)
                    context.Response.Redirect("Logon.aspx");
            };
        }

        public void Dispose()
        {
        }
    }
}
