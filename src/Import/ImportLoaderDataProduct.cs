using System.IO;
using System.Xml;
using ArchitectureLayer;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.General;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using DD.SysDev.System;
using ParametersManager.Substructures.Configurations;
using ParametersManager.Valorizations.Attributes;

namespace ATV212SystemServices.Import
{
    /// <summary>
    /// This service allows to import the XML data of a product.
    /// This service is used by ImportCommand
    /// </summary>
    [DefaultService(true)] 
    public class ImportLoaderDataProduct : ImportLoaderData
    {
        /// <summary>
        /// Id of the service to configure device for Loader import product
        /// </summary>
        private const string LOADER_CONFIGURE_DEVICES_SERVICE_ID = "LoaderConfigureDevices";

        /// <summary>
        /// Variable for product in standard mode or not
        /// </summary>
        private bool isStandardMode;

        /// <summary>
        /// variable of type of system device.
        /// </summary>
        private readonly SystemDeviceBrick systemDevice;

        /// <summary>
        /// ImportLoaderDataProduct Constructor
        /// </summary>
        /// <param name="serviceOwner"></param>
        public ImportLoaderDataProduct(IArchitectureElement serviceOwner)
            : base((SystemDeviceBrick)serviceOwner)
        {
            systemDevice = (SystemDeviceBrick)serviceOwner;
        }

        /// <summary>
        /// The initialisation of the service
        /// </summary>
        /// <returns>true</returns>
        public override bool BeforeExecute()
        {
            return base.BeforeExecute();
        }

        /// <summary>
        /// Fills in a default of "NO" only when the standard-mode attribute is empty, so a value
        /// that is already set is preserved.
        /// </summary>
        private void CheckForDtmModeType()
        {
            if (systemDevice != null)
            {
                var attribute = systemDevice.ParametersManager.GetModel("Topology").GetConfiguration("System_Temp").GetSubConfiguration("Drive_Temp").GetParameter("Drive_Identification").GetAttribute("Drive_IsStandardMode");
                if (attribute != null)
                {
                    if (attribute.AsString() == string.Empty )
                    {
                        attribute.ChangeFrom(this, "NO");
                    }
                }
            }

        }

        /// <summary>
        /// Execution of the Service ImportLoaderDataProduct
        /// </summary>
        /// <param name="arguments">Arguments of the service</param>
        /// <returns>result of execution</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            CheckForDtmModeType();
            object[] result = new object[] { false, string.Empty };
            // The same reader is passed to both helpers below, so the version must be read before
            // the config data from the same stream.
            XmlReader xmlReader = XmlReader.Create(new StringReader((string)arguments[0]));
            
            // Put in edit mode before anything is written; ApplyTopology below commits only on
            // success.
            systemDevice.PrepareForEditTopology(true);

            string dataFileVersion = GetLoaderConfigFileVersion(xmlReader);

            DeviceStructure configData = GetConfigDataFromLoaderFile(xmlReader, dataFileVersion);

            // Only an explicit Failed blocks the import. Any other compatibility result lets it
            // continue.
            if (CheckCompatibilityData(configData) != CompatibilityTestResult.Failed)
            {
                // Loader and drive are compatible
                result[0] = true;
            }

            if ((bool)result[0])
            {
                result[0] = SetTopologyPM(configData);
            }

            if ((bool)result[0])
            {
                systemDevice.ApplyTopology(true);
                // The device-configuration result replaces the whole result array, so its first
                // element must be a bool. Otherwise the cast on the next line throws.
                result = systemDevice.ExecuteSynchronousDeviceService(LOADER_CONFIGURE_DEVICES_SERVICE_ID, configData);
                result[0] = (bool)result[0];
            }
            return result;
        }
    }
}
