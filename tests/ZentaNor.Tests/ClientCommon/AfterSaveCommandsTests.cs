/*
 * Runs after-save command chains against a real container with fake collaborators. The faked save
 * manager records each saved file name in done, or throws for failingDocument, so each test can
 * read which commands ran and in what order. The check-in test builds its executor by hand with an
 * adapter that always throws, and records what the check-in result is told.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.COM;
using ZentaNor.Client.COM.Interfaces;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Tests.ClientCommon
{
    // Job A4: after a document is saved, the after-save commands run through the executors that CommandMapping names,
    // the command's OnSuccess after it, its OnFail when it fails.
    public class AfterSaveCommandsTests
    {
        /// <summary>
        /// Records saved file names in the order their saves ran.
        /// </summary>
        private readonly List<string> done = new List<string>();
        private readonly IInjectionContainer container = ContainerFactory.CreateContainer();
        private readonly CommandExecutorHelper executorHelper;
        /// <summary>
        /// This is null by default, so no save fails unless a test sets it.
        /// </summary>
        private string failingDocument;

        // The add-in's registrations of the after-save commands (DocumentAddInModule), with the Office application faked.
        private class AfterSaveModule : BaseSimpleInjectorModule
        {
            private readonly AfterSaveCommandsTests test;

            public AfterSaveModule(AfterSaveCommandsTests test) : base(new SimpleInjectorRegistrationFactory()) => this.test = test;

            public override ICollection<IRegistration> GetRegistrations()
            {
                // Any call on the application returns a fake document whose FileName is that
                // call's first argument; every other document member answers null.
                var application = new Fake<IMultiDocumentApplication>(call =>
                    new Fake<IDocument>(documentCall => documentCall.Method.Name == "get_FileName" ? call.Arguments[0] : null).Object);
                // The test's own executor helper is registered as the instance, so executors
                // resolved from the container use its CommandMapping. Every call on the save
                // manager is routed to Save with the document's file name.
                return new List<IRegistration>
                {
                    RegistrationsFactory.InstanceRegistration(test.executorHelper, Lifestyle.Singleton),
                    RegistrationsFactory.TypeRegistration<SaveDocumentCommand>(Lifestyle.Transient),
                    RegistrationsFactory.InstanceRegistration(application.Object),
                    RegistrationsFactory.InstanceRegistration(new Fake<IDocumentSaveProcessesManager>(call =>
                        test.Save(((IDocument)call.Arguments[0]).FileName)).Object),
                    RegistrationsFactory.InstanceRegistration<IExceptionLogger>(
                        new ExceptionLogger(null, new EventStream(), new Fake<IEnvironmentHelper>().Object)),
                };
            }
        }

        public AfterSaveCommandsTests()
        {
            // BaseAfterSaveCommand maps to EmptyCommandExecutor. The first test relies on that
            // link passing on to its OnSuccess.
            executorHelper = new CommandExecutorHelper(container)
            {
                CommandMapping = new Dictionary<Type, Type>
                {
                    { typeof(SaveDocumentCommand), typeof(SaveDocumentCommandExecutor) },
                    { typeof(BaseAfterSaveCommand), typeof(EmptyCommandExecutor) },
                }
            };
            // The module is added after executorHelper is assigned, since its registrations read
            // test.executorHelper.
            container.AddModule(new AfterSaveModule(this));
        }

        /// <summary>
        /// This returns null to serve as the fake's answer. For a failing document it throws before
        /// recording, so done holds only successful saves.
        /// </summary>
        private object Save(string fileName)
        {
            if (fileName == failingDocument)
            {
                throw new InvalidOperationException(fileName + " is read-only");
            }

            done.Add(fileName);
            return null;
        }

        [Fact]
        public void TheSaveRunsFirstAndTheCommandsOnSuccessAfterIt()
        {
            // Trace: Memo.docx is saved, then the base command runs its OnSuccess, which saves
            // Memo copy.docx. OnFail is skipped, so never.docx never appears.
            var command = new SaveDocumentCommand
            {
                FullFileName = "Memo.docx",
                OnSuccess = new BaseAfterSaveCommand { OnSuccess = new SaveDocumentCommand { FullFileName = "Memo copy.docx" } },
                OnFail = new SaveDocumentCommand { FullFileName = "never.docx" }
            };

            Assert.True(executorHelper.GetExecutor(command).Execute());

            Assert.Equal(new[] { "Memo.docx", "Memo copy.docx" }, done);
        }

        [Fact]
        public void AFailingSaveRunsTheOnFailCommandInstead()
        {
            // Saving Memo.docx throws, so nothing is recorded and OnFail saves Memo backup.docx.
            // Execute still answers false even though the OnFail save succeeded.
            failingDocument = "Memo.docx";
            var command = new SaveDocumentCommand
            {
                FullFileName = "Memo.docx",
                OnSuccess = new SaveDocumentCommand { FullFileName = "never.docx" },
                OnFail = new SaveDocumentCommand { FullFileName = "Memo backup.docx" }
            };

            Assert.False(executorHelper.GetExecutor(command).Execute());

            Assert.Equal(new[] { "Memo backup.docx" }, done);
        }

        [Fact]
        public void ACheckInThatFailsIsNotReportedAsSucceeded()
        {
            // Collects each result that the check-in result is given.
            var results = new List<ExtensibilityResult>();
            var checkInResult = new Fake<ICheckInResult>(call =>
            {
                results.Add((ExtensibilityResult)call.Arguments[0]);
                return null;
            });
            var command = new ApiCheckinDocumentCommand(new DocumentEchoInfo { LocalFileName = "Memo.docx" }, new PopulateApiSaveResultData { CheckInResult = checkInResult.Object });
            // The executor is built directly rather than through the helper. Its adapter throws on
            // every call, which makes the check-in fail.
            var executor = new ApiCheckinDocumentCommandExecutor(command, executorHelper, null)
            {
                Adapter = new Fake<IEchoingServiceAdapter>(call => throw new InvalidOperationException("Memo.docx could not be checked in")).Object,
                ExceptionLogger = container.Resolve<IExceptionLogger>(),
            };

            Assert.False(executor.Execute());

            // Exactly one result is reported, and it is SaveFailed.
            Assert.Equal(ExtensibilityResult.SaveFailed, Assert.Single(results));
        }
    }
}
