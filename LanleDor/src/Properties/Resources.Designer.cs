namespace LanleDor.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// A strongly-typed resource class for the LanleDor assembly's resources.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("LanleDor.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The days before expiry at which the user is warned, one a line.
        /// </summary>
        internal static string licensewarnings
        {
            get { return ResourceManager.GetString("licensewarnings", Culture); }
        }
    }
}
