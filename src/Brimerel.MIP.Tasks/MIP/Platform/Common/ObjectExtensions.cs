/*
 * Deep-copies an object by serializing it to JSON and deserializing the result.
 */
namespace Brimerel.MIP.Platform.Common
{
    using System.Text.Json;
    using System.Text.Json.Serialization;

    public static class ObjectExtensions
    {
        private static readonly JsonSerializerOptions PreserveReferences =
            new JsonSerializerOptions { ReferenceHandler = ReferenceHandler.Preserve };

        public static T Copy<T>(this T source, bool preserveReferences)
        {
            if (source == null)
            {
                return default(T);
            }

            // Null options mean the defaults; Preserve writes $id/$ref markers so that shared or
            // cyclic references survive the copy.
            var options = preserveReferences ? PreserveReferences : null;
            // This uses the runtime type rather than T: copied as the declared type Entity, a User
            // would serialize as {} and lose Name and Rights.
            var type = source.GetType();
            return (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(source, type, options), type, options);
        }
    }
}
