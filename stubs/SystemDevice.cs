// Stand-in for the host framework's system device: device bricks, the system device with its sub-devices,
// services and topology, the base services that the project derives from (module choice, identification,
// loader import) and the stand-in's default LoaderConfigureDevices. Only the members that the project and
// the example call are here. See shared/DESIGN.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.General;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using DD.SysDev.Protocol;
using DD.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace DD.SysDev.Architecture
{
    /// <summary>
    /// A device: its parameters and its extra data.
    /// </summary>
    public interface IDeviceBrick : IServiceOwner
    {
        /// <summary>
        /// Port of the device's parameters.
        /// </summary>
        IParametersManagerPort ParametersManager { get; }

        /// <summary>
        /// Port of the device's extra data.
        /// </summary>
        IParametersManagerPort ExtraDataParametersManager { get; }
    }

    /// <summary>
    /// A device run by a kernel.
    /// </summary>
    public class DeviceBrick : IDeviceBrick
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceBrick"/> class.
        /// </summary>
        public DeviceBrick(IKernel kernel, IParametersManagerPort parametersManager, IParametersManagerPort extraDataParametersManager)
        {
            Kernel = kernel;
            ParametersManager = parametersManager;
            ExtraDataParametersManager = extraDataParametersManager;
        }

        /// <inheritdoc/>
        public IKernel Kernel { get; }

        /// <inheritdoc/>
        public IParametersManagerPort ParametersManager { get; }

        /// <inheritdoc/>
        public IParametersManagerPort ExtraDataParametersManager { get; }
    }

    /// <summary>
    /// The system device: topology port, extra data port, protocols manager, sub-devices and services.
    /// </summary>
    public class SystemDeviceBrick : DeviceBrick
    {
        private const string TEMP_IDENTIFICATION_PATH = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification";
        private const string CURRENT_IDENTIFICATION_PATH = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification";

        /// <summary>
        /// The protocols manager that reaches the physical devices.
        /// </summary>
        public IProtocolsManager protocolsManager;

        private readonly Dictionary<string, Service> services = new Dictionary<string, Service>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemDeviceBrick"/> class, with the stand-in's default services.
        /// </summary>
        public SystemDeviceBrick(IKernel kernel, IParametersManagerPort topology, IParametersManagerPort extraData, IProtocolsManager protocolsManager)
            : base(kernel, topology, extraData)
        {
            this.protocolsManager = protocolsManager;
            Register(new LoaderConfigureDevices(this), false);
        }

        /// <summary>
        /// Sub-devices by name.
        /// </summary>
        public Dictionary<string, IDeviceBrick> SubDevices { get; } = new Dictionary<string, IDeviceBrick>();

        /// <summary>
        /// True once a topology was applied.
        /// </summary>
        public bool IsTopologyInitialized { get; set; }

        /// <summary>
        /// True between PrepareForEditTopology and ApplyTopology.
        /// </summary>
        public bool IsTopologyInEdition { get; private set; }

        /// <summary>
        /// Creates, with this device as owner, every concrete service class of the assembly; a service
        /// marked DefaultService(true) replaces one of the same id, others do not.
        /// </summary>
        public void LoadServices(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => typeof(Service).IsAssignableFrom(t) && !t.IsAbstract))
            {
                Service service = (Service)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
                DefaultServiceAttribute defaultService = type.GetCustomAttribute<DefaultServiceAttribute>();
                Register(service, defaultService != null && defaultService.IsDefault);
            }
        }

        /// <summary>
        /// The service of this id, or null.
        /// </summary>
        public Service GetService(string id)
        {
            Service service;
            services.TryGetValue(id, out service);
            return service;
        }

        /// <summary>
        /// Executes the synchronous service of this id; null when there is none.
        /// </summary>
        public object[] ExecuteSynchronousDeviceService(string id, params object[] arguments)
        {
            SynchronousService service = GetService(id) as SynchronousService;
            return service != null ? service.Execute(arguments) : null;
        }

        /// <summary>
        /// Puts the topology in edit mode.
        /// </summary>
        public void PrepareForEditTopology(bool notify)
        {
            IsTopologyInEdition = true;
        }

        /// <summary>
        /// Copies the temporary drive identification into the current one; the topology then counts as initialized.
        /// </summary>
        public void ApplyTopology(bool notify)
        {
            Parameter temporary = (Parameter)ParametersManager.GetElement(TEMP_IDENTIFICATION_PATH);
            IParameter current = (IParameter)ParametersManager.GetElement(CURRENT_IDENTIFICATION_PATH);
            foreach (IAttribute source in temporary.Attributes)
            {
                IAttribute destination = current.GetAttribute(source.Id);
                if (destination != null)
                {
                    destination.ChangeFrom(this, source.AsObject());
                }
            }
            IsTopologyInEdition = false;
            IsTopologyInitialized = true;
        }

        private void Register(Service service, bool replaces)
        {
            if (replaces || !services.ContainsKey(service.Id))
            {
                services[service.Id] = service;
            }
        }
    }
}

namespace DD.SysDev.System
{
    /// <summary>
    /// An attribute path and the values it may hold.
    /// </summary>
    public class TopologyParameter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TopologyParameter"/> class.
        /// </summary>
        public TopologyParameter(string path, IEnumerable allowedValues)
        {
            Path = path;
            AllowedValues = allowedValues;
        }

        /// <summary>
        /// Path of the attribute in the topology.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// The values it may hold.
        /// </summary>
        public IEnumerable AllowedValues { get; }
    }

    /// <summary>
    /// Topology parameters that must all hold.
    /// </summary>
    public class TopologyConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TopologyConfiguration"/> class.
        /// </summary>
        public TopologyConfiguration(IEnumerable parameters)
        {
            Parameters = parameters.Cast<TopologyParameter>().ToList();
        }

        /// <summary>
        /// The topology parameters.
        /// </summary>
        public IList<TopologyParameter> Parameters { get; }
    }

    /// <summary>
    /// A module to load, the attribute that names it, and the configuration it needs.
    /// </summary>
    public class TopologyModule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TopologyModule"/> class.
        /// </summary>
        public TopologyModule(string name, string path, TopologyConfiguration configuration)
        {
            Name = name;
            Path = path;
            Configuration = configuration;
        }

        /// <summary>
        /// Name of the module.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Path of the attribute that receives the name.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// What the topology must hold.
        /// </summary>
        public TopologyConfiguration Configuration { get; }
    }

    /// <summary>
    /// Service GetDevicesModulesToLoad: names the first registered module whose configuration holds.
    /// </summary>
    public abstract class GetDevicesModulesToLoad : SynchronousService
    {
        /// <summary>
        /// The system device.
        /// </summary>
        protected readonly IDeviceBrick systemDevice;

        /// <summary>
        /// The modules registered by RegisterTopologyData.
        /// </summary>
        protected readonly List<TopologyModule> topologyModulesList = new List<TopologyModule>();

        /// <summary>
        /// Initializes a new instance of the <see cref="GetDevicesModulesToLoad"/> class.
        /// </summary>
        protected GetDevicesModulesToLoad(IDeviceBrick systemDevice)
            : base("GetDevicesModulesToLoad", systemDevice)
        {
            this.systemDevice = systemDevice;
        }

        /// <summary>
        /// Registers the modules into topologyModulesList.
        /// </summary>
        protected abstract void RegisterTopologyData();

        /// <summary>
        /// Writes the name of the first module whose every parameter holds into the module's attribute and
        /// answers { name }; with none, empties the modules' attributes and answers { }.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            topologyModulesList.Clear();
            RegisterTopologyData();
            TopologyModule chosen = topologyModulesList.FirstOrDefault(module => module.Configuration.Parameters.All(Holds));
            foreach (string path in topologyModulesList.Select(module => module.Path).Distinct())
            {
                IAttribute attribute = systemDevice.ParametersManager.GetAttribute(path);
                if (attribute != null)
                {
                    attribute.ChangeFromString(this, chosen != null && chosen.Path == path ? chosen.Name : string.Empty);
                }
            }
            return chosen != null ? new object[] { chosen.Name } : new object[0];
        }

        private bool Holds(TopologyParameter parameter)
        {
            IAttribute attribute = systemDevice.ParametersManager.GetAttribute(parameter.Path);
            return attribute != null && parameter.AllowedValues.Cast<object>().Any(allowed => Convert.ToString(allowed) == attribute.AsString());
        }
    }

    /// <summary>
    /// Service that identifies the physical drive and writes it into the topology.
    /// </summary>
    public abstract class UpdateTopologyFromPhysical : SynchronousService
    {
        /// <summary>
        /// The system device's protocols manager.
        /// </summary>
        protected readonly IProtocolsManager protocolsManager;

        /// <summary>
        /// The topology port.
        /// </summary>
        protected readonly IParametersManagerPort parametersManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateTopologyFromPhysical"/> class.
        /// </summary>
        protected UpdateTopologyFromPhysical(string id, IServiceOwner owner)
            : base(id, owner)
        {
            SystemDeviceBrick systemDevice = (SystemDeviceBrick)owner;
            protocolsManager = systemDevice.protocolsManager;
            parametersManager = systemDevice.ParametersManager;
        }

        /// <summary>
        /// True when the owner's CheckPhysicalTopology passed and a drive sub-device exists.
        /// </summary>
        protected bool IsTopologyMatch { get; private set; }

        /// <summary>
        /// Writes the physical drive's data into the topology.
        /// </summary>
        public abstract bool UpdateTopologyData(object[] updateTopoArguments);

        /// <summary>
        /// Sets IsTopologyMatch, then answers { UpdateTopologyData(arguments) }.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] check = ((SystemDeviceBrick)owner).ExecuteSynchronousDeviceService("CheckPhysicalTopology");
            IsTopologyMatch = check != null && check.Length > 1 && (bool)check[0] && (bool)check[1];
            return new object[] { UpdateTopologyData(arguments) };
        }
    }

    /// <summary>
    /// Service ImportLoaderData: the steps of an import of a loader file
    /// (&lt;LoaderConfiguration Version="1.0"&gt;&lt;Device CompatibilityData="..."/&gt;&lt;/LoaderConfiguration&gt;).
    /// </summary>
    public abstract class ImportLoaderData : SynchronousService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportLoaderData"/> class.
        /// </summary>
        protected ImportLoaderData(SystemDeviceBrick owner)
            : base("ImportLoaderData", owner)
        {
        }

        /// <summary>
        /// The Version of the LoaderConfiguration element, null without one.
        /// </summary>
        protected string GetLoaderConfigFileVersion(XmlReader reader)
        {
            return reader.ReadToFollowing("LoaderConfiguration") ? reader.GetAttribute("Version") : null;
        }

        /// <summary>
        /// The device data of the Device element.
        /// </summary>
        protected DeviceStructure GetConfigDataFromLoaderFile(XmlReader reader, string version)
        {
            return new DeviceStructure { CompatibilityData = reader.ReadToFollowing("Device") ? reader.GetAttribute("CompatibilityData") : null };
        }

        /// <summary>
        /// The answer of the owner's CheckCompatibilityData service.
        /// </summary>
        protected CompatibilityTestResult CheckCompatibilityData(DeviceStructure structure)
        {
            return (CompatibilityTestResult)((SystemDeviceBrick)owner).ExecuteSynchronousDeviceService("CheckCompatibilityData", structure)[0];
        }

        /// <summary>
        /// The answer of the owner's LoaderSetTopology service.
        /// </summary>
        protected bool SetTopologyPM(DeviceStructure structure)
        {
            return (bool)((SystemDeviceBrick)owner).ExecuteSynchronousDeviceService("LoaderSetTopology", structure)[0];
        }
    }

    /// <summary>
    /// Default service LoaderConfigureDevices: { true } when the owner's GetDevicesModulesToLoad named a module.
    /// </summary>
    public class LoaderConfigureDevices : SynchronousService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LoaderConfigureDevices"/> class.
        /// </summary>
        public LoaderConfigureDevices(SystemDeviceBrick owner)
            : base("LoaderConfigureDevices", owner)
        {
        }

        /// <inheritdoc/>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] modules = ((SystemDeviceBrick)owner).ExecuteSynchronousDeviceService("GetDevicesModulesToLoad");
            return new object[] { modules != null && modules.Length != 0 };
        }
    }
}

namespace DD.SysDev.Protocol
{
    /// <summary>
    /// The protocols manager: the link to the physical device and its communication services.
    /// </summary>
    public interface IProtocolsManager
    {
        /// <summary>
        /// Id of the protocol of the link.
        /// </summary>
        string GetWorkingPhysicalProtocol();

        /// <summary>
        /// The user's connection settings: { (byte)address }.
        /// </summary>
        object[] GetUserConnectionInfoAsObjects();

        /// <summary>
        /// Connects: { address, timeout } gives { connectionId }, or null.
        /// </summary>
        object[] Connect(object[] arguments);

        /// <summary>
        /// Disconnects: { connectionId, timeout }; null when the connection was not open.
        /// </summary>
        object[] Disconnect(object[] arguments);

        /// <summary>
        /// Runs a communication service on an open connection, null when it fails.
        /// </summary>
        object[] ExecuteCommunicationService(string serviceId, object[] arguments);
    }
}
