/*
 * A platform user with the activities granted to it. GetAllRights returns the Rights list itself,
 * which starts empty.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System.Collections.Generic;

    public class User : Entity
    {
        public string Name { get; set; }

        public List<Activity> Rights { get; set; } = new List<Activity>();

        public IEnumerable<Activity> GetAllRights()
        {
            return this.Rights;
        }
    }
}
