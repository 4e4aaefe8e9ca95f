using System;
using System.Collections.Generic;
using System.IO;
using ArchitectureLayer.Kernel;
using ATV212SystemServices.Common;
using DD.FM;
using DD.FM.Architecture;
using DD.SysDev.Architecture;
using DD.SysDev.Protocol;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Services;
using ParametersManager.Valorizations.Attributes;

namespace ATV212SystemServices.Example
{
    /// <summary>
    /// The host's part: the kernel, the system device with its topology and extra data, the drive sub-device,
    /// the function module, the drive stand-in and the project's services, as the host framework joins them;
    /// then the commands of the example.
    /// </summary>
    public class ProjectHost
    {
        /// <summary>
        /// Full id of the topology parameters manager.
        /// </summary>
        public const string TopologyPMFullId = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.Topology.ParameterModel";

        /// <summary>
        /// Full id of the extra data parameters manager.
        /// </summary>
        public const string ExtraDataPMFullId = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";

        /// <summary>
        /// Full id of the function module brick.
        /// </summary>
        public const string FunctionModuleFullId = "ATV212#FunctionModule#FunctionModule.DD.UserFunctions";

        /// <summary>
        /// Opens the project: its drive loaded and its topology initialized, the drive stand-in on the drive file.
        /// </summary>
        public ProjectHost(string driveFile)
        {
            string models = Path.Combine(AppContext.BaseDirectory, "Models");
            Kernel = new ApplicationKernel();
            ParametersManagerPort topology = new ParametersManagerPort(Path.Combine(models, "Topology.xml"));
            ParametersManagerPort extraData = new ParametersManagerPort(Path.Combine(models, "Environment.xml"));
            Kernel.ElementsProvider.Register(TopologyPMFullId, new ParametersManagerBrick(topology));
            Kernel.ElementsProvider.Register(ExtraDataPMFullId, new ParametersManagerBrick(extraData));
            Kernel.ElementsProvider.Register(FunctionModuleFullId, new FunctionsManagerBrick());
            SystemDevice = new SystemDeviceBrick(Kernel, topology, extraData, new DriveStandIn(driveFile));
            Drive = new DeviceBrick(Kernel, new ParametersManagerPort(Path.Combine(models, "DeviceParameters.xml")), extraData);
            SystemDevice.SubDevices["Drive"] = Drive;
            SystemDevice.LoadServices(typeof(CheckCompatibilityData).Assembly);
            SystemDevice.IsTopologyInitialized = true;
            Grid = (ParametersManagerServices)SystemDevice.GetService("ParametersManagerServices");
        }

        /// <summary>
        /// The running kernel.
        /// </summary>
        public ApplicationKernel Kernel { get; }

        /// <summary>
        /// The system device.
        /// </summary>
        public SystemDeviceBrick SystemDevice { get; }

        /// <summary>
        /// The drive sub-device.
        /// </summary>
        public DeviceBrick Drive { get; }

        /// <summary>
        /// The parameters services of the grid.
        /// </summary>
        public ParametersManagerServices Grid { get; }

        /// <summary>
        /// The attribute at a path of any port, or null.
        /// </summary>
        public IAttribute GetAttribute(string path)
        {
            return SystemDevice.ParametersManager.GetAttribute(path) ?? SystemDevice.ExtraDataParametersManager.GetAttribute(path) ?? Drive.ParametersManager.GetAttribute(path);
        }

        /// <summary>
        /// An attribute of a parameter of the drive, or null.
        /// </summary>
        public IAttribute Parameter(string parameterId, string attributeId = "Value")
        {
            return Drive.ParametersManager.GetAttribute("MDL#DeviceParameters|CFG#RAM|PRM#" + parameterId + "|ATB#" + attributeId);
        }

        /// <summary>
        /// The grid row of a parameter: its value, and its limits when it has some, as the services display them.
        /// </summary>
        public string ShowRow(string parameterId)
        {
            string row = parameterId + " = " + Grid.GetDisplayModeValue(Parameter(parameterId));
            IAttribute minimum = Parameter(parameterId, "MinValue");
            IAttribute maximum = Parameter(parameterId, "MaxValue");
            if (minimum != null && maximum != null)
            {
                row += "  (min " + Grid.GetDisplayModeValue(minimum) + ", max " + Grid.GetDisplayModeValue(maximum) + ")";
            }
            return row;
        }

        /// <summary>
        /// Runs one command line and writes what it gives to the console.
        /// </summary>
        public void Execute(string commandLine)
        {
            string[] words = commandLine.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string command = words.Length > 0 ? words[0] : string.Empty;
            string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
            string[] firstAndRest = rest.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            IAttribute attribute;
            switch (command)
            {
                case "":
                    break;
                case "run":
                    object[] arguments = firstAndRest.Length > 1 ? new object[] { File.ReadAllText(firstAndRest[1]) } : new object[0];
                    object[] answer = SystemDevice.ExecuteSynchronousDeviceService(firstAndRest[0], arguments);
                    Console.WriteLine(answer == null ? "(no such service)" : answer.Length == 0 ? "(empty answer)" : string.Join(" ", answer));
                    break;
                case "get":
                    attribute = GetAttribute(rest);
                    Console.WriteLine(attribute == null ? "(no attribute at " + rest + ")" : attribute.AsString());
                    break;
                case "set":
                    int lastSpace = rest.LastIndexOf(' ');
                    attribute = lastSpace > 0 ? GetAttribute(rest.Substring(0, lastSpace)) : null;
                    Console.WriteLine(attribute == null ? "(no attribute at " + rest + ")" : attribute.ChangeFromString(this, rest.Substring(lastSpace + 1)) ? "ok" : "refused");
                    break;
                case "show":
                    Console.WriteLine(Parameter(rest) == null ? "(no parameter " + rest + ")" : ShowRow(rest));
                    break;
                case "edit":
                case "up":
                case "down":
                    attribute = Parameter(firstAndRest.Length > 0 ? firstAndRest[0] : string.Empty);
                    if (attribute == null)
                    {
                        Console.WriteLine("(no parameter " + rest + ")");
                        break;
                    }
                    Console.WriteLine(ShowRow(firstAndRest[0]));
                    string editText = Grid.GetEditModeValue(attribute);
                    if (command == "edit" && firstAndRest.Length == 1)
                    {
                        Console.WriteLine("edit " + editText);
                        break;
                    }
                    string newText = command == "up" ? Grid.GetEditModeIncrement(attribute, editText) : command == "down" ? Grid.GetEditModeDecrement(attribute, editText) : firstAndRest[1];
                    Console.WriteLine("edit " + editText + " -> " + newText + ": " + (Grid.WriteEditModeValue(this, attribute, newText) ? "written" : "refused"));
                    Console.WriteLine(ShowRow(firstAndRest[0]));
                    break;
                case "message":
                    MsgBt button = CommonMessageBox.ShowModal(new MsgConf("Message", MsgBt.Ok, MsgBt.Cancel), new List<string> { rest }, Kernel);
                    Console.WriteLine("button: " + button);
                    break;
                default:
                    Console.WriteLine("commands: run SERVICE [FILE], get PATH, set PATH VALUE, show PARAM, edit PARAM [TEXT], up PARAM, down PARAM, message TEXT, quit");
                    break;
            }
        }
    }
}
