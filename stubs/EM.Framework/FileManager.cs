// Replacement of the EM Framework mod's file manager (Eco.EM.Framework.FileManager): reads and writes
// JSON config files with Newtonsoft.Json.
using Newtonsoft.Json;

namespace Eco.EM.Framework.FileManager
{
    public static class FileManager<T> where T : class, new()
    {
        private static readonly JsonSerializerSettings settings = new() { TypeNameHandling = TypeNameHandling.Auto, Formatting = Formatting.Indented, ObjectCreationHandling = ObjectCreationHandling.Replace };

        private static string PathOf(string dir, string name) => Path.Combine(dir, name.EndsWith(".json", StringComparison.OrdinalIgnoreCase) ? name : name + ".json");

        /// <summary>Reads the file; a new <typeparamref name="T"/> when there is none.</summary>
        public static T ReadTypeHandledFromFile(string dir, string name)
        {
            var path = PathOf(dir, name);
            if (!File.Exists(path)) return new T();
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings) ?? new T();
        }

        public static void WriteTypeHandledToFile(T data, string dir, string name)
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(PathOf(dir, name), JsonConvert.SerializeObject(data, settings));
        }
    }
}
