using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Core.Data
{
    /// <summary>
    /// Saves objects as JSON files under Application.persistentDataPath/folderName, with their type names so Load gives
    /// back an object of the saved type.
    /// </summary>
    public static class SaveLoadManager
    {
        static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static void Save(object saveObject, string fileName, string folderName = "SaveData")
        {
            string folder = Path.Combine(Application.persistentDataPath, folderName);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), JsonConvert.SerializeObject(saveObject, typeof(object), _settings));
        }

        /// <summary>
        /// Returns null when there is no such save. A null type reads the object as the type it was saved with.
        /// </summary>
        public static object Load(string fileName, string folderName = "SaveData", Type type = null)
        {
            string path = Path.Combine(Application.persistentDataPath, folderName, fileName);
            if (!File.Exists(path))
            {
                return null;
            }
            return JsonConvert.DeserializeObject(File.ReadAllText(path), type ?? typeof(object), _settings);
        }
    }
}
