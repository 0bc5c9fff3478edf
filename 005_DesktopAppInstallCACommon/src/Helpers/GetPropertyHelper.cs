using System;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using DesktopApp.Install.CA.Common.Extensions;

namespace DesktopApp.Install.CA.Common.Helpers
{
    /// <summary>
    /// Returns service property
    /// </summary>
    public class GetPropertyHelper
    {
        /// <summary>
        /// zavolání powershell skriptu a následné získání vlastnosti
        /// </summary>
        public static string GetPropertyFromPSScript(string pathToScript, params object[] parametres)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var resourceName = pathToScript;

            try
            {
                // pathToScript is a manifest resource name, not a file path.
                using (Stream stream = assembly.GetManifestResourceStream(resourceName))
                using (StreamReader reader = new StreamReader(stream))
                {
                    string script = reader.ReadToEnd();
                    var stringResult = new System.Text.StringBuilder();

                    PowerShell result;
                    result = PowerShell.Create().AddScript(script);
                    // Parameters come in name/value pairs: i is advanced inside the call to read
                    // the value. An odd trailing name throws and stops the loop.
                    for (int i = 0; i < parametres.Length; i++)
                    {
                        try
                        {
                            result.AddStatement().AddParameter(parametres[i].ToString(), parametres[++i].ToString());
                        }
                        catch
                        {
                            break;
                        }
                    }
                    result.AddStatement();
                    // This is added as a separate statement after the script and parameters, so it
                    // runs after them.
                    result.AddCommand("Set-ExecutionPolicy").AddArgument("Unrestricted");
                    foreach (var resultProperty in result.Invoke())
                    {
                        stringResult.AppendLine($"{resultProperty}");
                    }

                    return stringResult.TrimEndOfLine();
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
        }
    }
}
