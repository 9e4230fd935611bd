/*
 * Exposes the application's display version for binding; AppDisplayVersion asks the injected
 * provider on every read, so nothing is cached here.
 */
using ZentaNor.SyncClient.Common.Infrastructure.AbstractEntity;

namespace ZentaNor.SyncClient.ViewModels
{
    public class AboutViewModel
    {
        private readonly IAppDisplayVersionProvider appDisplayVersionProvider;

        public AboutViewModel(IAppDisplayVersionProvider appDisplayVersionProvider)
        {
            this.appDisplayVersionProvider = appDisplayVersionProvider;
        }
        
        public string AppDisplayVersion => appDisplayVersionProvider.GetAppDisplayVersion();
    }
}
