/*
 * Runs the installation check program's entry point on a folder built by TestInstallation and
 * checks the report it prints. Console output is redirected to a StringWriter for the call and
 * restored in finally, so later tests write to the real console again.
 */
using System;
using System.IO;
using DesktopApp.Install.CA.InstallationCheck;
using Xunit;

namespace DesktopApp.Install.CA.Tests
{
    public class InstallationCheckTests : IDisposable
    {
        private readonly string appDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";

        public void Dispose()
        {
            Directory.Delete(appDir, true);
        }

        [Fact]
        public void Program_PrintsTheReportOfTheGivenFolder()
        {
            TestInstallation.Create(appDir, "2.0.0.0");
            var report = new StringWriter();
            var console = Console.Out;
            Console.SetOut(report);
            try
            {
                // The entry point is static, so it is invoked with a null target; the string array
                // is wrapped in an object array because Invoke takes the argument list.
                typeof(InstallationChecker).Assembly.EntryPoint.Invoke(null, new object[] { new[] { appDir } });
            }
            finally
            {
                Console.SetOut(console);
            }

            // StringSplitOptions.None keeps empty lines, so index 1 is exactly the second printed
            // line.
            var lines = report.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // No client exe is signed; the service appsettings.json matches; the service install
            // json names no existing folder; the client install json matches.
            Assert.Contains(appDir + "DatariosClient\\", lines[1]);
            // FindAll keeps the matching lines in printed order, so both the results and their
            // sequence are checked; "NOT OK" also ends with "OK".
            Assert.Equal(new[] { "Pokus:NOT OK", "Pokus:OK", "Pokus:NOT OK", ":OK" }, Array.FindAll(lines, line => line.EndsWith("OK")));
        }
    }
}
