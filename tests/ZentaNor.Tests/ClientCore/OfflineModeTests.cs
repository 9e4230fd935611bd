using System;
using System.Collections.Generic;
using System.Reactive;
using Xunit;
using ZentaNor.Client.BusinessLogic;
using ZentaNor.Client.Common.Contracts.Models.Messages;

namespace ZentaNor.Tests.ClientCore
{
    public class OfflineModeTests
    {
        // Job A8: switching to offline mode and back tells the whole client once per change, through the global event stream
        // that the connection monitor and the windows listen to; asking for the mode the client is already in tells nobody.
        [Fact]
        public void SwitchingOfflineModeIsAnnouncedOncePerChange()
        {
            var eventStream = new EventStream();
            var announced = new List<bool>();
            eventStream.Of<OfflineModeChangedMessage>().Subscribe(message => announced.Add(message.IsOfflineMode));
            var offlineModeManager = new OfflineModeManager(eventStream);

            // The client starts online, so asking for online mode changes nothing and announces
            // nothing.
            offlineModeManager.SwitchOfflineMode(false);
            offlineModeManager.SwitchOfflineMode(true);
            // A repeat of the current mode sends no second message.
            offlineModeManager.SwitchOfflineMode(true);

            Assert.True(offlineModeManager.IsOfflineMode());

            offlineModeManager.SwitchOfflineMode(false);

            Assert.False(offlineModeManager.IsOfflineMode());
            // Exactly one message per real change, in order: offline, then back online.
            Assert.Equal(new[] { true, false }, announced);
        }
    }
}
