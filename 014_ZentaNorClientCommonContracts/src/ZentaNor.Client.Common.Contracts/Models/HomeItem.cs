namespace ZentaNor.Client.Common.Contracts.Models
{
    /// <summary>
    /// Item definition on home page.
    /// </summary>
    public class HomeItem
    {
        /// <summary>
        /// Gets or sets internal document identifier.
        /// </summary>
        public string EnvId { get; set; }
    }
}
