/*
 * Holds a fixed product version string that GenerateToken reads and logs at the start of every
 * run.
 */
namespace melleLor
{
    /// <summary>
    /// Holds the product version.
    /// </summary>
    internal class Version
    {
        /// <summary>
        /// the entire ezPIV26 package version.
        /// </summary>
        private string prodVersion = "2.4.12";

        /// <summary>
        /// Initializes a new instance of the <see cref="Version"/> class.
        /// </summary>
        public Version()
        {
        }

        /// <summary>
        /// Gets the ProdVersion for this release set (entire ezPIV26 client package).
        /// </summary>
        /// <value>
        /// The prodVersion.
        /// </value>
        public string ProdVersion
        {
            get
            {
                // Returns the value set by the field initializer; nothing in this class changes
                // it. Inside namespace melleLor, the name Version binds to this class ahead of
                // System.Version even with using System in scope.
                return this.prodVersion;
            }
        }
    }
}
