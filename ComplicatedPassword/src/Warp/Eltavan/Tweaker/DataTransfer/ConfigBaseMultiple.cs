/*
 * Reads an array of T from a JSON file named after T in a Password folder under the custom config
 * path. If the file is missing, it writes one holding a single default element. It then calls the
 * subclass hook OnConfigLoaded.
 */
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using selledex.ComplicatedPassword;
using MTFO.Managers;

namespace Warp.Eltavan.Tweaker.DataTransfer
{
    public abstract class ConfigBaseMultiple<T> where T : new()
    {
        public abstract void OnConfigLoaded();
        [JsonIgnore]
        public T[] Config { get; private set; }
        public virtual string GetFileName
        {
            get
            {
                return typeof(T).Name + ".json";
            }
        }
        public ConfigBaseMultiple()
        {
            var filePath = Path.Combine(ConfigManager.CustomPath, "Password", GetFileName);
            if (File.Exists(filePath))
                Config = JsonSerializer.Deserialize<T[]>(File.ReadAllText(filePath));
            else
            {
                Config = new T[] { new T() };
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                File.WriteAllText(filePath, JsonSerializer.Serialize(Config));
            }
            Logger.Log("Loaded " + this.GetFileName);
            // This runs inside the base constructor, so the derived constructor body has not run
            // yet when the hook sees Config.
            OnConfigLoaded();
        }
    }
}
