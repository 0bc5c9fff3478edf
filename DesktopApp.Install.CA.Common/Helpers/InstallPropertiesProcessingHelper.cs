/*
 * Turns installer property values into installation-type constants. The typical value in property
 * wins whatever advancedProperty holds; otherwise advancedProperty chooses client, server or
 * hybrid.
 */
using DesktopApp.Install.CA.Common.Constants;
using System;

namespace DesktopApp.Install.CA.Common.Helpers
{
    public class InstallPropertiesProcessingHelper
    {
        public static string GetInstallProp(string property, string advancedProperty)
        {
            if (property == CustomActionsConstants.InstallPropTypicalFromAdvancedInstaller)
            {
                return CustomActionsConstants.InstallPropForEnumTypical;
            }

            switch (advancedProperty)
            {
                case CustomActionsConstants.InstallPropClientFromAdvancedInstaller:
                    return CustomActionsConstants.InstallPropForEnumClient;
                case CustomActionsConstants.InstallPropServerFromAdvancedInstaller:
                    return CustomActionsConstants.InstallPropForEnumServer;
                case CustomActionsConstants.InstallPropHybridFromAdvancedInstaller:
                    return CustomActionsConstants.InstallPropForEnumHybrid;
                default:
                    // Any other advanced value, including null, throws, so callers must handle
                    // ArgumentException whenever property is not the typical value.
                    throw new ArgumentException();
            }
        }
    }
}
