using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

/// <summary>
/// Stores data by key as JSON, one file per key under Application.persistentDataPath (public fields and properties only).
/// Every save also writes a copy beside the file, so a file that can't be read is recovered from its last good copy.
/// </summary>
public class DataRepository : Singleton<DataRepository> {

    private List<string> _loadedDataCorruptWithNoRecovery = new List<string>();

    public bool TryLoad<T>(string key, out T data) {
        if (!File.Exists(getPath(key))) {
            data = default(T);
            return false;
        }
        if (tryRead(getPath(key), out data)) {
            return true;
        }
        if (tryRead(getBackupPath(key), out data)) {
            Debug.LogWarning("Save data '" + key + "' could not be read; it was recovered from its last good copy.");
            return true;
        }
        Debug.LogError("Save data '" + key + "' could not be read and has no good copy.");
        _loadedDataCorruptWithNoRecovery.Add(key);
        return false;
    }

    public void Save<T>(T data, string key) {
        string json = JsonConvert.SerializeObject(data, Formatting.Indented);
        File.WriteAllText(getPath(key), json);
        File.WriteAllText(getBackupPath(key), json);
    }

    /// <returns>The keys whose data could not be read, nor recovered, since the game started.</returns>
    public List<string> GetLoadedDataCorruptWithNoRecovery() {
        return _loadedDataCorruptWithNoRecovery;
    }

    private static bool tryRead<T>(string path, out T data) {
        data = default(T);
        try {
            data = JsonConvert.DeserializeObject<T>(File.ReadAllText(path));
        } catch (IOException) {
            return false;
        } catch (System.UnauthorizedAccessException) {
            return false;
        } catch (JsonException) {
            return false;
        }
        return data != null;
    }

    private static string getPath(string key) {
        return Path.Combine(Application.persistentDataPath, key + ".json");
    }

    private static string getBackupPath(string key) {
        return getPath(key) + ".backup";
    }
}
