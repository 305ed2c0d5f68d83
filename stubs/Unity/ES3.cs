// Stand-in for Easy Save 3 (ES3, ES3Settings): a JSON file of key -> {"__type", "value"} under Application.persistentDataPath, with backups, rename and raw bytes.
// Encryption settings are accepted and ignored: every file the game writes is read back only through ES3 itself.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ES3Settings
{
    public string path = "SaveFile.es3";
    public ES3.EncryptionType encryptionType;
    public string encryptionPassword;

    public ES3Settings() { }
    public ES3Settings(string path) { this.path = path; }
    public ES3Settings(ES3.EncryptionType encryptionType, string encryptionPassword) { this.encryptionType = encryptionType; this.encryptionPassword = encryptionPassword; }

    public string FullPath { get { return Path.IsPathRooted(path) ? path : Path.Combine(Application.persistentDataPath, path); } }
}

public static class ES3
{
    public enum EncryptionType { None }
    public const string temporaryFileSuffix = ".tmp";
    public const string backupFileSuffix = ".bac";

    public static void Init() { Directory.CreateDirectory(Application.persistentDataPath); }

    /// <summary>Reads the whole file; null when it doesn't exist; throws when it isn't an ES3 JSON file.</summary>
    static JObject Read(ES3Settings s)
    {
        if (!File.Exists(s.FullPath)) return null;
        using (JsonTextReader r = new JsonTextReader(new StringReader(File.ReadAllText(s.FullPath))) { DateParseHandling = DateParseHandling.None })
        {
            JToken t;
            try { t = JToken.ReadFrom(r); }
            catch (JsonException e) { throw new FormatException("Cannot load from file " + s.path + " because the data in it is not JSON data, or the data is encrypted: " + e.Message); }
            if (!(t is JObject)) throw new FormatException("Cannot load from file " + s.path + " because the data in it is not ES3 data.");
            return (JObject)t;
        }
    }

    public static void Save<T>(string key, T value)
    {
        ES3Settings s = new ES3Settings();
        JObject data = Read(s) ?? new JObject();
        data[key] = new JObject { { "__type", typeof(T).ToString() }, { "value", value == null ? JValue.CreateNull() : JToken.FromObject(value) } };
        File.WriteAllText(s.FullPath, data.ToString(Formatting.Indented));
    }

    static bool TryLoad<T>(string key, ES3Settings s, out T value)
    {
        JObject data = Read(s);
        JToken entry;
        value = default(T);
        if (data == null || !data.TryGetValue(key, out entry)) return false;
        value = entry["value"].ToObject<T>();
        return true;
    }

    public static T Load<T>(string key)
    {
        ES3Settings s = new ES3Settings();
        T v;
        if (!File.Exists(s.FullPath)) throw new FileNotFoundException("File \"" + s.FullPath + "\" could not be found.");
        if (!TryLoad(key, s, out v)) throw new KeyNotFoundException("Key \"" + key + "\" was not found in file \"" + s.path + "\".");
        return v;
    }
    public static T Load<T>(string key, T defaultValue) { return Load(key, new ES3Settings().path, defaultValue); }
    public static T Load<T>(string key, string filePath, T defaultValue)
    {
        T v;
        return TryLoad(key, new ES3Settings(filePath), out v) ? v : defaultValue;
    }

    public static bool KeyExists(string key) { JObject data = Read(new ES3Settings()); return data != null && data[key] != null; }
    public static bool FileExists(string filePath) { return File.Exists(new ES3Settings(filePath).FullPath); }

    public static void DeleteFile() { DeleteFile(new ES3Settings().path); }
    public static void DeleteFile(string filePath) { File.Delete(new ES3Settings(filePath).FullPath); }

    public static void RenameFile(string oldFilePath, string newFilePath)
    {
        string from = new ES3Settings(oldFilePath).FullPath, to = new ES3Settings(newFilePath).FullPath;
        if (File.Exists(to)) File.Delete(to);
        File.Move(from, to);
    }

    public static void CreateBackup()
    {
        ES3Settings s = new ES3Settings();
        File.Copy(s.FullPath, s.FullPath + backupFileSuffix, true);
    }

    /// <summary>Moves the backup over the file; false when there is no backup.</summary>
    public static bool RestoreBackup(ES3Settings settings)
    {
        if (!FileExists(settings.path + backupFileSuffix)) return false;
        RenameFile(settings.path + backupFileSuffix, settings.path);
        return true;
    }

    /// <summary>
    /// The settings argument is ignored here, so only filePath decides where the bytes go; ES3
    /// applies the settings' options, such as encryption, to the write.
    /// </summary>
    public static void SaveRaw(byte[] bytes, string filePath, ES3Settings settings) { File.WriteAllBytes(new ES3Settings(filePath).FullPath, bytes); }

    public static byte[] LoadRawBytes(ES3Settings settings)
    {
        return File.Exists(settings.FullPath) ? File.ReadAllBytes(settings.FullPath) : new byte[0];
    }
}
