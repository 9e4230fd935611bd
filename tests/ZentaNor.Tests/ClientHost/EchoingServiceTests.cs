using System;
using System.Linq;
using Moq;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Service;
using ZentaNor.IoC.SimpleInjector;
using ZentaNor.Tests.Import;

namespace ZentaNor.Tests.ClientHost
{
    // Job A12: WCF makes the EchoingService with its default constructor, and the service takes the host's adapters from
    // the container that the start set; the add-ins' calls then reach them. WCF's named pipes do not run under Mono here
    // (a client channel over NetNamedPipeBinding is refused), so the call goes to the service class as WCF would make it.
    [Collection(RunAlone.Name)]
    public class EchoingServiceTests
    {
        [Fact]
        public void AddInCallsReachTheHostsAdapters()
        {
            var container = new Container();
            foreach (var property in typeof(EchoingService).GetProperties().Where(p => p.PropertyType.IsInterface))
            {
                container.RegisterInstance(property.PropertyType, ((Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(property.PropertyType))).Object);
            }

            var adapter = Mock.Get(container.GetInstance<IEchoingServiceAdapter>());
            adapter.Setup(a => a.CreateUniqueBackupFileForCurrentUser("a.docx")).Returns(@"C:\backup\a (1).docx");
            var previousContainer = InjectionContainer.Current;
            InjectionContainer.Current = new SimpleInjectorWrapper(container);
            try
            {
                var service = new EchoingService();

                Assert.Equal(@"C:\backup\a (1).docx", service.CreateUniqueBackupFileForCurrentUser("a.docx"));
                service.SetDontShowStampConflictDialog(true);
                adapter.Verify(a => a.SetDontShowStampConflictDialog(true));
            }
            finally
            {
                InjectionContainer.Current = previousContainer;
            }
        }
    }
}
