namespace ZentaNor.Client.Common.Interfaces
{
    public interface IBaseSettings
    {
        /// <summary>
        /// Indicates whether setting is readonly. If value could be changed - false.
        /// </summary>
        /// <param name="settingName">Setting name</param>
        bool IsReadOnlySettings(string settingName);

        /// <summary>
        /// Gets default value. In case if value set - return value.
        /// </summary>
        object GetDefaultValue(string settingName);

        /// <summary>
        /// Reload and Save return nothing, so a caller cannot tell from the result whether anything
        /// was read or written.
        /// </summary>
        void Reload();

        void Save();
    }
}
