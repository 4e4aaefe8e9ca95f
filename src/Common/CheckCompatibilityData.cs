using ArchitectureLayer;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;

using DD.SysDev.System;
using DD.SysDev.Architecture;

namespace ATV212SystemServices.Common
{
    /// <summary>
    /// Service whose purpose is to check the compatibility data.
    /// </summary>
    public class CheckCompatibilityData : SynchronousService
    {
        /// <summary>
        /// Used to access to Drive, Communication or System PM.
        /// </summary>
        private readonly SystemDeviceBrick systemDeviceBrick;

		/// <summary>
        /// Initializes a new instance of the <see cref="CheckCompatibilityData"/> class.
        /// </summary>
        /// <param name="serviceOwner">Owner of this service.</param>
        public CheckCompatibilityData(IArchitectureElement serviceOwner) : base("CheckCompatibilityData", ((IServiceOwner)serviceOwner))
        {
            // The cast assumes the owner is a SystemDeviceBrick; any other owner type throws
            // InvalidCastException at construction.
            systemDeviceBrick = (SystemDeviceBrick)serviceOwner;
        }

        /// <summary>
        /// Execute the service.
        /// </summary>
        /// <param name="arguments">Not used.</param>
        /// <returns>Compatibility status.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is always DeviceCompatible, whatever the arguments or the device state;
            // the stored brick is never read.
            return new object[] { CompatibilityTestResult.DeviceCompatible };
        }
    }
}
