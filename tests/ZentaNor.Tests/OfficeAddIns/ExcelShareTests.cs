using System;
using System.Collections.Generic;
using System.Reflection.Emit;
using System.Reactive;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Moq;
using Xunit;
using ZentaNor.Client.AddIn;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.ExcelAddIn;
using ZentaNor.Tests.Import;

namespace ZentaNor.Tests.OfficeAddIns
{
    // Job B7: Excel's Share (Send as attachment) of a ZentaNor workbook is taken by the Excel add-in, which hands a copy of the
    // workbook with its echo info to the client, which writes the e-mail with the copy attached.
    [Collection(RunAlone.Name)]
    public class ExcelShareTests
    {
        [Fact]
        public void Sharing_a_ZentaNor_workbook_asks_the_client_for_an_e_mail_with_a_copy_of_it()
        {
            AddInTestHost.Start();
            var calls = new List<string>();
            // The workbook and the application share one list, so the SaveCopyAs of the share can
            // be found in it.
            var application = new ExcelDocumentTests.FakeApplication(calls) { ActiveWorkbook = new ExcelDocumentTests.FakeWorkbook(calls) };
            // The ThisAddIn is built through Activator with a null first argument and the test's
            // host services.
            var thisAddIn = (ThisAddIn)Activator.CreateInstance(typeof(ThisAddIn), null, new WordSaveTests.HostServices(application));
            ((IEntryPoint)thisAddIn).Initialize();

            var echoInfo = new DocumentEchoInfo { Id = "4821-7733-0009", LocalFileName = "/docs/Budget.xlsx" };
            var adapter = new Mock<IEchoingServiceAdapter>();
            adapter.Setup(a => a.GetDocumentEchoInfo("/docs/Budget.xlsx")).Returns(echoInfo);
            string attached = null;
            // Keeps the path the client is handed, to compare it with the copy written.
            adapter.Setup(a => a.CreateEmailWithDownloadedDocument(It.IsAny<string>(), echoInfo)).Callback<string, DocumentEchoInfo>((path, _) => attached = path);
            var settings = new Mock<IAttachMatchSettings>();
            // With this setting off, the add-in does not take Excel's share.
            settings.Setup(s => s.InterceptExcelShareAction).Returns(true);
            var addIn = new ExcelAddIn(thisAddIn, adapter.Object, new ClientCore.RecordingExceptionLogger(), null, null, Mock.Of<INotificationAdapter>(),
                Mock.Of<IOfflineModeManager>(), new EventStream(), null, Mock.Of<INdFileExplorerAdapter>(), Mock.Of<IProcessesHelper>(),
                Mock.Of<IInternetConnectionAdapter>(), null, null, Mock.Of<ITaskFactoryHelper>(), Mock.Of<IEnvironmentHelper>(), null,
                Mock.Of<ISplunkEventsPublisher>(), null, null, null, null, null, settings.Object, Mock.Of<IPlatformConnectionStateProvider>(),
                null, null, null);

            // The add-in takes the share from Excel and makes its base's call on a task, which shows a WPF message box if it fails;
            // Mono cannot compile that task, so its base call (not the add-in's override) is made here.
            Assert.True(addIn.SendCurrentDocumentAsAttachment());
            // The owner type lets the method call ExcelAddIn's inherited member.
            var baseCall = new DynamicMethod("BaseCall", typeof(bool), new[] { typeof(ExcelAddIn) }, typeof(ExcelAddIn));
            var code = baseCall.GetILGenerator();
            code.Emit(OpCodes.Ldarg_0);
            // OpCodes.Call, not Callvirt, runs the base implementation and never ExcelAddIn's
            // override, the same as a base call in C#.
            code.Emit(OpCodes.Call, typeof(DocumentApplicationAddInBase).GetMethod(nameof(DocumentApplicationAddInBase.SendCurrentDocumentAsAttachment)));
            code.Emit(OpCodes.Ret);
            var share = (Func<ExcelAddIn, bool>)baseCall.CreateDelegate(typeof(Func<ExcelAddIn, bool>));
            Assert.True(share(addIn));

            // The copy keeps the workbook's extension.
            Assert.EndsWith(".xlsx", attached);
            // The file attached is the one the workbook saved its copy to.
            Assert.Contains($"SaveCopyAs({attached})", calls);

            // A workbook that is not ZentaNor's is not shared.
            adapter.Setup(a => a.GetDocumentEchoInfo("/docs/Budget.xlsx")).Returns((DocumentEchoInfo)null);
            // Without echo info the base call declines and returns false.
            Assert.False(share(addIn));
        }
    }
}
