// Stand-in for msiexec's part: fills a Session from PROPERTY=value arguments, calls the named
// [CustomAction] method of CustomActions, and prints the ActionResult and the properties after it.
using System;
using System.Linq;
using System.Reflection;

namespace Microsoft.Deployment.WindowsInstaller
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var customActions = Assembly.Load("DesktopApp.Install.CA.CustomActionProvider")
                .GetType("DesktopApp.Install.CA.CustomActionProvider.CustomActions", true);
            var customAction = args.Length == 0 ? null : customActions.GetMethod(args[0], BindingFlags.Public | BindingFlags.Static);

            if (customAction?.GetCustomAttribute<CustomActionAttribute>() == null)
            {
                Console.Error.WriteLine("Usage: <CustomActionName> [PROPERTY=value ...]; custom actions: " +
                    string.Join(", ", customActions.GetMethods().Where(m => m.IsDefined(typeof(CustomActionAttribute))).Select(m => m.Name)));
                return 1;
            }

            var session = new Session();
            foreach (var argument in args.Skip(1))
            {
                var separator = argument.IndexOf('=');
                session[argument.Substring(0, separator)] = argument.Substring(separator + 1);
            }

            // The custom action runs inside this process, while Windows Installer runs a managed
            // custom action in a separate host process.
            var result = (ActionResult)customAction.Invoke(null, new object[] { session });

            Console.WriteLine(result);
            foreach (var property in session.Properties)
            {
                Console.WriteLine($"{property.Key}={property.Value}");
            }

            return result == ActionResult.Success ? 0 : 1;
        }
    }
}
