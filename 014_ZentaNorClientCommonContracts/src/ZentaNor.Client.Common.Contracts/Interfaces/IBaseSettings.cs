#pragma warning disable CA1040
namespace ZentaNor.Client.Common.Contracts.Interfaces
{
	/// <summary>
	/// Base interface for all configuration settings.
	/// </summary>
    public interface IBaseSettings
    {
        /// <summary>
        /// Settings are addressed by a name string, so a misspelt name is not caught at compile
        /// time.
        /// </summary>
        bool IsReadOnlySettings(string settingName);
        object GetDefaultValue(string settingName);
        void Reload();
        void Save();
    }


}
#pragma warning restore
