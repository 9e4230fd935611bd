/*
 * Adds two read-write bool display flags to IBaseSettings.
 */
namespace ZentaNor.Client.Common.Interfaces
{
    public interface IVisualSettings : IBaseSettings
    {
        bool ShowExtOutlookFeatures { get; set; }

        bool ShowCompareDocuments { get; set; }
    }
}
