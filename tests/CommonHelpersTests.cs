/*
 * Tests for the custom actions' shared helpers: JSON comparison errors, version checks by
 * installation type, validation of the update INI file, installation-type names from radio-button
 * properties, enum display names, exe path lists, and an embedded script run through PowerShell.
 * Each file-based test makes its own GUID-named folder under the temp path and deletes it at the
 * end, so no two tests share files.
 */
using System;
using System.IO;
using System.Linq;
using DesktopApp.Install.CA.Common.Constants;
using DesktopApp.Install.CA.Common.Entities;
using DesktopApp.Install.CA.Common.Entities.AppsettingsInstallJsonEntities;
using DesktopApp.Install.CA.Common.Enums;
using DesktopApp.Install.CA.Common.Extensions;
using DesktopApp.Install.CA.Common.Helpers;
using DesktopApp.Install.CA.Common.Resources;
using Xunit;

namespace DesktopApp.Install.CA.Tests
{
    public class CommonHelpersTests
    {
        [Fact]
        public void JsonComparisonHelper_Mismatch_TellsWhatWasExpectedAndWhatIsSet()
        {
            var appsettings = new AppsettingsInstallJson
            {
                ServerClient = new ServerClientAppSetting { Port = "6000", ServerIp = "10.0.0.5", UncDatariosClientAppDataPath = "\\\\server\\data", UncDatariosClientAppDataPathIsShared = "1" }
            };

            // Only the port differs (5000 expected, 6000 set) and the IP, path and shared flag
            // match, so the error holds the port message alone, with no line for any other value.
            Assert.False(JsonComparisonHelper.ServerClientJsonCompare(appsettings, "5000", "10.0.0.5", "\\\\server\\data", "1", out string error));

            Assert.Equal(InstallationCheckResources.PortIsWrong + Environment.NewLine +
                InstallationCheckResources.Expected + " " + InstallationCheckResources.Port + ": 5000 " +
                InstallationCheckResources.Set + " " + InstallationCheckResources.Port + ": 6000", error);
        }

        [Fact]
        public void JsonComparisonHelper_MissingSection_FailsWithTheException()
        {
            // An AppsettingsInstallJson with nothing set makes the helper meet a
            // NullReferenceException; the test pins that the helper catches it and reports it as
            // false, with the exception's full type name at the start of the error, instead of
            // letting it escape.
            Assert.False(JsonComparisonHelper.ServerAppJsonCompare(new AppsettingsInstallJson(), "5000", "/data", out string error));

            Assert.StartsWith(typeof(NullReferenceException).FullName, error);
        }

        [Theory]
        [InlineData(TypeOfInstallationEnum.Typical, false)]
        [InlineData(TypeOfInstallationEnum.Client, false)]
        [InlineData(TypeOfInstallationEnum.Server, true)]
        public void VersionsCheckHelper_ComparesTheComponentsOfTheInstallationType(TypeOfInstallationEnum type, bool correct)
        {
            // Notification is at 2.0 while the other versions are 2.1, and only Server passes: the
            // notification version counts for Typical and Client but not for Server, and for those
            // two the error is the notification message alone.
            var installation = new InstallationInfo { TypeOfInstallation = type, DatariosVersion = "2.1", ClientVersion = "2.1", NotificationVersion = "2.0", ServiceVersion = "2.1" };

            Assert.Equal(correct, VersionsCheckHelper.CompareVersionsDecision(installation, out string error));

            Assert.Equal(correct ? string.Empty : InstallationCheckResources.LandarioNotificationVersionIsWrong, error);
        }

        [Theory]
        [InlineData("2.1", "")]
        [InlineData("2.0", "UpdateIniVersionIsWrong")]
        [InlineData(null, "UpdateIniDoesntExist")]
        public void UpdateIniFileHelper_ChecksVersionAndFolderOfTheIniFile(string iniVersion, string firstError)
        {
            // The trailing slash lets the INI path below be built by plain concatenation.
            var appDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            Directory.CreateDirectory(appDir);
            if (iniVersion != null)
            {
                // With iniVersion 2.0 the test expects UpdateIniVersionIsWrong, which holds only
                // if the 2.1 under [Other] is skipped and the space-padded, lower-case general
                // header and key are still matched.
                File.WriteAllText(appDir + "Aktualizovat.ini", "; update\n[Other]\nApplicationVersion=2.1\n\n[ general ]\n ApplicationVersion = " + iniVersion + "\nAppDir=" + appDir + "\n");
            }

            Assert.Equal(firstError == "", UpdateIniFileHelper.ValidateIni(appDir, "2.1", out string error));

            // InlineData takes constants, so the rows name resource keys and the message is looked
            // up here; an empty key stands for success with an empty error.
            var expected = firstError == "" ? "" : InstallationCheckResources.ResourceManager.GetString(firstError);
            // Only the first line is compared, so further messages after it don't matter; with no
            // file at all, UpdateIniDoesntExist must be the first one reported.
            Assert.Equal(expected, error.Split(new[] { Environment.NewLine }, StringSplitOptions.None)[0]);
            Directory.Delete(appDir, true);
        }

        [Theory]
        [InlineData("RB_TYPICAL", "RB_SERVER", TypeOfInstallationEnum.Typical)]
        [InlineData("RB_ADVANCED", "RB_CLIENT", TypeOfInstallationEnum.Client)]
        [InlineData("RB_ADVANCED", "RB_SERVER", TypeOfInstallationEnum.Server)]
        [InlineData("RB_ADVANCED", "RB_COMPLETE", TypeOfInstallationEnum.Hybrid)]
        public void InstallPropertiesProcessingHelper_GivesTheInstallationTypeName(string property, string advancedProperty, TypeOfInstallationEnum type)
        {
            // The first row shows that under RB_TYPICAL the second property (RB_SERVER here) does
            // not pick the type; RB_COMPLETE under RB_ADVANCED maps to Hybrid.
            Assert.Equal(type.ToString(), InstallPropertiesProcessingHelper.GetInstallProp(property, advancedProperty));
        }

        [Fact]
        public void InstallPropertiesProcessingHelper_UnknownAdvancedValue_Throws()
        {
            // A second value outside RB_CLIENT, RB_SERVER and RB_COMPLETE must raise an
            // ArgumentException rather than fall back to some type.
            Assert.Throws<ArgumentException>(() => InstallPropertiesProcessingHelper.GetInstallProp("RB_ADVANCED", "RB_OTHER"));
        }

        [Fact]
        public void EnumHelper_GivesTheDisplayNames()
        {
            // Enum.GetValues lists the members sorted by value, so the expected array pins both
            // the display names and the order Typical, Client, Server, Hybrid.
            Assert.Equal(
                new[] { InstalationCheckConstants.InstallTypeTypical, InstalationCheckConstants.InstallTypeClient, InstalationCheckConstants.InstallTypeServer, InstalationCheckConstants.InstallTypeHybrid },
                Enum.GetValues(typeof(TypeOfInstallationEnum)).Cast<TypeOfInstallationEnum>().Select(EnumHelper<TypeOfInstallationEnum>.GetDisplayValue));
            Assert.Equal(InstalationCheckConstants.InstallationProcessRepair, EnumHelper<InstallationProcessEnum>.GetDisplayValue(InstallationProcessEnum.Repair));
        }

        [Fact]
        public void ConvertExeFilesToList_JoinsEachLineToTheFolder()
        {
            // Each line of the text becomes the folder joined with that name; the second assert
            // pins that empty text still gives one entry, the folder with a trailing backslash.
            Assert.Equal(new[] { "C:\\App\\a.exe", "C:\\App\\b.exe" }, new string[0].ToList().ConvertExeFilesToList("a.exe\r\nb.exe", "C:\\App"));
            Assert.Equal(new[] { "C:\\App\\" }, new string[0].ToList().ConvertExeFilesToList(string.Empty, "C:\\App"));
        }

        [Fact]
        public void GetPropertyHelper_RunsTheEmbeddedScriptInPowerShell()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder + "/sub");
            // Only a.exe and b.exe are expected: c.txt has another extension and sub/d.exe lies in
            // a subfolder, so the script must not recurse.
            File.WriteAllText(folder + "/a.exe", "MZ");
            File.WriteAllText(folder + "/b.exe", "MZ");
            File.WriteAllText(folder + "/c.txt", "");
            File.WriteAllText(folder + "/sub/d.exe", "MZ");

            var files = GetPropertyHelper.GetPropertyFromPSScript(InstalationCheckConstants.GetExeFilesScriptPath, InstalationCheckConstants.PathParam, folder);

            // The names come back as one string, a name per line, and are sorted before comparing
            // so that the order the script lists them in does not matter.
            Assert.Equal(new[] { "a.exe", "b.exe" }, files.Split(new[] { Environment.NewLine }, StringSplitOptions.None).OrderBy(file => file));
            Directory.Delete(folder, true);
        }
    }
}
