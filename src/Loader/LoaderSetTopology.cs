/*
 * Writes identity and compatibility data from a loader file into the temporary drive
 * identification structure and the environment's compatible-data attributes. DoExecute first sets
 * the standard-mode attribute to "NO". When given a DeviceStructure, it decodes the hex
 * compatibility data into four (code, value) pairs with parseCompatData. An FB05 pair sets FB05
 * and the drive reference through the dictionary built in the constructor, an FE08 pair sets the
 * firmware version, and every pair is stored under Drv_ plus its code. CurrentUC is set to
 * "LoaderAction" meanwhile and restored afterwards, also on exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ArchitectureLayer;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.General;
using ArchitectureLayer.General.Tools;
using ArchitectureLayer.Services;
using DD.SysDev.System;
using ATV212SystemServices.src.Loader;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATV212SystemServices.Loader
{
    /// <summary>
    /// Synchronous service -allowing to create all the architecture of the equipment: parameters, sub-structure, attributes, communication service
    /// </summary>
    public class LoaderSetTopology : SynchronousService
    {
        private readonly IDeviceBrick systemDevice;

        private ReferenceFB05Dictionary referenceFB05;
        /// <summary>
        /// Only the length of this array is used here: it fixes the pair count at 4, so 8 ushorts
        /// are decoded from 16 bytes.
        /// </summary>
        private static readonly String[] _CompatAttributes = { "MDL#Environment|CFG#CompatibleData|ATB#Drv_FB05",
                                                                   "MDL#Environment|CFG#CompatibleData|ATB#Drv_FB07",
                                                                   "MDL#Environment|CFG#CompatibleData|ATB#Drv_FB72",
                                                                   "MDL#Environment|CFG#CompatibleData|ATB#Drv_FE08" };
        
        private const string _Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_";
        private const string _Reference_Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Reference";
        private const string _DisplayedReference_Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_DisplayedReference";
        
        private List<string> deviceReferenceInitial = new List<string>() { "W", "H" };
        private const string SERVICE_ID = "LoaderSetTopology";
        private const string _Version_Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Firmware Version";
        private const string _OptionBoard_Path = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Option Card Name";
        private const string _FB05 = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_FB05";
        private List<string> listOfSupportedVersions;

        private const string EXPERT_MODE = "NO";
        private const string MODE_ATV212 = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_IsStandardMode";
        private const string DRIVE_PRODUCT_VERSION = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_Product Version";

        public LoaderSetTopology(IArchitectureElement serviceOwner)
            : base(SERVICE_ID, (IServiceOwner)serviceOwner)
        {
            systemDevice = (IDeviceBrick)serviceOwner;
            // The FB05-to-reference dictionary is filled once per service instance and consulted
            // for every FB05 pair.
            referenceFB05 = new ReferenceFB05Dictionary();
            referenceFB05.AddToDictionary();
        }

        private void SetExpertModeForConversion()
        {
            if (systemDevice != null)
            {
                IAttribute attribute = systemDevice.ParametersManager.GetAttribute(MODE_ATV212);
                if (attribute != null)
                {
                    attribute.ChangeFrom(this, EXPERT_MODE);
                }
            }

        }
        /// <summary>
        /// Splits a hex string into ushorts of four characters each and ignores leftover
        /// characters. "FB050012AB" gives { 0xFB05, 0x0012 }, and a string under four characters
        /// gives an empty array.
        /// </summary>
        public static ushort[] _HexaStringToUInt16Array(string hexaString)
        {
            int nbUint16 = hexaString.Length / 4;
            ushort[] res = new ushort[nbUint16];
            for (int idx = 0; idx < nbUint16; ++idx)
            {
                res[idx] = ushort.Parse(hexaString.Substring(idx * 4, 4), NumberStyles.AllowHexSpecifier);
            }
            return res;
        }
        /// <summary>
        /// Copies the value only when both attributes exist; otherwise nothing changes.
        /// </summary>
        public void CopyAttribute(string srcPath, string dstPath)
        {
            IAttribute src = systemDevice.ParametersManager.GetAttribute(srcPath);
            IAttribute dst = systemDevice.ParametersManager.GetAttribute(dstPath);
            if ((src != null) && (dst != null))
            {
                dst.ChangeFrom(this, src.AsObject());
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {

            SetExpertModeForConversion();

            bool success = true;
            // This read is outside the try, so an empty argument array throws to the caller
            // instead of returning false.
            object structureArgument = arguments[0];
            IAttribute currentUseCase = null;
            string previousUseCase = null;

            try
            {
                // A non-DeviceStructure argument skips all loader processing, but the two copies
                // after the block still run.
                DeviceStructure deviceStructure = structureArgument as DeviceStructure;
                if (deviceStructure != null)
                {
                    //mark the applicative state while the loader data is written
                    string currentUseCasePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentUC";
                    // If the element is missing, reading it throws inside the try; the catch then
                    // has no attribute to restore and returns false.
                    currentUseCase = (IAttribute)systemDevice.ExtraDataParametersManager.GetElement(currentUseCasePath);
                    previousUseCase = currentUseCase.AsString();
                    currentUseCase.ChangeFromString(this, "LoaderAction");

                    //get the compat data. 
                    byte[] continuousCompatData = HexaTool.HexaStringToByteArray(deviceStructure.CompatibilityData);

                    //Read FB05, firmware 
                    ushort[] compData = parseCompatData(continuousCompatData);

                    // i walks the odd indexes 1, 3, 5 and 7: compData[i − 1] is a pair's code and
                    // compData[i] its value.
                    for (int i = 1; i < _CompatAttributes.Length * 2; i += 2)
                    {
                        // The code is formatted as uppercase hex without leading zeros, so 0xFB05
                        // becomes "FB05" and matches the branches below.
                        String FBCode = String.Format("{0:X}", compData[i - 1]).ToUpperInvariant();
                        if (FBCode == "FB05")
                        {
                            IAttribute atrib05 = systemDevice.ParametersManager.GetAttribute(_FB05);
                            // hardVersion is the value of the following pair, compData[i + 2], as
                            // hex text; a value of 0x130 gives "130" and selects the "C" suffix.
                            String hardVersion = String.Format("{0:X}", compData[i + 2]).ToUpperInvariant();
                            IAttribute atribReference = systemDevice.ParametersManager.GetAttribute(_Reference_Path);
                            if ((atrib05 != null) && (atribReference != null))
                            {
                                // FB05 stores the value as decimal text, the same text used as the
                                // dictionary key below.
                                atrib05.ChangeFromString(this, compData[i].ToString());

                                //finally, add the compatible reference.
                                if (referenceFB05 != null)
                                {
                                    if (hardVersion == "130") //110 - A , 130 - C
                                    {
                                        // The FB05 value indexes the reference dictionary as
                                        // decimal text, so an unknown value throws
                                        // KeyNotFoundException. The outer catch turns that into
                                        // success = false and restores CurrentUC.
                                        atribReference.ChangeFromString(this, referenceFB05.FB05ReferencePair[compData[i].ToString()] + "C");
                                    }
                                    else
                                    {
                                        atribReference.ChangeFromString(this, referenceFB05.FB05ReferencePair[compData[i].ToString()]);
                                    }
                                }

                            }
                        }
                        //Card Firmware
                        if (FBCode == "FE08")
                        {
                            IAttribute atribVersion = systemDevice.ParametersManager.GetAttribute(_Version_Path);
                            if (atribVersion != null)
                            {
                                // The FE08 value is matched as decimal text. 182, 184, 188 and 190
                                // agree with the (value − 100) / 20 + 1 rule in
                                // ATV212UpdateFromPhysical (190 gives 5.5), and any other value
                                // leaves the version unchanged.
                                switch (compData[i].ToString())
                                {
                                    case "182":

                                        atribVersion.ChangeFromString(this, "V5.1IEXX");
                                        break;
                                    case "184":

                                        atribVersion.ChangeFromString(this, "V5.2IEXX");
                                        break;
                                    case "188":

                                        atribVersion.ChangeFromString(this, "V5.4IEXX");
                                        break;
                                    case "190":

                                        atribVersion.ChangeFromString(this, "V5.5IEXX");
                                        break;

                                }
                            }
                        }
                        //write the compatible data to the temporary structure for later comparison
                        String compAttribPath = "MDL#Environment|CFG#CompatibleData|ATB#Drv_" + FBCode;
                        // Each pair's value goes to the environment attribute named after its
                        // code, e.g. Drv_FB07 for code FB07; when no attribute comes back, the
                        // value is skipped.
                        IAttribute attrib = (IAttribute)systemDevice.ExtraDataParametersManager.GetElement(compAttribPath);
                        if (attrib != null)
                        {
                            attrib.ChangeFromString(this, compData[i].ToString());
                        }

                    }

                    // Restores the use case saved before the loop; the catch below restores it
                    // when an exception was thrown inside the block.
                    currentUseCase.ChangeFromString(this, previousUseCase);
                }

                // These copies run after the loop, so the displayed reference and product version
                // take the values just written, or the existing ones when no DeviceStructure was
                // given.
                CopyAttribute(_Reference_Path, _DisplayedReference_Path);
                CopyAttribute(_Version_Path, DRIVE_PRODUCT_VERSION);


            }

            catch (Exception)
            {
                success = false;
                if (currentUseCase != null)
                {
                    currentUseCase.ChangeFromString(this, previousUseCase);
                }
            }

            return new object[] { success };
        }

        /// <summary>
        /// Reads each ushort big-endian: bytes 0xFB, 0x05 become 0xFB05, because the swapped pair
        /// is decoded by BitConverter in little-endian order on a little-endian machine.
        /// </summary>
        private ushort[] parseCompatData(byte[] compatData)
        {
            ushort[] compDataArray = new ushort[_CompatAttributes.Length * 2];
            byte[] byteArray = new byte[2];
            // Input shorter than 16 bytes throws IndexOutOfRangeException, which DoExecute's catch
            // turns into false.
            for (int i = 0; i < (_CompatAttributes.Length * 2); i++)
            {
                byteArray[0] = compatData[(i * 2) + 1];
                byteArray[1] = compatData[i * 2];
                compDataArray[i] = BitConverter.ToUInt16(byteArray, 0);
            }
            return compDataArray;
        }

    }
}
