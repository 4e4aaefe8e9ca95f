using ArchitectureLayer.Services;
namespace ATV212SystemServices.Identification
{
    /// <summary>
    /// This constant class is for keeping constants for using Atv212SystemServices Dll
    /// </summary>
    public class Constants
    {
        #region Communcation Constants
        /// <summary>
        /// The modbus protocol id
        /// </summary>
        internal const string MODBUS_SL_ID = "59629a40-285f-11db-a98b-0800200c9a66";

        /// <summary>
        /// The id of the service --ZALLANEX_IDENTIFICATION-- to get the informations of the device
        /// This service needs Arguments int connectionId,byte address,int timeout, and returns a  bool devicePrsent,byte address,string Product Reference,string Product Vsc,string Product Model,string Nameplate Label Version, string Command Version,string Adjustable Switch

        /// </summary>
        internal const string IDENTIFICATION_SERVICE_ID = "ZALLANEX_IDENTIFICATION";


        /// <summary>
        /// TheDevice type in definition curent
        /// </summary>
        internal const string DEVICE_TYPE = "ATV212";


        /// <summary>
        /// TIME OUT is a constant value set for ident service time out parameter
        /// </summary>
        internal const int TIME_OUT = 4000;
        #endregion

        #region Identify constants


        #region Ident parameter address of Ident LOADER
        // ================== identify DRIVE ADDRESS ========================================================
        internal const ushort FE73_ADDRESS = 65139;
        internal const ushort FE72_ADDRESS = 65138;
        internal const ushort FE08_ADDRESS = 65032;

        #endregion
        #region Ident Parameter of Ident Loader

        // ================== identify PM PATH ========================================================
        /// <summary>
        /// path for the device identification in the project
        /// </summary>
        internal const string CURRENT_IDENTIFICATION_PATH = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|";


        // ================== identify DRIVE ========================================================
        /// <summary>
        /// Drive reference attribute
        /// </summary>
        internal const string ATTRIBUTE_CURRENT_REFERENCE = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Reference";

        /// <summary>
        /// Displayed Firmware Version
        /// </summary>
        internal const string ATTRIBUTE_CURRENT_FIRMWAREVERSION = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Displayed Firmware Version";

        /// <summary>
        /// Firmware Version
        /// </summary>
        internal const string ATTRIBUTE_FIRMWAREVERSION = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Firmware Version";


        /// <summary>
        /// path for the device identification in the project
        /// </summary>
        internal const string TEMP_IDENTIFICATION_PATH = "MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|";


        // ================== identify DRIVE ========================================================
        /// <summary>
        /// Drive reference attribute
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_REFERENCE = "ATB#Drive_Reference";

        /// <summary>
        /// Firmware Version
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_FIRMWARE = "ATB#Drive_Firmware Version";
        
        /// <summary>
        /// Displayed Firmware Version
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_DISPLAYED_FIRMWARE = "ATB#Drive_Displayed Firmware Version";
        
        /// <summary>
        /// ControlBoard Version
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_CONTROLBOARD_VERSION = "ATB#Drive_Internal Card 1 Info.Version";

        /// <summary>
        /// PowerBoard Version
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_POWERBOARD_VERSION = "ATB#Drive_Internal Card 2 Info.Version";

        /// <summary>
        /// ControlBoard Serial Number
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_CONTROLBOARD_SERIALNO = "ATB#Drive_Internal Card 1 Info.Serial number";

        /// <summary>
        /// PowerBoard Serial Number
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_POWERBOARD_SERIALNO = "ATB#Drive_Internal Card 2 Info.Serial number";

        /// <summary>
        /// Product Serial Number
        /// </summary>
        internal const string ATTRIBUTE_DRIVE_PRODUCT_SERIALNO = "ATB#Drive_Product serial number";

        /// <summary>
        /// Vendor name
        /// </summary>
        internal const string ATTRIBUTE_VENDOR_NAME = "ATB#Drive_Vendor name";



        #endregion
        #endregion
    }
}
