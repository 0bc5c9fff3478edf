/*
 * Checks account credentials and lists user accounts by running PowerShell scripts embedded as
 * resources in this assembly. Both methods read the script text from the manifest stream and add
 * it with its parameters to a new PowerShell instance. They then queue an execution-policy
 * statement and a profile statement after it and invoke everything synchronously. IsValid reduces
 * the output to yes or no, while FindUsers tags each output line Machine or Domain, the same
 * context strings IsValid accepts.
 */
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Structs;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Management.Automation;
using System.Reflection;
using System.Security;
using System.Security.AccessControl;
using System.Threading;
using System.Threading.Tasks;

namespace DesktopApp.Install.CA.Common.Providers
{
    public class AccountProvider
    {
        /// <summary>
        /// Returns true only when the first non-null script output, as a string, equals the yes
        /// constant. If there is no non-null output the result is false, and any exception
        /// propagates to the caller.
        /// </summary>
        public static bool IsValid(string account, SecureString securedPassword, string context) // "Machine" or "Domain"
        {
            try
            {
                // Wrapping the SecureString in a NetworkCredential exposes its plain text so it
                // can be passed as an ordinary script parameter.
                string password = new System.Net.NetworkCredential(string.Empty, securedPassword).Password; // retrieve password from secured password that belongs to user

                if (account.Contains(AccountProviderConstants.BackSlashString))
                {
                    // In Machine context only the second backslash segment is sent, so
                    // "PC01\alice" becomes "alice"; Domain context keeps the full name.
                    if(context == AccountProviderConstants.MachineString)
                    {
                        account = account.Split(AccountProviderConstants.BackSlashChar)[1];
                    }                    
                }

                Assembly assembly = Assembly.GetExecutingAssembly();
                string resource = AccountProviderConstants.ScriptsPath + AccountProviderConstants.ValidateUserScript;

                using (Stream stream = assembly.GetManifestResourceStream(resource))
                using (StreamReader reader = new StreamReader(stream))
                using (PowerShell PowerShellInstance = PowerShell.Create())
                {
                    string psScript = reader.ReadToEnd();

                    Collection<PSObject> PSOutput;

                    PowerShellInstance.AddScript(psScript);

                    PowerShellInstance.AddParameter(AccountProviderConstants.User, account);
                    PowerShellInstance.AddParameter(AccountProviderConstants.Pass, password);
                    PowerShellInstance.AddParameter(AccountProviderConstants.ContextString, context);

                    // AddStatement closes the script's statement so the parameters above bind only
                    // to the script; the policy and profile commands run after it, in this order.
                    PowerShellInstance.AddStatement();
                    PowerShellInstance.AddCommand(AccountProviderConstants.SetExecutionPolicy).AddArgument(AccountProviderConstants.Unrestricted).AddParameter("Scope", "Process");
                    PowerShellInstance.AddStatement();
                    PowerShellInstance.AddCommand(AccountProviderConstants.SetProfile).AddArgument(AccountProviderConstants.NoProfile);
                    PSOutput = PowerShellInstance.Invoke();
                    foreach (PSObject item in PSOutput)
                    {
                        //null check
                        if (item != null)
                        {                            
                            return item.ToString() == AccountProviderConstants.YesString;
                        }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Blocks the calling thread for one second first; reading the script is the only awaited
        /// step.
        /// </summary>
        public static async Task<ObservableCollection<UserInfoStruct>> FindUsers(string samAccountName)
        {
            Thread.Sleep(TimeSpan.FromSeconds(1));
            Assembly assembly = Assembly.GetExecutingAssembly();
            string resource = AccountProviderConstants.ScriptsPath + AccountProviderConstants.FindUserScript;
            var usersResult = new ObservableCollection<UserInfoStruct>();
            int index = 0;
            using (Stream stream = assembly.GetManifestResourceStream(resource))
            using (StreamReader reader = new StreamReader(stream))
            using (PowerShell PowerShellInstance = PowerShell.Create())
            {
                string psScript = await reader.ReadToEndAsync();

                PowerShellInstance.AddScript(psScript);

                PowerShellInstance.AddParameter(AccountProviderConstants.User, samAccountName);
                PowerShellInstance.AddStatement();
                PowerShellInstance.AddCommand(AccountProviderConstants.SetExecutionPolicy).AddArgument(AccountProviderConstants.Unrestricted).AddParameter("Scope", "Process");
                PowerShellInstance.AddStatement();
                PowerShellInstance.AddCommand(AccountProviderConstants.SetProfile).AddArgument(AccountProviderConstants.NoProfile);
                var PSOutput = PowerShellInstance.Invoke();


                foreach (PSObject item in PSOutput)
                {
                    //null check
                    if (item != null)
                    {
                        // A backslash marks a machine-qualified name, and the index counts only
                        // non-null lines: outputs "PC01\bob", null, "carol" give ("PC01\bob",
                        // Machine, 0) and ("carol", Domain, 1).
                        string context = item.ToString().Contains(AccountProviderConstants.BackSlashString) ? AccountProviderConstants.MachineString : AccountProviderConstants.DomainString;
                        usersResult.Add(new UserInfoStruct(item.ToString(), context, index++));
                    }
                }
            }            
            return usersResult; // userCollection
        }
    }
}
