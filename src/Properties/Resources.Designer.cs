namespace ATV212SystemServices.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to the strings of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        /// <summary>
        /// The resource manager of this class's strings.
        /// </summary>
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("ATV212SystemServices.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Culture of the lookups; null for the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The connection to the drive could not be made.
        /// </summary>
        internal static string Message_ConnectionError
        {
            get { return ResourceManager.GetString("Message_ConnectionError", Culture); }
        }

        /// <summary>
        /// The physical drive is not the drive of the project.
        /// </summary>
        internal static string Message_DeviceMismatch
        {
            get { return ResourceManager.GetString("Message_DeviceMismatch", Culture); }
        }
    }
}
