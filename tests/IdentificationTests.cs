/*
 * Runs the system device's identification services on hosts opened from different data files. It
 * checks their answers, the error messages the kernel's services manager collects, and the
 * identification attributes written into the topology. UpdateTopologyFromPhysical first calls
 * CheckPhysicalTopology and counts a match only when both values of that answer are true. The
 * tests show that a matching drive is written into the current identification and a mismatching
 * drive only into the temporary identification. Each test opens a host through TestHost.Open, with
 * or without a data file path.
 */
using System;
using ATV212SystemServices.Example;
using Xunit;

namespace ATV212SystemServices.Tests
{
    /// <summary>
    /// The identification of the physical drive (UpdateTopologyFromPhysical) and the checks of its reference
    /// (CheckPhysicalReference, CheckPhysicalTopology), through the system device's services as the host joins them.
    /// </summary>
    public class IdentificationTests
    {
        /// <summary>
        /// Prefix of the current identification's attributes; Get appends an attribute name after
        /// ATB# to form the full path. The system device's ApplyTopology copies the temporary
        /// identification into this one.
        /// </summary>
        private const string Current = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#";
        /// <summary>
        /// Prefix of the temporary identification, nested under System_Temp; a drive that does not
        /// match the project is written here while Current keeps the project's values.
        /// </summary>
        private const string Temp = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#";
        /// <summary>
        /// Expected error texts, compared whole against the entries the services manager collects.
        /// </summary>
        private const string Mismatch = "CRITICAL: The connected drive does not match the drive of the project.";
        private const string ConnectionError = "CRITICAL: Unable to connect to the drive. Check the cable and the address of the connection.";

        [Fact]
        public void UpdateTopologyFromPhysicalWritesTheProjectsDriveIntoTheCurrentIdentification()
        {
            ProjectHost host = TestHost.Open();

            // The answer is a single element: the bool that UpdateTopologyFromPhysical's DoExecute
            // wraps in an array.
            Assert.Equal(new object[] { true }, host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical"));

            Assert.Equal("ATV212HU15N4", Get(host, Current + "Drive_Reference"));
            Assert.Equal("Stand-in drive vendor", Get(host, Current + "Drive_Vendor name"));
            Assert.Equal("V5.4IEXX", Get(host, Current + "Drive_Firmware Version"));
            Assert.Equal("V5.4IE4", Get(host, Current + "Drive_Displayed Firmware Version"));
            Assert.Equal("V5.4IE02", Get(host, Current + "Drive_Internal Card 1 Info.Version"));
            Assert.Equal("V5.4IE4", Get(host, Current + "Drive_Internal Card 2 Info.Version"));
            Assert.Equal("2026081500010042", Get(host, Current + "Drive_Internal Card 1 Info.Serial number"));
            Assert.Equal("2026081500020017", Get(host, Current + "Drive_Internal Card 2 Info.Serial number"));
            Assert.Equal("8B12042500003141", Get(host, Current + "Drive_Product serial number"));
            // A matching drive leaves the temporary identification empty.
            Assert.Equal(string.Empty, Get(host, Temp + "Drive_Reference"));
        }

        [Fact]
        public void CheckPhysicalReferenceAcceptsAnATV212Drive()
        {
            ProjectHost host = TestHost.Open();

            // Run prints the single bool of the answer as True followed by a line ending, and no
            // error is recorded.
            Assert.Equal("True" + Environment.NewLine, host.Run("run CheckPhysicalReference"));
            Assert.Empty(host.Kernel.ServicesManager.Errors);
        }

        [Fact]
        public void CheckPhysicalTopologyMatchesTheProjectsDriveWithItsSubDevice()
        {
            ProjectHost host = TestHost.Open();

            // Both values true is what UpdateTopologyFromPhysical needs to set IsTopologyMatch.
            Assert.Equal(new object[] { true, true }, host.SystemDevice.ExecuteSynchronousDeviceService("CheckPhysicalTopology"));
            Assert.Empty(host.Kernel.ServicesManager.Errors);
        }

        [Fact]
        public void AnotherATV212IsReportedAsMismatchAndIdentifiedInTheTemporaryIdentificationOnly()
        {
            ProjectHost host = TestHost.Open("Data/DriveWD11N4.xml");

            // First value false with the second true makes IsTopologyMatch false, so the following
            // update writes only the temporary identification; exactly one mismatch error is
            // recorded.
            Assert.Equal(new object[] { false, true }, host.SystemDevice.ExecuteSynchronousDeviceService("CheckPhysicalTopology"));
            Assert.Equal(new[] { Mismatch }, host.Kernel.ServicesManager.Errors);

            Assert.Equal(new object[] { true }, host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical"));

            Assert.Equal("ATV212WD11N4", Get(host, Temp + "Drive_Reference"));
            Assert.Equal("V5.1IEXX", Get(host, Temp + "Drive_Firmware Version"));
            // The current identification keeps the project's reference and firmware and gets no
            // vendor name from this drive.
            Assert.Equal("ATV212HU15N4", Get(host, Current + "Drive_Reference"));
            Assert.Equal("V5.4IEXX", Get(host, Current + "Drive_Firmware Version"));
            Assert.Equal(string.Empty, Get(host, Current + "Drive_Vendor name"));
        }

        [Fact]
        public void CheckPhysicalReferenceRefusesADriveThatIsNotAnATV212()
        {
            ProjectHost host = TestHost.Open("Data/OtherDriveOtherProtocol.xml");

            // A refused drive gives exactly one mismatch error and no connection error.
            Assert.Equal(new object[] { false }, host.SystemDevice.ExecuteSynchronousDeviceService("CheckPhysicalReference"));
            Assert.Equal(new[] { Mismatch }, host.Kernel.ServicesManager.Errors);
        }

        [Fact]
        public void UpdateTopologyFromPhysicalOnAnotherProtocolAnswersFalseWithoutReadingTheDrive()
        {
            ProjectHost host = TestHost.Open("Data/OtherDriveOtherProtocol.xml");

            // On another protocol the update answers false and the temporary attributes stay
            // empty.
            Assert.Equal(new object[] { false }, host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical"));
            Assert.Equal(string.Empty, Get(host, Temp + "Drive_Reference"));
            Assert.Equal(string.Empty, Get(host, Temp + "Drive_Firmware Version"));
        }

        [Fact]
        public void EveryIdentificationServiceAnswersFalseWhenNoDriveAnswersAtTheUsersAddress()
        {
            ProjectHost host = TestHost.Open("Data/WrongUserAddress.xml");

            // With no drive at the user's address, the reference check answers false and the
            // topology check answers false with its second value still true; both errors are
            // checked with Contains, so other entries may be present.
            Assert.Equal(new object[] { false }, host.SystemDevice.ExecuteSynchronousDeviceService("CheckPhysicalReference"));
            Assert.Equal(new object[] { false, true }, host.SystemDevice.ExecuteSynchronousDeviceService("CheckPhysicalTopology"));
            Assert.Contains("CRITICAL: Connection Lost", host.Kernel.ServicesManager.Errors);
            Assert.Contains(ConnectionError, host.Kernel.ServicesManager.Errors);

            Assert.Equal(new object[] { false }, host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical"));
            Assert.Equal(string.Empty, Get(host, Temp + "Drive_Firmware Version"));
            Assert.Equal(string.Empty, Get(host, Current + "Drive_Vendor name"));
        }

        [Fact]
        public void UpdateTopologyFromPhysicalAnswersFalseAndStopsWithoutTheFirmwareRegister()
        {
            ProjectHost host = TestHost.Open("Data/NoFirmwareRegister.xml");

            // Without the firmware register the update answers false, and neither the displayed
            // firmware version nor the vendor name is written.
            Assert.Equal(new object[] { false }, host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical"));
            Assert.Equal(string.Empty, Get(host, Current + "Drive_Displayed Firmware Version"));
            Assert.Equal(string.Empty, Get(host, Current + "Drive_Vendor name"));
        }

        [Fact]
        public void UpdateTopologyFromPhysicalDoesNotWriteAProductSerialNumberOver16Characters()
        {
            ProjectHost host = TestHost.Open("Data/LongProductSerial.xml");

            // The answer is not checked here; only the written attributes are.
            host.SystemDevice.ExecuteSynchronousDeviceService("UpdateTopologyFromPhysical");

            Assert.Equal("Test vendor", Get(host, Current + "Drive_Vendor name"));
            // A product serial number longer than 16 characters is not written, while the vendor
            // name still is, so the length rule skips only that attribute.
            Assert.Equal(string.Empty, Get(host, Current + "Drive_Product serial number"));
        }

        /// <summary>
        /// Reads one attribute of the host as a string; the path is one of the prefix constants
        /// followed by an attribute name.
        /// </summary>
        private static string Get(ProjectHost host, string path)
        {
            return host.GetAttribute(path).AsString();
        }
    }
}
