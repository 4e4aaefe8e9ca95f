/*
 * Reads identity data from an ATV212 drive over Modbus serial line and writes it into the
 * project's drive identification attributes. It also checks a connected drive against the expected
 * product or against the reference the user chose. ATV212UpdateFromPhysical connects, runs the
 * identification service, then chains firmware, product, control board and power board reads, each
 * running only if the previous one succeeded. Every read goes through ReadParameter using the
 * shared connectionId field, and every write goes through UpdateInformationToProject under the
 * path chosen from IsTopologyMatch. CheckPhysicalReference and CheckPhysicalTopology each open
 * their own connection, take the reference from entry 1 of the identification list, disconnect and
 * return a status array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ArchitectureLayer;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.General;
using ArchitectureLayer.General.Tools;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using DD.SysDev.System;
using DD.SysDev.Protocol;
using ParametersManager;
using DD.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace ATV212SystemServices.Identification
{
    /// <summary>
    /// ATV212UpdateFromPhysical service
    /// </summary>
    [DefaultService(true)]
    public class ATV212UpdateFromPhysical : UpdateTopologyFromPhysical
    {
        /// <summary>
        /// Variable of path of device identification
        /// </summary>
        private string pathOfDriveIdentification;

        /// <summary>
        /// Identifiant of connection of modbus
        /// </summary>
        private string connectionId;

        /// <summary>
        /// ATV212UpdateFromPhysical constructor
        /// </summary>
        public ATV212UpdateFromPhysical(IDeviceBrick serviceOwner) :
            base("UpdateTopologyFromPhysical", serviceOwner)
        {
        }

        /// <summary>
        /// Create the topological data for device
        /// </summary>
        /// <param name="updateTopoArguments">object[] updateTopoArguments</param>
        /// <returns>value of execution of this method. ture is ok, false is something wrong.</returns>
        public override bool UpdateTopologyData(object[] updateTopoArguments)
        {

            // The trace writer is optional: if the file can't be created, the exception is
            // swallowed and wr stays null. Every later log call is guarded, so identification
            // still runs without a log.
            StreamWriter wr = null;
            try
            {
                wr = new StreamWriter(@"c:\ident.txt", false);
            }
            catch (Exception)
            {
            }
            
            
            if (wr != null) wr.WriteLine("***  Ident of ATV212  ***");

            if (wr != null) wr.WriteLine("Date : "+  DateTime.Now.ToString());



            // check if the working physical protocol of the device is Modbus SL
            if (wr != null) wr.Write("Check protocol modbus : ");
            // Only Modbus serial line is handled; any other working protocol ends the update with
            // false before a connection is opened.
            if (protocolsManager.GetWorkingPhysicalProtocol() != Constants.MODBUS_SL_ID)
            {
                if (wr != null) wr.WriteLine("Ko !!");
                if (wr != null) wr.Close();
                return false;
            }
            if (wr != null) wr.WriteLine("Ok");

            // get user connection info
            if (wr != null) wr.Write("GetUserConnectionInfoAsObjects : ");
            object[] communicationInfo = protocolsManager.GetUserConnectionInfoAsObjects();
            if (communicationInfo.Length != 0)
            {
                if (wr != null) wr.WriteLine("Ok");
                // Connect the equipment
                if (wr != null) wr.Write("Connect : ");
                // (byte) here is an unboxing cast, so the first connection info entry must be a
                // boxed byte or an InvalidCastException is thrown; 30000 fills the slot that
                // CheckPhysicalTopology fills with Constants.TIME_OUT.
                object[] connect = protocolsManager.Connect(new object[] { (byte)communicationInfo[0], 30000 });
                if (connect != null)
                {
                    if (connect.Length != 0)
                    {
                        // The id is kept in the field because ReadParameter and the final
                        // Disconnect read it from there rather than taking it as a parameter.
                        connectionId = (string)connect[0];
                    }
                    else
                    {
                        if (wr != null) wr.WriteLine("Ko !!");
                        if (wr != null) wr.Close();
                        return false;
                    }
                }
                else
                {
                    if (wr != null) wr.WriteLine("Ko !!");
                    if (wr != null) wr.Close();
                    return false;
                }
            }
            else
            {
                // With no connection info, no connection is opened and connectionId keeps its
                // previous value; the services below then run with it.
                if (wr != null) wr.WriteLine("Ko !!");
            }


            if (wr != null) wr.WriteLine("Ok");


            // The target structure must be chosen before any Get step, because
            // UpdateInformationToProject prefixes every attribute name with this path. A topology
            // mismatch sends values to the temporary drive structure, a match to the current drive
            // structure.
            if (!this.IsTopologyMatch)
            {
                pathOfDriveIdentification = Constants.TEMP_IDENTIFICATION_PATH;
            }
            else
            {
                pathOfDriveIdentification = Constants.CURRENT_IDENTIFICATION_PATH;
            }

            bool isSetAttributeSuccess;
            if (wr != null) wr.Write("IDENTITIFICATION_SERVICEID : ");
            // The byte 1 fills the address argument described for this service in Constants. The
            // result must hold exactly 7 entries, since GetDeviceInformation reads entry 6 as the
            // list of identity objects.
            object[] identification = protocolsManager.ExecuteCommunicationService(Constants.IDENTIFICATION_SERVICE_ID, new object[] { connectionId, (byte)1, Constants.TIME_OUT });
            if (identification== null || identification.Length!=7)
            {

                if (wr != null) wr.WriteLine("Ko !!  null or length != 7 !");
                isSetAttributeSuccess = false;
            }
            else
            {
                if (wr != null) wr.WriteLine("Ok");
                
                if (wr != null) wr.Write("GetDeviceFirmware : ");
                // Firmware is read first, and each later step runs only while every earlier step
                // returned true. The first false skips the rest, but the log still prints each
                // step's label and the current result.
                isSetAttributeSuccess = GetDeviceFirmware();

                if (wr != null) wr.WriteLine(isSetAttributeSuccess);

                if (wr != null) wr.WriteLine("GetDeviceInformation : ");
                if (isSetAttributeSuccess) isSetAttributeSuccess = GetDeviceInformation(identification, wr);
                if (wr != null) wr.WriteLine("=> result : "+ isSetAttributeSuccess.ToString() );
                
                if (wr != null) wr.Write("GetControlBoardInfo : ");
                if (isSetAttributeSuccess) isSetAttributeSuccess = GetControlBoardInfo();

                if (wr != null) wr.WriteLine(isSetAttributeSuccess);

                if (wr != null) wr.Write("GetDeviceInformation : ");
                if (isSetAttributeSuccess) isSetAttributeSuccess = GetPowerBoardInfo();

                if (wr != null) wr.WriteLine(isSetAttributeSuccess);

            }

            // Disconnect
            protocolsManager.Disconnect(new object[] { connectionId, Constants.TIME_OUT });

            // The Disconnect just above runs on every path that got past the protocol and connect
            // checks, whether or not the reads succeeded.
            if (wr != null) wr.Close();

            // The result is that of the last step that ran, or false when the identification
            // result was null or not 7 entries long.
            return isSetAttributeSuccess;
        }

        /// <summary>
        /// Get ControlBoardInfo
        /// </summary>
        private bool GetControlBoardInfo()
        {
            // Builds the control board serial number from four consecutive registers, appending
            // the text of entry 1 of each two-entry read result in address order.
            bool isSetAttributeSuccess=true;

            string controlBoardSerialNumber = string.Empty;
            object[] identificationControlBoardInfoValue;

            string serialText = "";
     
            ushort[] addresses = new ushort[4] { 64898, 64899, 64900 , 64901 };
            // The loop stops at the first read that is null or not two entries long and marks
            // failure. Text from earlier reads is kept, so if the third read fails, the first two
            // readings are still written and the method returns false.
            for (ushort idx = 0; idx < addresses.Length; idx++) 
            {
                identificationControlBoardInfoValue = ReadParameter(addresses[idx]);
                if (identificationControlBoardInfoValue != null && identificationControlBoardInfoValue.Length == 2)
                {
                    serialText += identificationControlBoardInfoValue[1];
                }
                else 
                {
                    isSetAttributeSuccess = false;
                    break;
                }
            }
            // Serial text longer than 16 characters is dropped and not written to the project.
            if (serialText.Length <= 16)
            {
                controlBoardSerialNumber += serialText;
            }

            if (serialText.Length <= 16)
            {
                UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_CONTROLBOARD_SERIALNO, controlBoardSerialNumber);
            }
            return isSetAttributeSuccess;
            
        }

        /// <summary>
        /// Get PowerBoardInfo
        /// </summary>
        private bool GetPowerBoardInfo()
        {
            string powerBoardSerialNumber = string.Empty;

            bool isSetAttributeSuccess = true;
            object[] identificationPowerBoardInfoValue;
            string serialText = "";
            // Same scheme as GetControlBoardInfo with the power board register block: four reads
            // concatenated, a stop on the first bad read, and a write only if the text is at most
            // 16 characters.
            ushort[] addresses = new ushort[4] { 64402, 64403, 64404, 64405 };
            for (ushort idx = 0; idx < addresses.Length; idx++)
            {
                identificationPowerBoardInfoValue = ReadParameter(addresses[idx]);
                if (identificationPowerBoardInfoValue != null && identificationPowerBoardInfoValue.Length == 2)
                {
                    serialText += identificationPowerBoardInfoValue[1];
                }
                else
                {
                    isSetAttributeSuccess = false;
                    break;
                }
            }
            if (serialText.Length <= 16)
            {
                powerBoardSerialNumber += serialText;
            }
            
            if (serialText.Length <= 16)
            {
                UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_POWERBOARD_SERIALNO, powerBoardSerialNumber);
            }

            return isSetAttributeSuccess;
        }

        /// <summary>
        /// Get the firmware of the device
        /// </summary>
        /// <returns></returns>
        private bool GetDeviceFirmware()
        {
            // Each value here is the text of entry 1 parsed as hexadecimal; a missing read or
            // unparsable text leaves its number at 0.
            object[] firmwareInformation = ReadParameter(Constants.FE73_ADDRESS);
            uint FC8 = 0;
            uint FC7 = 0;
            string product_Version = string.Empty;
            if (firmwareInformation != null && firmwareInformation.Length > 1)
            {
                uint.TryParse(firmwareInformation[1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out FC8);
                // Integer division drops the last digit: hex text "1F" parses to 31 and becomes 3.
                FC8 = FC8/10;
            }

            firmwareInformation = ReadParameter(Constants.FE72_ADDRESS);
            if (firmwareInformation != null && firmwareInformation.Length > 1)
            {
                uint.TryParse(firmwareInformation[1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out FC7);
            }

            // Only this third read decides the result. If it fails, the method returns false and
            // writes nothing, even when the first two reads succeeded.
            firmwareInformation = ReadParameter(Constants.FE08_ADDRESS);
            if (firmwareInformation != null && firmwareInformation.Length > 1)
            {
                uint firmwareVersion = 0;
                uint.TryParse(firmwareInformation[1].ToString(), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out firmwareVersion);
                // The version is (value − 100) / 20 + 1 in double arithmetic, written with a dot
                // separator: text "BE" parses to 190, giving (190 − 100) / 20 + 1 = 5.5.
                product_Version = ((firmwareVersion - 100d) / 20 + 1).ToString(CultureInfo.InvariantCulture);

                if (!string.IsNullOrEmpty(product_Version))
                {
                    // With version 5.5 and FC8 equal to 3, this gives "V5.5IEXX" for the firmware
                    // attribute and "V5.5IE3" for both the power board version and the displayed
                    // firmware.
                    string firmwareAttribute = string.Format("V{0}IEXX", product_Version);
                    string displayedfirmwareAttribute = string.Format("V{0}IE{1}", product_Version, FC8.ToString());
                    UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_FIRMWARE, firmwareAttribute);
                    UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_POWERBOARD_VERSION, displayedfirmwareAttribute);
                    UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_DISPLAYED_FIRMWARE, displayedfirmwareAttribute);
                }
                // A uint's text is never empty, so this block runs whenever the third read
                // succeeded; with FC7 equal to 2 it writes "V5.5IE02".
                if (!string.IsNullOrEmpty(firmwareVersion.ToString()))
                {
                    UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_CONTROLBOARD_VERSION, "V"+ product_Version+ "IE0"+FC7.ToString());
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Read the parameter of the address
        /// </summary>
        /// <param name="address">vaule of the address</param>
        /// <returns>value of reading</returns>
        protected object[] ReadParameter(ushort address)
        {
            // Reads one parameter through the READ_PARAMETER service on the connection held in
            // connectionId, so it only works between Connect and Disconnect. Callers treat a
            // non-null two-entry result as success and take the value from entry 1.
            return protocolsManager.ExecuteCommunicationService("READ_PARAMETER", new object[] 
                    { 
                        connectionId,
                        address, 
                        1, 
                        Constants.TIME_OUT 
                    });
        }

        /// <summary>
        /// Gets the device information
        /// </summary>
        /// <param name="identification">The object[] identification
        ///     identification[0] => Drive Reference 
        ///     identification[1] => Drive VSC
        ///     identification[2] => Product Commercial Reference
        ///     identification[3] => Nameplate Label Version
        ///     identification[4] => Command Version
        ///     identification[5] => Modbus Address
        ///     identification[6] => List(of string[]):
        ///             item.string[0]: objId: VendorName:3 deviceReference:5..
        ///             item.string[1]: value
        /// </param>
        private bool GetDeviceInformation(object[] identification, StreamWriter wr)
        {
            // Entry 6 is cast to a list of string pairs; another type throws InvalidCastException.
            // A list with fewer than two items throws when the reference and vendor are read
            // below.
            List<string[]> identificationValue = (List<string[]>)identification[6];
            string productSerialNumber = string.Empty;

            bool isSetAttributeSuccess = true;
            // read Serial numer  
            object[] identificationProductSerial;
            string deviceReference = identificationValue[1][1];
            string vendorName = identificationValue[0][1];

            string serialText="";
            // Product serial number registers, read with the same four-step concatenation and
            // stop-on-first-failure rule as the board serial numbers.
            ushort[] addresses = new ushort[4] {64904, 64905, 64906 , 64907 };
            for (ushort idx = 0; idx < addresses.Length; idx++) 
            {
                identificationProductSerial = ReadParameter(addresses[idx]);
                if (identificationProductSerial != null && identificationProductSerial.Length == 2)
                {
                    serialText += identificationProductSerial[1];
                }
                else 
                {
                    isSetAttributeSuccess = false;
                    break;
                }
            }
            if (serialText.Length <= 16)
            {
                productSerialNumber+=serialText;
            }



            
            // Update Serial numer (productSerialNumber).
            if (wr != null) wr.WriteLine("  Serial number : " + productSerialNumber);
            // Serial text over 16 characters is logged as an error and not written, yet the method
            // still returns true if all four reads succeeded.
            if (serialText.Length <= 16)
            {
                UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_PRODUCT_SERIALNO, productSerialNumber);
            }
            else
            {
                if (wr != null) wr.WriteLine("  Error, serial number length should be less or egal than 16  !!!!");
            }

            // Update Reference (deviceReference).
            UpdateInformationToProject(Constants.ATTRIBUTE_DRIVE_REFERENCE, deviceReference);
            if (wr != null) wr.WriteLine("  deviceReference : " + deviceReference);

            // Update Vendor Name (vendorName).
            UpdateInformationToProject(Constants.ATTRIBUTE_VENDOR_NAME, vendorName);
            if (wr != null) wr.WriteLine("  vendorName : " + vendorName);


            // Reference and vendor name are written whatever happened with the serial number; only
            // the serial reads set the return value.
            return isSetAttributeSuccess;
            }


        

        /// <summary>
        /// Update information to project
        /// </summary>
        /// <param name="attributeName">attributeName</param>
        /// <param name="value">value</param>
        private void UpdateInformationToProject(string attributeName, object value)
        {
            // The full path is the identification path chosen in UpdateTopologyData followed by
            // the attribute name, e.g. CURRENT_IDENTIFICATION_PATH plus "ATB#Drive_Reference".
            // When no attribute exists at that path, the value is dropped without error.
            IAttribute attribute = parametersManager.GetAttribute(pathOfDriveIdentification + attributeName);
            if (attribute != null)
            {
                attribute.ChangeFrom(this, value);
            }
        }
    }

    /// <summary>
    /// Checks that the connected drive reports a reference starting with ATV212 and returns a
    /// one-entry array holding the outcome; each false outcome also raises a critical error
    /// notification.
    /// </summary>
    [DefaultService(true)]        
    class CheckPhysicalReference : SynchronousService
    {
        //Sevice ID of the CheckPhysicalReference
        private const string SERVICE_ID = "CheckPhysicalReference";
        private const string PRODUCT_NAME = "ATV212";
        private readonly SystemDeviceBrick systemDevice;
        private string connectionId;

        public CheckPhysicalReference(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            systemDevice = (SystemDeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Null connection info is treated as a lost connection, while an empty array skips
            // Connect and reuses whatever connectionId the field already holds.
            object[] userConnectionInfo = systemDevice.protocolsManager.GetUserConnectionInfoAsObjects();
            bool referenceIsMatch = false;
            string physicalReference = null;

            if (userConnectionInfo == null)
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, "Connection Lost");
                return new object[] { false };   
            }
            if (userConnectionInfo.Length != 0)
            {
                object[] connect = systemDevice.protocolsManager.Connect(new object[] { (byte)userConnectionInfo[0],30000 });
                if (connect == null || connect.Length == 0)
                {
                    kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, "Connection Lost");
                    return new object[] { false };
                }
                connectionId = (string)connect[0];
            }
            object[] identification = systemDevice.protocolsManager.ExecuteCommunicationService(Constants.IDENTIFICATION_SERVICE_ID, new object[] { connectionId, (byte)1, Constants.TIME_OUT });
            // A null identification result closes the connection before returning false, so no
            // connection is left open on this path.
            if (identification == null)
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, "Connection Lost");
                systemDevice.protocolsManager.Disconnect(new object[] { connectionId, Constants.TIME_OUT });
                return new object[] { false };
            }

            if (identification != null && identification.Length == 7)
            {
                // Entry 1 of the list in item 6 holds the reference; a result of another length
                // gives no reference, so it counts as a mismatch.
                physicalReference = ((List<string[]>)identification[6])[1][1];
            }

            // A null reference here comes from a result that isn't 7 entries long and is reported
            // as a device mismatch, like any reference with another prefix.
            if (physicalReference != null && physicalReference.StartsWith(PRODUCT_NAME))
            {
                referenceIsMatch = true;
            }
            else
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, Properties.Resources.Message_DeviceMismatch);
            }
            // The connection is closed on both match and mismatch before the result is returned.
            systemDevice.protocolsManager.Disconnect(new object[] { connectionId, Constants.TIME_OUT });
            return new object[] { referenceIsMatch };
        }

    }
       
    /// <summary>
    /// Compares the reference reported by the drive with the reference stored in the project, but
    /// only when the system device has sub-devices. It returns { status, hasSubDevices }.
    /// </summary>
    [DefaultService(true)]
    class CheckPhysicalTopology : SynchronousService
    {
        private readonly SystemDeviceBrick systemDevice;
        private string connectionId;

        //Sevice ID of the CheckPhysicalTopology
        private const string SERVICE_ID = "CheckPhysicalTopology";

        private List<string> topologyPaths = null;
        private string driveReference;
        private string projectReference;

        public CheckPhysicalTopology(IDeviceBrick serviceOwner)
            : base(SERVICE_ID, serviceOwner)
        {
            systemDevice = (SystemDeviceBrick)serviceOwner;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            bool checkStatus = false;
            bool isSubdevice = false;
            topologyPaths = new List<string>();
            // Without sub-devices the check is skipped, with no communication, and reported as
            // passed with the second entry false.
            if (systemDevice.SubDevices.Count != 0)
            {
                isSubdevice = true;
                checkStatus = CompareDriveToDeviceTopo();
            }
            else
            {
                return new object[] { true, false };
            }
            // A failed comparison, including one caused by a connection error, raises the
            // device-mismatch error here.
            if (!checkStatus)
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, ATV212SystemServices.Properties.Resources.Message_DeviceMismatch);
            }
            return new object[] { checkStatus, isSubdevice };
        }

        /// <summary>
        /// Compare the drive in Ident run to the device that was selected by user
        /// </summary>
        /// <returns></returns>
        private bool CompareDriveToDeviceTopo()
        {
            bool ret = false;
            driveReference = null;
            // Connect stores and returns the connection id. When it is null, driveReference stays
            // null, a connection error is raised, and the method returns false.
            connectionId = Connect();
            if (connectionId != null)
            {
                // The finally block closes the connection on every exit from the try, including
                // the early return for a result that isn't 7 entries long and any cast exception.
                try
                {
                    object[] identification = systemDevice.protocolsManager.ExecuteCommunicationService(Constants.IDENTIFICATION_SERVICE_ID, new object[] { connectionId, (byte)1, Constants.TIME_OUT });
                    if (identification != null)
                    {
                        //identification[6] is the complete product reference returned by the drive
                        if (identification.Length != 7)
                        {
                            return false;
                        }

                        string[] productRef = ((List<string[]>)identification[6])[1];
                        driveReference = productRef[1];
                    }
                }
                finally
                {
                    Disconnect();
                }
            }
            else
            {
                kernel.ServicesManager.NotifyError(ErrorLevel.CRITICAL, ATV212SystemServices.Properties.Resources.Message_ConnectionError);
            }

            projectReference = GetProjectReference();
            // The match is by containment in either direction, so project reference "ABC12"
            // matches drive reference "ABC12X" and the reverse; the project reference is read even
            // when the drive gave nothing.
            if (driveReference != null && (projectReference.Contains(driveReference) || driveReference.Contains(projectReference)))
            {
                ret = true;
            }

            return ret;
        }


        /// <summary>
        /// Get the product reference entered by user
        /// </summary>
        /// <returns>the reference entered by user</returns>
        private string GetProjectReference()
        {
            // The reference comes from the current drive structure, not the temporary one that
            // ATV212UpdateFromPhysical fills on a topology mismatch.
            return systemDevice.ParametersManager.GetAttribute(Constants.ATTRIBUTE_CURRENT_REFERENCE).AsString();
        }
        /// <summary>
        /// Disconects ounce done
        /// </summary>
        private void Disconnect()
        {
            // connectionId is cleared only when Disconnect returns a non-null result, so after a
            // failed disconnect the id stays in the field.
            if (systemDevice != null && connectionId != null && systemDevice.protocolsManager.Disconnect(new object[] { connectionId, Constants.TIME_OUT }) != null)
            {
                connectionId = null;
            }
        }

        /// <summary>
        /// Connects to the drive
        /// </summary>
        /// <returns></returns>
        private string Connect()
        {
            if (systemDevice != null)
            {
                object[] connect;
                // On Modbus serial line, the first user connection info entry is passed to Connect
                // as a byte; on any other protocol the fixed byte 248 is passed instead.
                if (systemDevice.protocolsManager.GetWorkingPhysicalProtocol() == Constants.MODBUS_SL_ID)
                {
                    object[] communicationInfo = systemDevice.protocolsManager.GetUserConnectionInfoAsObjects();
                    connect = systemDevice.protocolsManager.Connect(new object[] { (byte)communicationInfo[0], Constants.TIME_OUT });
                }
                else
                {
                    connect = systemDevice.protocolsManager.Connect(new object[] { (byte)248, Constants.TIME_OUT });
                }
                if (connect != null && connect.Length != 0)
                {
                    connectionId = (string)connect[0];
                }
                else
                {
                    connectionId = null;
                }
            }
            return connectionId;
        }
    }
}
