/*
 * Runs the checker from the console. It builds an InstallationChecker with fixed cloud settings,
 * initializes it as a Typical update for an installation directory, runs four checks, collects
 * their outcomes through AddLog in a StringBuilder and prints them all at the end.
 */
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Structs;
using DesktopApp.Install.CA.InstallationCheck;
using System;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        StringBuilder sb = new StringBuilder();
        InstallationChecker installationChecker = new InstallationChecker("https://#ENVIRONMENT#.cloud.example/api/v1", "1000", "https://#ENVIRONMENT#.cloud.example/", "https://notifications.#ENVIRONMENT#.cloud.example/eventhub");
        // The first argument replaces the default directory. Because it is concatenated with
        // relative paths, it should end with a backslash like the default.
        string path = args.Length > 0 ? args[0] : "C:\\Program Files (x86)\\RensaRex\\Datarios\\";
        // Typical loads every settings file and executable list, so each of the four checks below
        // has input.
        installationChecker.Init(TypeOfInstallationEnum.Typical, InstallationProcessEnum.Update, "2.0.0.0", "installer.user@company.example", path);

        // The first three entries use the label "Pokus". The last one has an empty label, so its
        // line starts with ":".
        AddLog(installationChecker.ClientExeSignedFilesCheck(), ref sb, "Pokus", "OK", "NOT OK" );
        AddLog(installationChecker.ServiceAppsettingsJsonCheck(), ref sb, "Pokus", "OK", "NOT OK" );
        AddLog(installationChecker.ServiceAppSettingsInstallJsonCheck(), ref sb, "Pokus", "OK", "NOT OK" );
        AddLog(installationChecker.ClientAppSettingsInstallJsonCheck(), ref sb, string.Empty, "OK", "NOT OK");

        Console.Write(sb.ToString());
    }

    /// <summary>
    /// An error text is written only for a failed result, and a blank line follows each entry.
    /// </summary>
    private static void AddLog(OperationResult result, ref StringBuilder sb, string test, string resOk, string resNoOk)
    {
        // Example: a passing check labelled "Pokus" adds "Pokus:OK". A failing one adds "Pokus:NOT
        // OK" followed by its error text.
        if (result.Result)
            sb.AppendLine(test + ":" + resOk);
        else
        {
            sb.AppendLine(test + ":" + resNoOk);
            if (!string.IsNullOrEmpty(result.ErrorText))
                sb.AppendLine(result.ErrorText);
        }

        sb.AppendLine();        
    }
}
