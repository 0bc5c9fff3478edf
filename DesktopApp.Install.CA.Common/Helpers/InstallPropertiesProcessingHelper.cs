using System;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class InstallPropertiesProcessingHelper
    {
        /// <summary>
        /// Any property other than "RB_TYPICAL" falls through to the advanced selection; an unknown
        /// advanced value throws ArgumentException.
        /// </summary>
        public static string GetInstallProp(string property, string advancedProperty)
        {
            if (property == "RB_TYPICAL")
            {
                return "Typical";
            }

            switch (advancedProperty)
            {
                case "RB_CLIENT":
                    return "Client";
                case "RB_SERVER":
                    return "Server";
                case "RB_COMPLETE":
                    return "Hybrid";
                default:
                    throw new ArgumentException();
            }
        }
    }
}
