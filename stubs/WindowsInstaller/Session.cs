// Stand-in for WiX DTF's Session (Microsoft.Deployment.WindowsInstaller): only the property
// indexer that the custom actions use. As in Windows Installer, an unset property reads as "".
using System.Collections.Generic;

namespace Microsoft.Deployment.WindowsInstaller
{
    public class Session
    {
        internal readonly SortedDictionary<string, string> Properties = new SortedDictionary<string, string>();

        public string this[string property]
        {
            get { return Properties.TryGetValue(property, out string value) ? value : string.Empty; }
            set { Properties[property] = value ?? string.Empty; }
        }
    }

    public enum ActionResult
    {
        Success,
        Failure
    }

    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class CustomActionAttribute : System.Attribute
    {
    }
}
