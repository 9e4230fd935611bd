/*
 * Builds the COM utilities over a real event stream with faked collaborators and drives both
 * directions. ShowSaveDialog must publish a SaveDocumentMessage carrying the cabinet, file name
 * and container id. A DocumentSavedMessage pushed onto the stream must come back out through
 * NdAfterSaveEvent with the document's identifier and version.
 */
using System;
using System.Reactive;
using Xunit;
using ZentaNor.Client.COM.Infrastructure;
using ZentaNor.Client.COM.Models;
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.Client.Common.Contracts.Models;
using ZentaNor.Client.Common.Contracts.Models.Messages;
using ZentaNor.Client.Common.Infrastructure;

namespace ZentaNor.Tests.ClientCommon
{
    // Job B10: a program that drives an Office add-in through its COM utilities (RenviDexAddInUtilities6, as DocumentAddInModule
    // registers it) asks the add-in for its save dialog, and hears when the add-in has saved a document.
    public class AddInUtilitiesTests
    {
        [Fact]
        public void SaveDialogIsAskedOnTheEventStreamAndTheSavedDocumentComesBack()
        {
            var events = new EventStream();
            // The wrapper is built around the implementation, which gets the same event stream the
            // test subscribes to. The exception logger gets null as its first argument, and the
            // remaining dependencies are fakes.
            var utilities = new RenviDexAddInUtilities6(new RenviDexAddInUtilitiesImpl6(events,
                new ExceptionLogger(null, events, new Fake<IEnvironmentHelper>().Object), new Fake<IEchoingServiceAdapter>().Object,
                new Fake<IFileInfoHelper>().Object, new UnsavedChangesEventsHelper()));
            // Both listeners are attached before the calls. The asserts follow with no waiting, so
            // the test expects each message to be delivered while the call that causes it is still
            // running.
            SaveDocumentMessage asked = null;
            events.Of<SaveDocumentMessage>().Subscribe(message => asked = message);
            NdDocumentInfo saved = null;
            utilities.NdAfterSaveEvent += (sender, info) => saved = info;

            utilities.ShowSaveDialog("cab1", fileName: "offer.docx", containerId: "fld7");
            events.Push(new DocumentSavedMessage
            {
                DocumentEchoInfo = new DocumentEchoInfo { Version = 3, NdDocumentEchoInfo = new NdDocumentEchoInfo { Identifier = "4811-2", Cabinet = "cab1", FileName = "offer.docx" } }
            });

            Assert.Equal(new[] { "cab1", "offer.docx", "fld7" }, new[] { asked.Cabinet, asked.FileName, asked.ContainerId });
            Assert.Equal("4811-2", saved.Identifier);
            Assert.Equal(3, saved.Version);
        }
    }
}
