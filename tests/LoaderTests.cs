/*
 * Drives the system device's loader services on hosts opened by each test and checks the
 * attributes they leave behind. ImportLoaderData takes loader XML whose CompatibilityData string
 * reads as four-character keys, each followed by four hex digits. From it the import writes the
 * temporary and current drive identification and the compatible data, and answers one boolean for
 * whether a device module fits. GetDevicesModulesToLoad works from the temporary drive's reference
 * and firmware. GetCompatibilityData writes the environment values back in the same string form,
 * so one host's data can be imported into another.
 */
using System.Collections.Generic;
using System.IO;
using ATV212SystemServices.Example;
using ParametersManager.Valorizations.Attributes;
using Xunit;

namespace ATV212SystemServices.Tests
{
    /// <summary>
    /// The loader import, the topology it writes, the module choice and the compatibility data, as the host joins them.
    /// </summary>
    public class LoaderTests
    {
        /// <summary>
        /// Each path stops at an attribute-name prefix (Drive_, Drv_) or at ATB#, so callers append
        /// the bare name, such as Reference or FB05.
        /// </summary>
        private const string Temp = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_";
        private const string Current = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_";
        private const string Compatible = "MDL#Environment|CFG#CompatibleData|ATB#Drv_";
        private const string ModuleToLoad = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|ATB#DeviceModuleToLoad";
        private const string States = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#";

        /// <summary>
        /// Builds the smallest loader document these tests import: one Device element that carries
        /// only the CompatibilityData string.
        /// </summary>
        private static string Loader(string compatibilityData)
        {
            return "<LoaderConfiguration Version=\"1.0\"><Device CompatibilityData=\"" + compatibilityData + "\"/></LoaderConfiguration>";
        }

        /// <summary>
        /// The import runs synchronously, and its answer array holds one boolean, which the tests
        /// read as answer[0].
        /// </summary>
        private static object[] Import(ProjectHost host, string loaderText)
        {
            return host.SystemDevice.ExecuteSynchronousDeviceService("ImportLoaderData", loaderText);
        }

        private static string Get(ProjectHost host, string path)
        {
            return host.GetAttribute(path).AsString();
        }

        [Fact]
        public void ImportLoaderDataAppliesTheLoadersDriveAndAnswersTheModuleChoice()
        {
            ProjectHost host = TestHost.Open();

            object[] answer = Import(host, File.ReadAllText(TestHost.File("stubs/LoaderWD11N4C.xml")));

            Assert.Equal(new object[] { true }, answer);
            Assert.Equal("ATV212WD11N4C", Get(host, Current + "Reference"));
            Assert.Equal("V5.2IEXX", Get(host, Current + "Firmware Version"));
            Assert.Equal("NO", Get(host, Current + "IsStandardMode"));
            // The module name is the fixed Atv212Dtm.Drive. prefix followed by the firmware
            // version, V5.2IEXX here.
            Assert.Equal("Atv212Dtm.Drive.V5.2IEXX", Get(host, ModuleToLoad));
            Assert.False(host.SystemDevice.IsTopologyInEdition);
        }

        [Fact]
        public void LoaderSetTopologyWritesIdentificationAndCompatibleDataUnderTheLoaderUseCase()
        {
            ProjectHost host = TestHost.Open();
            // The use case is set to Edit before the handler is attached, so the list records only
            // the import's own changes: LoaderAction while it writes, then back to Edit.
            IAttribute useCase = host.GetAttribute(States + "CurrentUC");
            useCase.ChangeFromString(this, "Edit");
            List<string> useCases = new List<string>();
            useCase.ValueChanged += (sender, attribute) => useCases.Add(attribute.AsString());

            // Read pair by pair: FB07 0002 = 2, FB05 0134 = 308, FB72 0130 = 304 and FE08 00B8 =
            // 184, the decimal values asserted below in the compatible data.
            Import(host, Loader("FB070002FB050134FB720130FE0800B8"));

            // The temporary drive stores FB05 in decimal, together with the reference and version
            // named from the data.
            Assert.Equal("308", Get(host, Temp + "FB05"));
            Assert.Equal("ATV212WD11N4C", Get(host, Temp + "DisplayedReference"));
            Assert.Equal("V5.2IEXX", Get(host, Temp + "Product Version"));
            Assert.Equal(new[] { "2", "308", "304", "184" }, new[] { Get(host, Compatible + "FB07"), Get(host, Compatible + "FB05"), Get(host, Compatible + "FB72"), Get(host, Compatible + "FE08") });
            Assert.Equal(new[] { "LoaderAction", "Edit" }, useCases);
        }

        [Theory]
        [InlineData("0130", "ATV212HU15N4C", false)]
        [InlineData("0110", "ATV212HU15N4", true)]
        public void ReferenceTakesTheCSuffixOnlyForHardware130AndTheImportAnswersWhetherAModuleFitsIt(string hardware, string reference, bool moduleFits)
        {
            ProjectHost host = TestHost.Open();

            // FB05 00CA (202) names an HU15N4 drive. FB72 0130 adds the C suffix, and then no
            // module fits. 0110 leaves the suffix off, and a module fits.
            object[] answer = Import(host, Loader("FB070001FB0500CAFB72" + hardware + "FE0800BC"));

            Assert.Equal(reference, Get(host, Temp + "Reference"));
            Assert.Equal(new object[] { moduleFits }, answer);
        }

        [Theory]
        [InlineData("FB070001FB0503E7FB720130FE0800B8")]
        [InlineData("FB070001FB050134FB720130")]
        public void ImportAnswersFalseAndKeepsTheCurrentDriveForAnUnknownFB05OrShortData(string compatibilityData)
        {
            ProjectHost host = TestHost.Open();

            // 03E7 is 999, which names no drive, and the second string ends after FB72 with no
            // FE08 pair. Both answer false, and Drive_Current keeps the host's starting HU15N4 and
            // V5.4IEXX.
            object[] answer = Import(host, Loader(compatibilityData));

            Assert.False((bool)answer[0]);
            Assert.Equal("ATV212HU15N4", Get(host, Current + "Reference"));
            Assert.Equal("V5.4IEXX", Get(host, Current + "Firmware Version"));
        }

        [Fact]
        public void FE08OutsideTheFourCodesLeavesTheFirmware()
        {
            ProjectHost host = TestHost.Open();
            Import(host, File.ReadAllText(TestHost.File("stubs/LoaderHU15N4.xml")));

            // FB05 0134 with FB72 0110 gives ATV212WD11N4 without the C. FE08 00BA is 186, which
            // leaves Firmware Version at V5.4IEXX, while the compatible data still stores 186.
            object[] answer = Import(host, Loader("FB070001FB050134FB720110FE0800BA"));

            Assert.Equal(new object[] { true }, answer);
            Assert.Equal("ATV212WD11N4", Get(host, Current + "Reference"));
            Assert.Equal("V5.4IEXX", Get(host, Current + "Firmware Version"));
            Assert.Equal("186", Get(host, Compatible + "FE08"));
        }

        [Fact]
        public void GetDevicesModulesToLoadFillsTheExpertModeAndNamesTheModuleOfTheTemporaryDrive()
        {
            ProjectHost host = TestHost.Open();
            // Only the temporary drive is set, and the service reads its reference and firmware
            // from there.
            host.GetAttribute(Temp + "Reference").ChangeFromString(this, "ATV212WD11N4C");
            host.GetAttribute(Temp + "Firmware Version").ChangeFromString(this, "V5.2IEXX");

            object[] answer = host.SystemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");

            Assert.Equal(new object[] { "Atv212Dtm.Drive.V5.2IEXX" }, answer);
            Assert.Equal("Atv212Dtm.Drive.V5.2IEXX", Get(host, ModuleToLoad));
            // The service also fills the temporary drive's standard-mode flag, here with NO for a
            // WD11N4C on V5.2IEXX.
            Assert.Equal("NO", Get(host, Temp + "IsStandardMode"));
        }

        [Theory]
        [InlineData("STANDARD_AND_EXPERT", "", "YES")]
        [InlineData("EXPERT_ONLY", "YES", "YES")]
        public void StandardEntriesServeAModeFilledFromAnotherSwitchModeOrAlreadySet(string switchMode, string presetMode, string mode)
        {
            ProjectHost host = TestHost.Open();
            // Both rows end with YES: STANDARD_AND_EXPERT fills an empty flag, and under
            // EXPERT_ONLY a flag that is already YES is kept.
            host.GetAttribute(States + "SwitchMode").ChangeFromString(this, switchMode);
            host.GetAttribute(Temp + "IsStandardMode").ChangeFromString(this, presetMode);
            host.GetAttribute(Temp + "Reference").ChangeFromString(this, "ATV212HD22N4S");
            host.GetAttribute(Temp + "Firmware Version").ChangeFromString(this, "V5.5IEXX");

            object[] answer = host.SystemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");

            Assert.Equal(new object[] { "Atv212Dtm.Drive.V5.5IEXX" }, answer);
            Assert.Equal(mode, Get(host, Temp + "IsStandardMode"));
        }

        [Theory]
        [InlineData("ATV212HU15N4", "V5.3IEXX")]
        [InlineData("ATV212HU15N4C", "V5.4IEXX")]
        public void NoModuleForFirmwareV53OrAReferenceNoListHolds(string reference, string firmware)
        {
            ProjectHost host = TestHost.Open();
            // A non-empty module name is put in first, so the final assertion shows that the
            // service clears it.
            host.GetAttribute(ModuleToLoad).ChangeFromString(this, "Atv212Dtm.Drive.V5.4IEXX");
            host.GetAttribute(Temp + "Reference").ChangeFromString(this, reference);
            host.GetAttribute(Temp + "Firmware Version").ChangeFromString(this, firmware);

            object[] answer = host.SystemDevice.ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");

            // Both rows answer an empty array: firmware V5.3IEXX has no module, and neither has
            // ATV212HU15N4C on V5.4IEXX.
            Assert.Empty(answer);
            Assert.Equal(string.Empty, Get(host, ModuleToLoad));
        }

        [Fact]
        public void GetCompatibilityDataGivesEachEnvironmentValueInFourUpperCaseHexDigits()
        {
            object[] answer = TestHost.Open().SystemDevice.ExecuteSynchronousDeviceService("GetCompatibilityData");

            // The host's starting drive in string form: FB07 1, FB05 202, FB72 272 and FE08 188,
            // each written as four upper-case hex digits.
            Assert.Equal(new object[] { "FB070001FB0500CAFB720110FE0800BC" }, answer);
        }

        [Fact]
        public void CompatibilityDataOfAnImportImportsAgainToTheSameReferenceAndFirmware()
        {
            ProjectHost first = TestHost.Open();
            Import(first, File.ReadAllText(TestHost.File("stubs/LoaderWD11N4C.xml")));
            // The string exported by the first host is imported into a second, untouched host,
            // which rebuilds the same reference and firmware.
            string data = (string)first.SystemDevice.ExecuteSynchronousDeviceService("GetCompatibilityData")[0];
            ProjectHost second = TestHost.Open();

            object[] answer = Import(second, Loader(data));

            Assert.Equal(new object[] { true }, answer);
            Assert.Equal("ATV212WD11N4C", Get(second, Current + "Reference"));
            Assert.Equal("V5.2IEXX", Get(second, Current + "Firmware Version"));
        }
    }
}
