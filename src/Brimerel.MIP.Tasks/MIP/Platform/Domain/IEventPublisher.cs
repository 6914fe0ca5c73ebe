/*
 * Typed publish and subscribe: GetEvent gives one stream per event type, and Publish reaches only
 * subscribers of that type.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System;

    public interface IEventPublisher
    {
        IObservable<TEvent> GetEvent<TEvent>() where TEvent : IEventPublisherEvent;

        void Publish<TEvent>(TEvent eventToPublish) where TEvent : IEventPublisherEvent;
    }
}
