using System.Collections.Generic;
using Utils.AgentCommunication;
using Xunit;

namespace Utils.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void StartStopRequestsReachNotificationSubscribers()
        {
            var seen = new List<Notification>();
            Notifications.NotifyEvent += (s, e) => seen.Add(e.Notification);
            try
            {
                using (var service = new Loopback<IStartStop>(typeof(StartStopManager)))
                {
                    service.Client.AbortRequest();
                    service.Client.PauseRequest();
                }
            }
            finally
            {
                Notifications.RemoveEventHandlers();
            }
            Assert.Equal(new[] { Notification.AbortRequest, Notification.PauseRequest }, seen.ToArray());
        }

        [Fact]
        public void AgentCommunicationGivesTheAgentVersion()
        {
            Agent.Start();
            using (var service = new Loopback<IAgentCommunication>(typeof(AgentCommunication.AgentCommunication)))
            {
                Assert.Equal("1.0.0.0", service.Client.ActiveAgentVersion);
            }
        }
    }
}
