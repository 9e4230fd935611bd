using System;
using System.Collections.Generic;
using System.Reactive;
using SimpleInjector;
using Xunit;
using ZentaNor.Client.Common.AfterSaveCommands;
using ZentaNor.Client.Common.AfterSaveCommands.Executor;
using ZentaNor.Client.Common.Contracts.AfterSaveCommands.Model;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Infrastructure;
using ZentaNor.IoC.Interfaces;
using ZentaNor.IoC.SimpleInjector;

namespace ZentaNor.Tests.ClientCommon
{
    // Job A4: after a document is saved, the after-save commands run through the executors that CommandMapping names,
    // the command's OnSuccess after it, its OnFail when it fails.
    public class AfterSaveCommandsTests
    {
        private readonly List<string> done = new List<string>();
        private readonly IInjectionContainer container = ContainerFactory.CreateContainer();
        private readonly CommandExecutorHelper executorHelper;
        private bool saveFails;

        // The add-in's registrations of the after-save commands (DocumentAddInModule), with the Office application and the message boxes faked.
        private class AfterSaveModule : BaseSimpleInjectorModule
        {
            private readonly AfterSaveCommandsTests test;

            public AfterSaveModule(AfterSaveCommandsTests test) : base(new SimpleInjectorRegistrationFactory()) => this.test = test;

            public override ICollection<IRegistration> GetRegistrations()
            {
                var document = new Fake<IDocument>(call => call.Method.Name == "get_FileName" ? "Memo.docx" : null).Object;
                var messageProvider = new Fake<IMessageProvider>(call => test.Done("message: " + call.Arguments[0])).Object;
                return new List<IRegistration>
                {
                    RegistrationsFactory.InstanceRegistration(test.executorHelper, Lifestyle.Singleton),
                    RegistrationsFactory.TypeRegistration<SaveDocumentCommand>(Lifestyle.Transient),
                    RegistrationsFactory.TypeRegistration<ShowUnofficialCreatedCommand>(Lifestyle.Transient),
                    RegistrationsFactory.InstanceRegistration(new Fake<IMultiDocumentApplication>(call => document).Object),
                    RegistrationsFactory.InstanceRegistration(new Fake<IDocumentSaveProcessesManager>(call =>
                        test.saveFails ? throw new InvalidOperationException("read-only") : test.Done("saved: " + ((IDocument)call.Arguments[0]).FileName))
                        .Object),
                    RegistrationsFactory.InstanceRegistration(messageProvider),
                    RegistrationsFactory.InstanceRegistration<IExceptionLogger>(
                        new ExceptionLogger(messageProvider, new EventStream(), new Fake<IEnvironmentHelper>().Object)),
                };
            }
        }

        public AfterSaveCommandsTests()
        {
            executorHelper = new CommandExecutorHelper(container)
            {
                CommandMapping = new Dictionary<Type, Type>
                {
                    { typeof(SaveDocumentCommand), typeof(SaveDocumentCommandExecutor) },
                    { typeof(ShowUnofficialCreatedCommand), typeof(ShowUnofficialCreatedCommandExecutor) },
                }
            };
            container.AddModule(new AfterSaveModule(this));
        }

        private object Done(string what)
        {
            done.Add(what);
            return null;
        }

        [Fact]
        public void TheSaveRunsFirstAndItsOnSuccessCommandAfterIt()
        {
            var command = new SaveDocumentCommand
            {
                FullFileName = @"C:\Echo\Memo.docx",
                OnSuccess = new ShowUnofficialCreatedCommand { FileName = "Memo.docx" },
                OnFail = new ShowUnofficialCreatedCommand { FileName = "never" }
            };

            Assert.True(executorHelper.GetExecutor(command).Execute());

            Assert.Equal(new[] { "saved: Memo.docx", "message: " + string.Format(Client.Common.Properties.Resources.AnotherUserHasUpdatedDocument, "Memo.docx") }, done);
        }

        [Fact]
        public void AFailingSaveRunsTheOnFailCommandInstead()
        {
            saveFails = true;
            var command = new SaveDocumentCommand
            {
                FullFileName = @"C:\Echo\Memo.docx",
                OnSuccess = new ShowUnofficialCreatedCommand { FileName = "never" },
                OnFail = new ShowUnofficialCreatedCommand { FileName = "Memo.docx" }
            };

            Assert.False(executorHelper.GetExecutor(command).Execute());

            Assert.Equal(new[] { "message: " + string.Format(Client.Common.Properties.Resources.AnotherUserHasUpdatedDocument, "Memo.docx") }, done);
        }
    }
}
