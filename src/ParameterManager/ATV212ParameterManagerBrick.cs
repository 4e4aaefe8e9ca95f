using System.Globalization;
using ATV212SystemServices.Identification;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATV212ParameterManager
{
    /// <summary>
    /// Parameters manager brick of the ATV212: the firmware of the project's drive and number conversions.
    /// </summary>
    public class ATV212ParameterManagerBrick : ParametersManagerBrick
    {
        /// <summary>
        /// Full id of the topology parameters manager in the kernel.
        /// </summary>
        private const string systemTopologyPMFullId = "ATV212#SystemDeviceModule#SystemDeviceModule.CD.Topology.ParameterModel";

        /// <summary>
        /// Initializes a new instance of the <see cref="ATV212ParameterManagerBrick"/> class.
        /// </summary>
        public ATV212ParameterManagerBrick()
        {
        }

        /// <summary>
        /// The firmware version (like V5.4IEXX) of the project's current drive, empty when it cannot be read.
        /// </summary>
        public string FirmVersion()
        {
            string firmware = string.Empty;
            if (kernel != null)
            {
                ParametersManagerBrick topologyPM = kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemTopologyPMFullId);
                if (topologyPM != null)
                {
                    IAttribute firmwareAttribute = topologyPM.parameterManagerPort.GetAttribute(Constants.ATTRIBUTE_FIRMWAREVERSION);
                    if (firmwareAttribute != null)
                    {
                        firmware = firmwareAttribute.AsString();
                    }
                }
            }
            return firmware;
        }

        /// <summary>
        /// The attribute's value as a number; 0 when the attribute is null or its value is not a UInt16 number.
        /// </summary>
        public static ushort ConvertToUInt16(IAttribute attribute)
        {
            ushort value = 0;
            if (attribute != null)
            {
                ushort.TryParse(attribute.AsString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
            }
            return value;
        }
    }
}
