/*
 * Opens a host with TestHost.Open and checks two things: CommonMessageBox.ShowModal returns the
 * Yes button for a question that offers Yes and No, and running CheckCompatibilityData by its text
 * command prints DeviceCompatible.
 */
using System.Collections.Generic;
using ATV212SystemServices.Common;
using DD.FM;
using ATV212SystemServices.Example;
using Xunit;

namespace ATV212SystemServices.Tests
{
    /// <summary>
    /// The message box and the compatibility check, as the host joins them.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void ShowModalAnswersTheButtonOfTheDialogOfTheHostsFunctionModule()
        {
            ProjectHost host = TestHost.Open();

            MsgBt button = CommonMessageBox.ShowModal(new MsgConf("Question", MsgBt.Yes, MsgBt.No), new List<string> { "hello" }, host.Kernel);

            Assert.Equal(MsgBt.Yes, button);
        }

        [Fact]
        public void CheckCompatibilityDataAnswersDeviceCompatible()
        {
            // Run returns the command's printed output, so the expected text ends with a line
            // ending.
            Assert.Equal("DeviceCompatible" + System.Environment.NewLine, TestHost.Open().Run("run CheckCompatibilityData"));
        }
    }
}
