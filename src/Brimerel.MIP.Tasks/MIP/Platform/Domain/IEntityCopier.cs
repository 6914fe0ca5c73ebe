/*
 * Makes the copies that caches store and return for Entity values.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public interface IEntityCopier
    {
        Entity Copy(Entity entity);
    }
}
