using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Moq;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.Contracts.Infrastructure;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.COM.States;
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
            // Every interface-typed public property of EchoingService gets a Moq mock, so the
            // container can fill all of them. The mocks are made by reflection because the types
            // are known only at run time.
            foreach (var property in typeof(EchoingService).GetProperties().Where(p => p.PropertyType.IsInterface))
            {
                container.RegisterInstance(property.PropertyType, ((Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(property.PropertyType))).Object);
            }

            // Mock.Get recovers the mock behind the registered instance, so it can be set up after
            // registration.
            var adapter = Mock.Get(container.GetInstance<IEchoingServiceAdapter>());
            adapter.Setup(a => a.CreateUniqueBackupFileForCurrentUser("a.docx")).Returns(@"C:\backup\a (1).docx");
            // InjectionContainer.Current is static. It is swapped for this test only and put back
            // in finally, so later tests see their own container.
            var previousContainer = InjectionContainer.Current;
            InjectionContainer.Current = new SimpleInjectorWrapper(container);
            try
            {
                // The service is made only after the swap, since its default constructor takes its
                // adapters from the current container.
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

        // The echo info of an official version that the service hands to an add-in, written and read as WCF's data contract
        // serializer does over the pipe, still says it is the official version.
        [Fact]
        public void EchoInfoReachesTheAddInWithItsOfficialVersionFlag()
        {
            var container = new Container();
            foreach (var property in typeof(EchoingService).GetProperties().Where(p => p.PropertyType.IsInterface))
            {
                container.RegisterInstance(property.PropertyType, ((Mock)Activator.CreateInstance(typeof(Mock<>).MakeGenericType(property.PropertyType))).Object);
            }

            Mock.Get(container.GetInstance<IEchoingServiceAdapter>()).Setup(a => a.GetDocumentEchoInfo("a.docx"))
                .Returns(new DocumentEchoInfo { Id = "4812-0001", Version = 2, State = EchoingFileState.View, IsOfficialVersion = true });
            var previousContainer = InjectionContainer.Current;
            InjectionContainer.Current = new SimpleInjectorWrapper(container);
            try
            {
                // One serializer writes and reads, as the two ends of the pipe would. A flag not
                // carried by the data contract would read back false.
                var serializer = new DataContractSerializer(typeof(DocumentEchoInfo));
                using (var pipe = new MemoryStream())
                {
                    serializer.WriteObject(pipe, new EchoingService().GetDocumentEchoInfo("a.docx"));
                    // Rewound so that the read starts at the written object.
                    pipe.Position = 0;

                    Assert.True(((DocumentEchoInfo)serializer.ReadObject(pipe)).IsOfficialVersion);
                }
            }
            finally
            {
                InjectionContainer.Current = previousContainer;
            }
        }
    }
}
