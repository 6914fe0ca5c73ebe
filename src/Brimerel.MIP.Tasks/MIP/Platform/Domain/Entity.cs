/*
 * Empty base for domain objects; caches copy Entity values through an IEntityCopier.
 */
namespace Brimerel.MIP.Platform.Domain
{
    public abstract class Entity
    {
    }
}
