namespace ZentaNor.Client.Common.Contracts.Models
{
    using System.Linq;

    /// <summary>
    /// Data for locally cached documents that identify event source.
    /// </summary>
    public class LocalCachedDocumentInfo
    {
        /// <summary>
        /// Gets or sets the document identifier this instance related to.
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the owner of the document this instance relates to.
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the version of the document this instance relates to.
        /// </summary>
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the version label of the document this instance relates to.
        /// </summary>
        public string VersionLabel { get; set; }

        /// <summary>
        /// Gets or sets the version extension of the document this instance relates to.
        /// </summary>
        public string VersionExtension { get; set; }

        /// <summary>
        /// Gets or sets the envelope id of the document this instance relates to.
        /// </summary>
        public string EnvelopId { get; set; }

        /// <summary>
        /// Gets or sets the name the document this instance relates to.
        /// </summary>
        public string DocumentName { get; set; }

        /// <summary>
        /// Gets or sets the local file name the document this instance relates to.
        /// </summary>
        public string LocalFileName { get; set; }

        /// <summary>
        /// Gets or sets the modification date of the document this instance relates to.
        /// </summary>
        public string ModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets the dlp flag of the document this instance relates to.
        /// </summary>
        public int DlpFlag { get; set; }

        /// <summary>
        /// Gets or sets the author name of the document this instance relates to.
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the document id official version.
        /// </summary>
        public bool? IsOfficialVersion { get; set; }

        /// <summary>
        /// Gets or sets the RepositoryId of the document this instance relates to.
        /// </summary>
        public string RepositoryId { get; set; }

        /// <summary>
        /// Gets or sets the CabinetId of the document this instance relates to.
        /// </summary>
        public string CabinetId { get; set; }

        /// <summary>
        /// Gets or sets the amount of versions of the document.
        /// </summary>
        public int VersionsCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the document accessed with content server details.
        /// </summary>
        public bool ContentServerSupported { get; set; }

        /// <summary>
        /// Gets or sets the latest version of the document in the string repsresentation: #.#.#.#.
        /// </summary>
        public string LatestVersionString { get; set; }

        /// <summary>
        /// Gets or sets the Name of the applied MIP policy of the document.
        /// </summary>
        public string MipPolicyName { get; set; }

        /// <summary>
        /// Gets or sets the Amount of the MIP policy rules were applied to the document.
        /// </summary>
        public int MipRules { get; set; }

        /// <summary>
        /// Gets or sets the Checksum of the version the document.
        /// </summary>
        public string Checksum { get; set; }

        /// <summary>
        /// Gets or sets the Checkbum Algorithm of the document file.
        /// </summary>
        public string ChecksumAlgorithm { get; set; }

        /// <summary>
        /// This is a view over LatestVersionString, which stores the numbers comma-separated. For
        /// example, {1, 2, 0, 3} is stored as "1,2,0,3" and read back as {1, 2, 0, 3}. Each read
        /// returns a new array, so changing its elements does not change the stored string.
        /// </summary>
        public int[] LatestVersionLabel
        {
            get
            {
                // Null, empty and whitespace-only strings all read as null.
                if (string.IsNullOrWhiteSpace(this.LatestVersionString))
                {
                    return null;
                }

                return System.Array.ConvertAll(this.LatestVersionString.Split(','), int.Parse);
            }

            set
            {
                if (value == null)
                {
                    // Null is stored as an empty string, which the getter reads back as null, so
                    // null round-trips.
                    this.LatestVersionString = string.Empty;
                    return;
                }

                // An empty array also becomes an empty string, so it reads back as null, not as an
                // empty array.
                this.LatestVersionString = string.Join(",", value.Select((p) => p.ToString()));
            }
        }
    }
}
