/*
 * Holds the language code and a read-only flag that says whether it can be changed.
 */
namespace ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure
{
    public interface ILocalizationSettingsAdapter
    {
        string LanguageCode { get; set; }
        bool Changeable { get; }
    }
}
