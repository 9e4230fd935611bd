using ZentaNor.Rest.Contracts.Models.V2;

namespace ZentaNor.Client.Presentation.Infrastructure
{
    /// <summary>
    /// The document version a user confirmed to take (its number, label, extension and whether it is the official one).
    /// </summary>
    public class VersionData
    {
        public Version VersionInfo { get; set; }
    }
}
