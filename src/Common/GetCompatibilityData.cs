using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using DD.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors.DataObjects;
using ParametersManager.Descriptors.DataTypes;
using ParametersManager.Descriptors.Models;
using ParametersManager.Valorizations.Attributes;


namespace ATV212SystemServices.Common
{
    public partial class GetCompatibilityData : SynchronousService
    {
        private const string PATH_PREFIX = "MDL#Environment|CFG#CompatibleData|ATB#Drv_";

        private readonly SystemDeviceBrick systemDevice;

        /// <summary>
        /// Environment Parameters Manager.
        /// </summary>
        private readonly IParametersManagerPort envPM;

        /// <summary>
        /// Topology Parameters Manager.
        /// </summary>
        private readonly IParametersManagerPort topologyPM;

        /// <summary>
        /// UInt16 attribute instance for data conversion issues.
        /// </summary>
        private UInt16Attribute uInt16AttributeForConversion;

        public GetCompatibilityData(IServiceOwner serviceOwner)
            : base("GetCompatibilityData", serviceOwner)
        {
            // convenience variable to access to Device properties
            systemDevice = (SystemDeviceBrick)owner;
            topologyPM = systemDevice.ParametersManager;
            envPM = systemDevice.ExtraDataParametersManager;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The conversion attribute is built once, on first execution, and reused afterwards.
            // It takes the Topology model's UInt16 type and range, so parsing rejects values
            // outside it.
            if (uInt16AttributeForConversion == null)
            {
                UInt16Type uint16Type =
                    topologyPM.GetModelDescriptor("Topology").
                        GetDataType("UInt16") as UInt16Type;
                uInt16AttributeForConversion = uint16Type.InstantiateAttribute(
                    "forConversionPurpose", false, "0") as UInt16Attribute;
                uInt16AttributeForConversion.UpdateRange(uint16Type.GetRange());
            }
            string hex = "";

            // The order of these calls fixes the layout of the result. Each call adds its
            // reference followed by the value's digits.
            hex += GetASCIIStringFromDataId("FB07");
            hex += GetASCIIStringFromDataId("FB05");
            hex += GetASCIIStringFromDataId("FB72");
            hex += GetASCIIStringFromDataId("FE08");

            return new object[] {hex};
        }
        
        private string GetASCIIStringFromVFD()
        {
            return GetASCIIStringFromVGP();
        }
        
        private string GetASCIIStringFromPN012()
        {
            return "415456333200";
        }

        /// <summary>
        /// Calculates an hexadecimal ASCII representation of the value of a data associated to a given reference, which must be a uint16.
        /// The reference of the data precedes the value in the returned string.
        /// </summary>
        /// <param name="dataId">The reference of the data.</param>
        /// <returns></returns>
        private string GetASCIIStringFromDataId(string dataId)
        {
            string hex = "";
            string stringValueInUserFormat = "";

            // The value is read as raw text and parsed through the UInt16 attribute. This makes it
            // go through the type's range check before formatting.
            string stringValueInRawFormatFromCommunication = ((IAttribute)envPM.
                GetElement(PATH_PREFIX + dataId)).
                AsString();
            hex += dataId;

            if (uInt16AttributeForConversion.ChangeFromString(null,
                                                                 stringValueInRawFormatFromCommunication))
            {
                stringValueInUserFormat = uInt16AttributeForConversion.AsHexString();
                // Pads to a fixed width of four digits. For example, 255 gives "FF", then "00FF",
                // so "FB07" yields "FB0700FF".
                stringValueInUserFormat = stringValueInUserFormat.PadLeft(4, '0');
                hex += stringValueInUserFormat;

                // Uppercases the whole piece, reference included, so the output does not depend on
                // how the hex digits were cased.
                hex = hex.ToUpperInvariant();
            }
            else
            {
                // An unparsable or out-of-range value gives four zeros instead of an error, so the
                // whole string is still built with its fixed layout.
                hex += "0000";
            }

            return hex;
        }
    }
}
