// Stand-in for the host framework's architecture layer (kernel, elements provider, services manager,
// services and the small tools the project calls). The framework is in no registry; only the members
// that the project and the example call are here. See shared/DESIGN.md.
using System;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Kernel;

namespace ArchitectureLayer
{
    /// <summary>
    /// Level of an error notified to the kernel.
    /// </summary>
    public enum ErrorLevel
    {
        INFORMATION,
        WARNING,
        CRITICAL
    }

    /// <summary>
    /// Result of the check of loader data against the drive.
    /// </summary>
    public enum CompatibilityTestResult
    {
        DeviceCompatible,
        Failed
    }
}

namespace ArchitectureLayer.General
{
    /// <summary>
    /// Device data read from a loader file.
    /// </summary>
    public class DeviceStructure
    {
        /// <summary>
        /// Compatibility data as hex text: code and value words, four digits each.
        /// </summary>
        public string CompatibilityData { get; set; }
    }
}

namespace ArchitectureLayer.General.Tools
{
    /// <summary>
    /// Hex text conversions.
    /// </summary>
    public static class HexaTool
    {
        /// <summary>
        /// Converts hex text, two digits a byte, into bytes; throws on text that is not hex.
        /// </summary>
        public static byte[] HexaStringToByteArray(string hexaString)
        {
            return Convert.FromHexString(hexaString);
        }
    }
}

namespace ArchitectureLayer.Architecture
{
    /// <summary>
    /// An element of the architecture, run by a kernel.
    /// </summary>
    public interface IArchitectureElement
    {
        /// <summary>
        /// The kernel that runs this element.
        /// </summary>
        IKernel Kernel { get; }
    }

    /// <summary>
    /// The kernel: registered elements and the services manager.
    /// </summary>
    public interface IKernel
    {
        /// <summary>
        /// Elements registered under their full path.
        /// </summary>
        ElementsProvider ElementsProvider { get; }

        /// <summary>
        /// Services manager, which keeps the notified errors.
        /// </summary>
        ServicesManager ServicesManager { get; }
    }
}

namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Marks a service that replaces the stand-in's default service of the same id.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultServiceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultServiceAttribute"/> class.
        /// </summary>
        public DefaultServiceAttribute(bool isDefault)
        {
            IsDefault = isDefault;
        }

        /// <summary>
        /// True when the service replaces the default of its id.
        /// </summary>
        public bool IsDefault { get; }
    }
}

namespace ArchitectureLayer.Kernel
{
    /// <summary>
    /// The running kernel of the process.
    /// </summary>
    public class ApplicationKernel : IKernel
    {
        /// <summary>
        /// Creates a kernel, which becomes the running one.
        /// </summary>
        public ApplicationKernel()
        {
            ElementsProvider = new ElementsProvider();
            ServicesManager = new ServicesManager();
            Current = this;
        }

        /// <summary>
        /// The kernel created last: elements made with new and no owner take it.
        /// </summary>
        public static ApplicationKernel Current { get; private set; }

        /// <inheritdoc/>
        public ElementsProvider ElementsProvider { get; }

        /// <inheritdoc/>
        public ServicesManager ServicesManager { get; }
    }

    /// <summary>
    /// Elements registered by the host under their full path.
    /// </summary>
    public class ElementsProvider
    {
        private readonly Dictionary<string, object> elements = new Dictionary<string, object>();

        /// <summary>
        /// Registers an element under its full path.
        /// </summary>
        public void Register(string fullPath, object element)
        {
            elements[fullPath] = element;
        }

        /// <summary>
        /// The element registered under this path, or null.
        /// </summary>
        public T GetElement<T>(string fullPath) where T : class
        {
            object element;
            elements.TryGetValue(fullPath, out element);
            return element as T;
        }
    }

    /// <summary>
    /// Keeps the errors notified by the services and writes them to the console.
    /// </summary>
    public class ServicesManager
    {
        /// <summary>
        /// Errors notified so far, as "LEVEL: message".
        /// </summary>
        public List<string> Errors { get; } = new List<string>();

        /// <summary>
        /// Keeps the error and writes it to the console.
        /// </summary>
        public void NotifyError(ErrorLevel level, string message)
        {
            string error = level + ": " + message;
            Errors.Add(error);
            Console.WriteLine(error);
        }
    }
}

namespace ArchitectureLayer.Services
{
    /// <summary>
    /// An element that owns services.
    /// </summary>
    public interface IServiceOwner : IArchitectureElement
    {
    }

    /// <summary>
    /// A service of an owner, known by its id.
    /// </summary>
    public abstract class Service
    {
        /// <summary>
        /// Owner of the service.
        /// </summary>
        protected readonly IServiceOwner owner;

        /// <summary>
        /// Kernel of the owner.
        /// </summary>
        protected readonly IKernel kernel;

        /// <summary>
        /// Initializes a new instance of the <see cref="Service"/> class.
        /// </summary>
        protected Service(string id, IServiceOwner owner)
        {
            Id = id;
            this.owner = owner;
            kernel = owner != null ? owner.Kernel : ApplicationKernel.Current;
        }

        /// <summary>
        /// Id of the service.
        /// </summary>
        public string Id { get; }
    }

    /// <summary>
    /// A service that answers when it is executed.
    /// </summary>
    public abstract class SynchronousService : Service
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SynchronousService"/> class.
        /// </summary>
        protected SynchronousService(string id, IServiceOwner owner)
            : base(id, owner)
        {
        }

        /// <summary>
        /// Runs before the execution; the service runs only when it answers true.
        /// </summary>
        public virtual bool BeforeExecute()
        {
            return true;
        }

        /// <summary>
        /// Executes the service: its answer, or null when BeforeExecute refused.
        /// </summary>
        public object[] Execute(params object[] arguments)
        {
            return BeforeExecute() ? DoExecute(arguments) : null;
        }

        /// <summary>
        /// The work of the service.
        /// </summary>
        protected abstract object[] DoExecute(params object[] arguments);
    }
}
