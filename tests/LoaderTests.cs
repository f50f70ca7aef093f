/*
 * Checks that Loader.createInstance returns a servlet handler built from CATJSystem.dll, that each
 * install path's code\bin is put first on PATH, and that an unknown library gives null with a line
 * in stderr.log.
 */
using System;
using System.Configuration;
using System.IO;
using System.Web;
using ASPBootstrap;
using Xunit;

public class LoaderTests
{
    [Fact]
    public void CreatesInstancesThroughTheInstalledLoader()
    {
        object handler = Loader.createInstance("CATJSystem.dll", "com.tellenix_systemes.catjsystem.catjsydotnet.CATIISServletManager");

        Assert.IsAssignableFrom<IHttpHandler>(handler);
        // CATLoader writes this line only when CATJsyClrLoaderDebug is "true".
        Assert.Contains("CATIISServletManager from ", File.ReadAllText("stdout.log"));
        // The CATInstallPath setting must hold at least two paths.
        string[] paths = ConfigurationManager.AppSettings["CATInstallPath"].Split(';');
        Assert.StartsWith(paths[0] + "\\code\\bin;" + paths[1] + "\\code\\bin;", Environment.GetEnvironmentVariable("PATH"));

        Assert.Null(Loader.createInstance("Missing.dll", "Missing"));
        Assert.Contains("no Missing in Missing.dll", File.ReadAllText("stderr.log"));
    }
}
