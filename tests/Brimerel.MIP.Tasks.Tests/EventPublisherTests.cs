/*
 * Checks that the event publisher routes each event by its type.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Tests
{
    using System;
    using System.Collections.Generic;
    using Brimerel.MIP.Platform.Domain;
    using Xunit;

    public class EventPublisherTests
    {
        private class Saved : IEventPublisherEvent
        {
            public string Name { get; set; }
        }

        private class Deleted : IEventPublisherEvent
        {
        }

        [Fact]
        public void PublishedEventReachesOnlySubscribersOfItsType()
        {
            IEventPublisher publisher = new EventPublisher();
            // Publishing with no subscribers must not throw, and the event is not kept: the
            // Deleted counter below stays 0.
            publisher.Publish(new Deleted());
            var saved = new List<string>();
            var deleted = 0;
            publisher.GetEvent<Saved>().Subscribe(e => saved.Add(e.Name));
            publisher.GetEvent<Deleted>().Subscribe(e => deleted++);

            // Only the Saved subscriber sees this event; the Deleted subscriber is not called.
            publisher.Publish(new Saved { Name = "settings" });

            Assert.Equal(new[] { "settings" }, saved);
            Assert.Equal(0, deleted);
        }
    }
}
