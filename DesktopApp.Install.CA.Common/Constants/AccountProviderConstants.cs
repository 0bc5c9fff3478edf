/*
 * Holds shared constants for account handling: argument names, PowerShell command and argument
 * words, script file names, a name prefix for those scripts, and the backslash and at-sign
 * separators in both string and char form.
 */
namespace DesktopApp.Install.CA.Common.Constants
{
    public class AccountProviderConstants
    {
        public const string User = "user";
        public const string Pass = "pass";
        public const string SetExecutionPolicy = "Set-ExecutionPolicy";
        public const string Unrestricted = "unrestricted";
        public const string SetProfile = "Set-Profile";
        public const string NoProfile = "NoProfile";
        /// <summary>
        /// The trailing dot lets plain concatenation work: ScriptsPath + ValidateUserScript gives
        /// DesktopApp.Install.CA.Common.PSScripts.ValidateUser.ps1.
        /// </summary>
        public const string ScriptsPath = "DesktopApp.Install.CA.Common.PSScripts.";

        public const string YesString = "Yes";
        public const string MachineString = "Machine";
        public const string DomainString = "Domain";
        public const string ContextString = "context";
        public const string BackSlashString = @"\";
        public const char BackSlashChar = '\\';

        public const string ValidateUserScript = "ValidateUser.ps1";
        public const string FindUserScript = "FindUsers.ps1";

        public const string AtSign = "@";
        public const char AtSignChar = '@';
    }
}
