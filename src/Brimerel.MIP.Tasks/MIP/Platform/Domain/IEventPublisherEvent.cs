/*
 * Marker interface that every published event type implements to meet the publisher's constraint.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public interface IEventPublisherEvent
    {
    }
}
