/*
 * Type-keyed event bus: each event type gets a Reactive Extensions Subject on first GetEvent, and
 * subscribers receive its stream. Publish looks up the subject by the compile-time type TEvent and
 * does nothing if no GetEvent call has created one yet, so such events are dropped. An event
 * published through a base-type variable reaches only that base type's subscribers.
 */
namespace Brimerel.MIP.Platform.SharedComponents
{
    using Brimerel.MIP.Platform.Domain;
    using System;
    using System.Collections.Concurrent;
    using System.Reactive.Linq;
    using System.Reactive.Subjects;

    public class EventPublisher : IEventPublisher
    {
      private readonly ConcurrentDictionary<Type, object> subjects = new ConcurrentDictionary<Type, object>();
      public IObservable<TEvent> GetEvent<TEvent>() where TEvent : IEventPublisherEvent {
        // AsObservable hides the subject, so subscribers can observe the stream but cannot push
        // events into it.
        return ((ISubject<TEvent>)this.subjects.GetOrAdd(typeof(TEvent), t => new Subject<TEvent>())).AsObservable();
      }

      public void Publish<TEvent>(TEvent eventToPublish) where TEvent : IEventPublisherEvent
      {
        if (this.subjects.TryGetValue(typeof(TEvent), out var subject))
        {
          ((ISubject<TEvent>)subject).OnNext(eventToPublish);
        }
      }
    }
}
