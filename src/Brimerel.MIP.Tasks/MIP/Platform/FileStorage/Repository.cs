/*
 * Single shared instance that loads users from JSON files named after their id, kept in a Users
 * folder under the application's base directory.
 */
namespace Brimerel.MIP.Platform.FileStorage
{
    using System;
    using System.IO;
    using System.Text.Json;
    using Brimerel.MIP.Platform.Domain;

    public class Repository
    {
        private Repository()
        {
        }

        public static Repository Instance { get; } = new Repository();

        public User GetUser(string userId, bool throwIfMissing)
        {
            var path = Path.Combine(AppContext.BaseDirectory, "Users", userId + ".json");
            // A missing file is handled by throwIfMissing: it either throws with the id in the
            // message or returns null.
            if (!File.Exists(path))
            {
                if (throwIfMissing)
                {
                    throw new Exception(string.Format("User {0} not found", userId));
                }

                return null;
            }

            // Default options match property names case-sensitively and read enums only as
            // numbers, so "Rights":[1] gives ReadSettings.
            return JsonSerializer.Deserialize<User>(File.ReadAllText(path));
        }
    }
}
