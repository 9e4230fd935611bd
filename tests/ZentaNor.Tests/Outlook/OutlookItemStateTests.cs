/*
 * Tests for the Outlook item wrapper that OutlookItemCreationService builds, using Moq mocks of
 * the Outlook interop interfaces. A loaded mail's state is serialized and passed to the state
 * service. A sent mail with no readable headers keeps the conversation id it is given and counts
 * as recently sent. An item removed with a delay has its state updates held back while other items
 * do not.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Microsoft.Office.Interop.Outlook;
using Moq;
using Xunit;
using ZentaNor.LorsaZa.Common.Interfaces;
using IExceptionLogger = ZentaNor.Client.Common.Contracts.Interfaces.IExceptionLogger;
using ZentaNor.LorsaZa.Common.Models.DbCollections;
using ZentaNor.LorsaZa.OutlookAddIn;
using ZentaNor.LorsaZa.OutlookAddIn.Interfaces;

namespace ZentaNor.Tests.Outlook
{
    // Job C1: an item shown in Outlook is wrapped, and once loaded its state (subject, body, recipients, attachments)
    // is saved, to be measured against later.
    public class OutlookItemStateTests
    {
        [Fact]
        public async Task TheStateOfALoadedMailIsComputedFromItsPropertiesAndSaved()
        {
            // Outlook collections start at index 1, so the indexer is set up for 1 and 2 to match
            // a Count of 2.
            var recipients = new Mock<Recipients>();
            recipients.Setup(r => r.Count).Returns(2);
            recipients.Setup(r => r[1]).Returns(Recipient("ann@example.com", OlMailRecipientType.olTo));
            recipients.Setup(r => r[2]).Returns(Recipient("bob@example.com", OlMailRecipientType.olCC));
            var mail = new Mock<MailItem>();
            mail.Setup(m => m.MessageClass).Returns("IPM.Note");
            mail.Setup(m => m.Subject).Returns("Budget 2027");
            // The body is padded, and the expected state holds it trimmed.
            mail.Setup(m => m.Body).Returns("  Figures attached.  ");
            mail.Setup(m => m.Recipients).Returns(recipients.Object);

            // The creation path hands its update delegate to the state-checking timer; the test
            // captures it and calls it directly instead of waiting for the timer.
            Func<bool, bool, Task> updateStateOnceLoaded = null;
            var checkingState = new Mock<IOutlookItemCheckingStateService>();
            checkingState.Setup(c => c.GettingItemStateTimerStart(It.IsAny<Func<bool, bool, Task>>()))
                .Callback<Func<bool, bool, Task>>(updateState => updateStateOnceLoaded = updateState);
            var states = new Mock<IOutlookItemsStateService>();
            var creation = new OutlookItemCreationService(Mock.Of<IExceptionLogger>(), Mock.Of<ISecurityProvider>(), Mock.Of<IOutlookApplicationService>(),
                Mock.Of<IAutoRefreshService>(), checkingState.Object, Mock.Of<IOutlookItemHelper>(), states.Object);

            var item = (OutlookItem)creation.CreateInstance(mail.Object);
            item.Initialize(mail.Object);
            await updateStateOnceLoaded(true, false);

            // The saved state is a JSON array: the subject, an empty string, the trimmed body, the
            // To addresses, the CC addresses and an empty attachment list. Its Id is the item's
            // data id, and the item is not an inspector item.
            states.Verify(s => s.AddOrUpdateOutlookItemStateAsync(It.Is<OutlookItemState>(state =>
                state.Id == item.GetOutlookItemDataId(false, false) && !state.IsInspectorItem &&
                state.State == "[\"Budget 2027\",\"\",\"Figures attached.\",[\"ann@example.com\"],[\"bob@example.com\"],[]]")));
        }

        [Fact]
        public void ASentMailWithoutReferencesOrHeadersGetsItsConversationIdAndIsRecentlySent()
        {
            var accessor = new Mock<PropertyAccessor>();
            // Every property lookup throws COMException, so no references or transport headers can
            // be read from the mail.
            accessor.Setup(a => a.GetProperty(It.IsAny<string>())).Throws(new COMException("The property cannot be found."));
            var mail = new Mock<MailItem>();
            mail.Setup(m => m.MessageClass).Returns("IPM.Note");
            mail.Setup(m => m.Sent).Returns(true);
            mail.Setup(m => m.SentOn).Returns(DateTime.UtcNow);
            mail.Setup(m => m.PropertyAccessor).Returns(accessor.Object);
            var creation = new OutlookItemCreationService(Mock.Of<IExceptionLogger>(), Mock.Of<ISecurityProvider>(), Mock.Of<IOutlookApplicationService>(),
                Mock.Of<IAutoRefreshService>(), Mock.Of<IOutlookItemCheckingStateService>(), Mock.Of<IOutlookItemHelper>(), Mock.Of<IOutlookItemsStateService>());

            var item = (OutlookItem)creation.CreateInstance(mail.Object);

            // With no headers to read, the conversation id passed in comes back unchanged.
            Assert.Equal("<4811@example.com>", item.GetConversationId("<4811@example.com>"));
            // Sent with a SentOn of now, the mail counts as recently sent.
            Assert.True(item.IsRecentlySentItem());
        }

        [Fact]
        public void AnItemClosingWithADelayedRemovalHoldsBackOnlyItsOwnStateUpdates()
        {
            var states = new OutlookItemsStateService(Mock.Of<IOutlookItemsStateCollectionProvider>(), Mock.Of<IExceptionLogger>());
            var closingItem = Guid.NewGuid();

            // The false argument asks for a delayed removal, which is what puts this id on the
            // ignored list.
            states.RemoveOutlookItemState(closingItem, false);

            Assert.True(states.ShouldItemStateUpdateBeIgnored(closingItem));
            // A different id is not affected by the closing item's removal.
            Assert.False(states.ShouldItemStateUpdateBeIgnored(Guid.NewGuid()));
        }

        private static Recipient Recipient(string address, OlMailRecipientType type)
        {
            var accessor = new Mock<PropertyAccessor>();
            // The recipient's address is read through PropertyAccessor under this property tag,
            // and the mocked recipient reports itself resolved.
            accessor.Setup(a => a.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E")).Returns(address);
            return Mock.Of<Recipient>(r => r.Resolved == true && r.Type == (int)type && r.PropertyAccessor == accessor.Object);
        }
    }
}
