// Stand-in for the installed V5 system's CLR loader (code\clr\V5JsyClrLoader.dll): creates a
// type from the first code\bin\<dll> found under the install paths in CATInstallPath.
using System;
using System.IO;
using System.Reflection;

namespace com.tellenix_systemes.v5jsystem.v5jsyclrloader
{
    public class CATLoader
    {
        public object createInstance(string iDllName, string iTypeName)
        {
            foreach (string path in Environment.GetEnvironmentVariable("CATInstallPath").Split(';'))
            {
                string fileName = path + "\\code\\bin\\" + iDllName;
                if (File.Exists(fileName))
                {
                    object instance = Assembly.LoadFile(fileName).CreateInstance(iTypeName);
                    if (instance == null)
                        break;
                    if (Environment.GetEnvironmentVariable("CATJsyClrLoaderDebug") == "true")
                        java.lang.System.@out.println("CATLoader: " + iTypeName + " from " + fileName);
                    return instance;
                }
            }
            java.lang.System.err.println("CATLoader: no " + iTypeName + " in " + iDllName);
            return null;
        }
    }
}
