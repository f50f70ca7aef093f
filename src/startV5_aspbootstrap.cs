/*
 * Bootstraps objects from an installed library into ASP.NET. On first use, Loader reads install
 * settings from the application config, puts each install directory's code\bin on PATH, loads a
 * loader assembly from the first directory that holds it, and keeps its createInstance method. The
 * handler, the module and the logon page each ask Loader for an object by DLL name and type name,
 * then forward their ASP.NET calls to it. The handler object sits in a static field shared by the
 * handler and the logon page, so whichever runs first creates it.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ASPBootstrap
{
	public class Loader
	{
        /// <summary>
        /// Stays null if no listed directory holds the loader DLL; each later createInstance call
        /// then runs the constructor again.
        /// </summary>
        private static MethodInfo _createInstance = null;
        private static object     _clrLoaderObject = null;
        private static object     _setupLock = new object();

		[DllImport("kernel32.dll")]
		public static extern bool SetEnvironmentVariable(
		string	varkey,		// environment variable name
		string	varvalue	// new value for environment variable
		);

		/// <summary>
		/// Called only for its side effects on the static fields and the process environment; the
		/// new object is discarded.
		/// </summary>
		private Loader()
        {
            try
            {
                // Turns off code access security checks for the whole process before the external
                // assemblies load.
                System.Security.SecurityManager.SecurityEnabled = false;
    
                try
                {
                    String stdoutfile = System.Configuration.ConfigurationSettings.AppSettings.Get("CATStdoutFile");
                    String stderrfile = System.Configuration.ConfigurationSettings.AppSettings.Get("CATStderrFile");
                    // Each stream opens in append mode, so output from earlier runs is kept. A
                    // failure here is printed and setup goes on.
                    if (stdoutfile != null)
                        java.lang.System.setOut(new java.io.PrintStream(new java.io.FileOutputStream(stdoutfile, true)));
                    if (stderrfile != null)
                        java.lang.System.setErr(new java.io.PrintStream(new java.io.FileOutputStream(stderrfile, true)));
                }
                catch (System.Exception E)
                {
                    System.Console.WriteLine(E);
                }

                String path = System.Configuration.ConfigurationSettings.AppSettings.Get("CATInstallPath");
                if (path != null)
                {
                    // For "X;Y" the PATH prefix becomes "X\code\bin;Y\code\bin;".
                    String[] pathArray = path.Split(new Char[] { ';' });
                    SetEnvironmentVariable("CATInstallPath", path);
                    SetEnvironmentVariable("CATJsyClrLoaderDebug", "true");
                    String pEnv = Environment.GetEnvironmentVariable("PATH");
                    String pEnvNew = "";
                    foreach (String p in pathArray)
                    {
                        pEnvNew += p + "\\code\\bin;";
                    }
                    // Already there from an earlier setup.
                    if (pEnv != null && pEnv.StartsWith(pEnvNew))
                        pEnvNew = "";
                    // The prefix goes first so that DLLs in the install directories are found
                    // before others of the same name.
                    SetEnvironmentVariable("PATH", pEnvNew + pEnv);
                    foreach (String p in pathArray)
                    {
                        // Directories are tried in listed order, and the first one holding the DLL
                        // wins.
                        String FileName = p + "\\code\\clr\\V5JsyClrLoader.dll";
                        if (File.Exists(FileName))
                        {
                            Assembly mLoader = Assembly.LoadFile(FileName);
                            _clrLoaderObject = mLoader.CreateInstance("com.tellenix_systemes.v5jsystem.v5jsyclrloader.CATLoader", false);
                            _createInstance = _clrLoaderObject.GetType().GetMethod("createInstance");
                            break;
                        }
                    }
                }
            }
            catch (Exception E)
            {
                Console.WriteLine(E.ToString());
                // Rethrown after printing, so the caller sees the failure and _createInstance
                // stays null for a retry.
                throw;
            }
        }
		public static Object createInstance(String iDllName, String iTypeName)
		{
			// The lock covers only the check and the setup. The Invoke below runs outside it, so
			// objects can be created concurrently.
			lock (_setupLock)
			if (_createInstance == null)
			 	new Loader();
			return _createInstance.Invoke(_clrLoaderObject, new Object[] {iDllName, iTypeName });
		}
    }

    public class IISHandler : System.Web.IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {
        public static IHttpHandler _handler;

        public void ProcessRequest(HttpContext context)
        {
            // This check is not locked, so concurrent first requests may each create a manager,
            // and the last assignment is kept.
            if (IISHandler._handler == null)
            {
                IISHandler._handler = (IHttpHandler)Loader.createInstance("CATJSystem.dll", "com.tellenix_systemes.catjsystem.catjsydotnet.CATIISServletManager");
            }

            IISHandler._handler.ProcessRequest(context);
            return;
        }

        public bool IsReusable
		{
            get
			{
                // Reuse does no harm here because the wrapper only forwards to the static handler.
                return true;
            }
        }
    }


    public class IISModule : IHttpModule
    {
        private IHttpModule _module = null;

        public void Init(HttpApplication application)
        {
            // Each IISModule instance gets its own inner module, and Init hands it the application
            // so it can hook events.
            if (this._module == null)
            {
                this._module = (IHttpModule)Loader.createInstance("CATJSystem.dll", "com.tellenix_systemes.catjsystem.catjsydotnet.CATIISServletRedirect");
            }

            this._module.Init(application);

            return;
        }

        public void Dispose()
        {
            // If Dispose runs before Init, there is nothing to release.
            if (this._module != null)
                this._module.Dispose();
            return;
        }
    } // IISModule

	public class Logon : Page
	{
		private static Page _page = null;
        private static MethodInfo _authenticate = null;
		override protected void OnInit(EventArgs e)
		{
			InitializeComponent();
            base.OnInit(e);
		}

		private void InitializeComponent()
		{
            this.Load += new System.EventHandler(this.Page_Load);
		}

        private void Page_Load(Object sender, EventArgs e)
        {
            if (_authenticate == null)
            {
                // The static init runs only when the handler is created here; a handler created
                // first by IISHandler never gets init from this page. Errors from init are printed
                // and ignored.
                if (IISHandler._handler == null)
                {
                    IISHandler._handler = (IHttpHandler)Loader.createInstance("CATJSystem.dll", "com.tellenix_systemes.catjsystem.catjsydotnet.CATIISServletManager");
                    MethodInfo initilize = IISHandler._handler.GetType().GetMethod("init", BindingFlags.Static | BindingFlags.Public);
                    try
                    {
                        initilize.Invoke(null, new Object[] { });
                    }
                    catch (Exception E)
                    {
                        Console.WriteLine(E);
                    }
                }

                // This page object is used only to find the type that declares the static
                // authenticate method.
                _page = (Page)Loader.createInstance("PLMSecSSODOTNET.dll", "com.tellenix_systemes.plmsecssodotnet.logon");
                _authenticate = _page.GetType().GetMethod("authenticate", BindingFlags.Static | BindingFlags.Public);
            }

            try
            {
                // The method is static, so the target is null. If it fails, the error is printed
                // and rethrown, which fails this request.
                _authenticate.Invoke(null, new Object[] { this.Request, this.Response });
            }
            catch (Exception E)
            {
                Console.WriteLine(E);
                throw;
            }
            return;
        }
	} // Logon
} // namespace ASPBootstrap
