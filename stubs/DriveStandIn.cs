// Stand-in for the protocols manager and for the drive on its serial line: one drive read from a drive file
// (default stubs/Drive.xml) that gives the link (protocol id, the user's address), the drive's address, its
// identity and its registers. It answers the identification and the register reads on an open connection.
// No device is reached. See shared/DESIGN.md and README.md.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DD.SysDev.Protocol
{
    /// <summary>
    /// The protocols manager and the drive, from a drive file.
    /// </summary>
    public class DriveStandIn : IProtocolsManager
    {
        private readonly string protocol;
        private readonly byte userAddress;
        private readonly byte driveAddress;
        private readonly string[] identity;
        private readonly List<string[]> objects;
        private readonly Dictionary<ushort, string> registers;
        private readonly HashSet<string> openConnections = new HashSet<string>();
        private int connectionCount;

        /// <summary>
        /// Reads the drive file.
        /// </summary>
        public DriveStandIn(string driveFile)
        {
            XElement drive = XDocument.Load(driveFile).Root;
            XElement link = drive.Element("Link");
            XElement identification = drive.Element("Identity");
            protocol = (string)link.Attribute("Protocol");
            userAddress = (byte)(int)link.Attribute("UserAddress");
            driveAddress = (byte)(int)drive.Attribute("Address");
            string reference = (string)identification.Attribute("Reference");
            identity = new[] { reference, (string)identification.Attribute("Vsc") ?? string.Empty, reference, (string)identification.Attribute("NameplateLabelVersion") ?? string.Empty, (string)identification.Attribute("CommandVersion") ?? string.Empty };
            objects = new List<string[]> { new[] { "3", (string)identification.Attribute("Vendor") }, new[] { "5", reference } };
            registers = drive.Elements("Register").ToDictionary(
                register => ushort.Parse((string)register.Attribute("Address"), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture),
                register => ((string)register.Attribute("Value")).ToUpperInvariant().PadLeft(4, '0'));
        }

        /// <inheritdoc/>
        public string GetWorkingPhysicalProtocol()
        {
            return protocol;
        }

        /// <inheritdoc/>
        public object[] GetUserConnectionInfoAsObjects()
        {
            return new object[] { userAddress };
        }

        /// <summary>
        /// Connects when the address is the drive's: { address, timeout } gives { connectionId }, else null.
        /// </summary>
        public object[] Connect(object[] arguments)
        {
            if ((byte)arguments[0] != driveAddress)
            {
                return null;
            }
            string connectionId = "connection-" + (++connectionCount).ToString(CultureInfo.InvariantCulture);
            openConnections.Add(connectionId);
            return new object[] { connectionId };
        }

        /// <inheritdoc/>
        public object[] Disconnect(object[] arguments)
        {
            return arguments[0] != null && openConnections.Remove((string)arguments[0]) ? new object[] { true } : null;
        }

        /// <summary>
        /// ZALLANEX_IDENTIFICATION { connectionId, address, timeout }: reference, VSC, commercial reference,
        /// nameplate label version, command version, the drive's address, and the objects { id, value }
        /// (3: vendor, 5: reference). READ_PARAMETER { connectionId, address, count, timeout }: { address,
        /// value as 4 upper-case hex digits }, null for a register the drive lacks. Null on a closed connection.
        /// </summary>
        public object[] ExecuteCommunicationService(string serviceId, object[] arguments)
        {
            if (arguments[0] == null || !openConnections.Contains((string)arguments[0]))
            {
                return null;
            }
            if (serviceId == "ZALLANEX_IDENTIFICATION")
            {
                return new object[] { identity[0], identity[1], identity[2], identity[3], identity[4], driveAddress, objects };
            }
            string value;
            if (serviceId == "READ_PARAMETER" && registers.TryGetValue((ushort)arguments[1], out value))
            {
                return new object[] { arguments[1], value };
            }
            return null;
        }
    }
}
