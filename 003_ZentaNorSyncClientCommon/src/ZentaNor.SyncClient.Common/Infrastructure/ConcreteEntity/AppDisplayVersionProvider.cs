using ZentaNor.Client.BusinessLogic;
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.Common.Infrastructure.ConcreteEntity
{
    public class AppDisplayVersionProvider : IAppDisplayVersionProvider
    {
        private const string AppDisplayVersionFormat = "{0}.{1}.{2} ({3})";

        private const char AppVersionSeparator = '.';

        private readonly IAssemblyVersionProvider assemblyVersionProvider;

        public AppDisplayVersionProvider(IAssemblyVersionProvider assemblyVersionProvider)
        {
            this.assemblyVersionProvider = assemblyVersionProvider;
        }

        public string GetAppDisplayVersion()
        {
            // The string array binds as the params argument list. A version with fewer than four
            // parts makes string.Format throw FormatException, and parts after the fourth are
            // ignored.
            return string.Format(
                AppDisplayVersionFormat,
                GetAppVersionParts());
        }


        private string[] GetAppVersionParts()
        {
            return assemblyVersionProvider.GetAssemblyVersion().Split(AppVersionSeparator);
        }
    }
}
