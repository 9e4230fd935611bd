/*
 * Lists the languages a user can pick and stores the choice. The constructor reads whether the
 * setting may change, builds the list from a resource string, then preselects the entry matching
 * the current language code and remembers it as the initial entry. SaveSettings writes the
 * selected entry's region code back to the adapter and shows an information message only when the
 * selection differs from that initial entry.
 */
using System.Collections.Generic;
using System.Linq;
using ReactiveUI;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Interfaces.Infrastructure;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Extensions;
using ZentaNor.Client.Presentation.Properties;

namespace ZentaNor.Client.Presentation.ViewModels
{
    public class LanguageSettingsViewModel : ReactiveObject
    {
        private readonly ILocalizationSettingsAdapter localizationSettingsAdapter;
        private readonly IMessageProvider messageProvider;
        private List<LanguageInfo> languageInfos;
        private LanguageInfo selectedLanguage;
        private LanguageInfo initialiLanguageInfo;
        private bool enabled;

        public LanguageSettingsViewModel(ILocalizationSettingsAdapter localizationSettingsAdapter, IMessageProvider messageProvider)
        {
            this.localizationSettingsAdapter = localizationSettingsAdapter;
            this.messageProvider = messageProvider;
            // Changeable is read once here, so later changes on the adapter do not update Enabled.
            enabled = localizationSettingsAdapter.Changeable;
            Initialize();
        }

        public void SaveSettings()
        {
            localizationSettingsAdapter.LanguageCode = SelectedLanguage.TwoLetterISONameWithRegion;
            // The code is written to the adapter on every save, but the message appears only when
            // the choice actually changed.
            if (!SelectedLanguage.Equals(initialiLanguageInfo))
            {
                messageProvider.ShowInformation(Resources.PleaseRestartRenviDex, false);
            }

        }

        private void Initialize()
        {
            var currentCulture = localizationSettingsAdapter.LanguageCode.ToCultureName();

            // Entries are separated by '|' and each is split on ':' into name, two-letter code and
            // code with region. For example, "English:EN:en-us" becomes Name "English",
            // TwoLetterISOName "en" and TwoLetterISONameWithRegion "EN-US". Any missing part ends
            // up null.
            languageInfos = Resources.LanguageNames.Split('|')
                .Select(x =>
                            {
                                var args = x.Split(':').ToList();
                                return new LanguageInfo
                                           {
                                               Name = args.FirstOrDefault(),
                                               TwoLetterISOName = args
                                                   .Skip(1)
                                                   .FirstOrDefault()
                                                   ?.ToLowerInvariant(),
                                               TwoLetterISONameWithRegion = args.Skip(2)
                                                   .FirstOrDefault()
                                                   ?.ToUpperInvariant()
                                           };
                            })
                .ToList();

            // The culture name is upper-cased to match the upper-cased codes. If nothing matches,
            // both fields stay null. The chained assignment starts the selection and the initial
            // entry as the same instance, which SaveSettings compares against.
            selectedLanguage = initialiLanguageInfo = languageInfos.FirstOrDefault(x => x.TwoLetterISONameWithRegion.Equals(currentCulture.ToUpperInvariant()));
        }

        public LanguageInfo SelectedLanguage
        {
            get => selectedLanguage;
            set => this.RaiseAndSetIfChanged(ref selectedLanguage, value);
        }

        public IEnumerable<LanguageInfo> Languages => languageInfos;
        public bool Enabled => enabled;
    }
}
