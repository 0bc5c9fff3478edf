using System;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using DesktopApp.Install.CA.Common.Constants;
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

            try
            {
                // pathToScript is a manifest resource name, not a file path.
                using (Stream stream = assembly.GetManifestResourceStream(pathToScript))
                using (StreamReader reader = new StreamReader(stream))
                using (PowerShell powerShell = PowerShell.Create())
                {
                    string script = reader.ReadToEnd();
                    var stringResult = new System.Text.StringBuilder();

                    powerShell.AddScript(script);
                    // Parameters come in name/value pairs: i is advanced inside the call to read
                    // the value. An odd trailing name throws and stops the loop.
                    for (int i = 0; i < parametres.Length; i++)
                    {
                        try
                        {
                            powerShell.AddStatement().AddParameter(parametres[i].ToString(), parametres[++i].ToString());
                        }
                        catch
                        {
                            break;
                        }
                    }
                    powerShell.AddStatement();
                    // This is added as a separate statement after the script and parameters, so it
                    // runs after them; its scope is this process alone, so the machine's policy stays.
                    powerShell.AddCommand(InstalationCheckConstants.SetExecutionPolicy).AddArgument(InstalationCheckConstants.UnrestrictedMode).AddParameter("Scope", "Process");
                    foreach (var resultProperty in powerShell.Invoke())
                    {
                        stringResult.AppendLine($"{resultProperty}");
                    }

                    return stringResult.TrimEndOfLine();
                }
            }
            catch (Exception)
            {
                // A script that cannot run gives no value, as a missing property does.
                return string.Empty;
            }
        }
    }
}
