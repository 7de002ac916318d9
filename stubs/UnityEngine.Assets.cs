// Stand-in for the Unity engine's player, audio and asset services (UnityEngine): settings, prefs,
// sources that keep time but make no sound, and asset bundles, which here are zip archives.
// Not the engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

    /// <summary>
    /// What Unity's player settings set; the host sets them here.
    /// </summary>
    public static class Application
    {
        public static string streamingAssetsPath = "StreamingAssets";
        public static string version = "1.0.0";
        /// <summary>
        /// Settable here, and LinuxPlayer unless the host sets it; Unity's is read-only and names
        /// the running platform.
        /// </summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept in memory only, so values last for the process alone; Unity writes them to disk so
        /// they outlast the run.
        /// </summary>
        internal static readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue)
        {
            int value;
            return ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            ints[key] = value;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>
    /// Plays nothing aloud: a played clip or one-shot only takes its length in Time.time.
    /// </summary>
    public class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1;
        public bool mute;

        private float playEnd;
        private float pausedRemaining = -1;
        private float oneShotEnd;

        public bool isPlaying
        {
            get { return Time.time < playEnd || Time.time < oneShotEnd; }
        }

        public void Play()
        {
            if (clip == null)
                return;
            playEnd = Time.time + (pausedRemaining >= 0 ? pausedRemaining : clip.length);
            pausedRemaining = -1;
        }

        public void Pause()
        {
            if (Time.time < playEnd)
                pausedRemaining = playEnd - Time.time;
            playEnd = 0;
        }

        public void Stop()
        {
            playEnd = 0;
            oneShotEnd = 0;
            pausedRemaining = -1;
        }

        /// <summary>
        /// volumeScale is ignored here; in Unity it scales the one-shot's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;
    }

    public class ScriptableObject : Object
    {
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            return JsonSerializer.Deserialize(json, type, options);
        }
    }

    /// <summary>
    /// A zip archive: an asset's name is its entry's path without the extension.
    /// </summary>
    public class AssetBundle : Object
    {
        private Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        internal AssetBundle(byte[] bytes)
        {
            using (var archive = new ZipArchive(new MemoryStream(bytes)))
            {
                foreach (var entry in archive.Entries)
                {
                    var data = new MemoryStream();
                    using (var stream = entry.Open())
                        stream.CopyTo(data);
                    entries[Path.ChangeExtension(entry.FullName, null)] = data.ToArray();
                }
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (File.Exists(path))
                return new AssetBundle(File.ReadAllBytes(path));
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            byte[] bytes;
            return entries != null && entries.TryGetValue(name, out bytes) ? (T)MakeAsset(typeof(T), name, bytes) : null;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored: Unity destroys the assets already loaded from the
            // bundle when it is true, while here they stay usable.
            entries = null;
        }

        /// <summary>
        /// A TextAsset holds the bytes; a ScriptableObject is read from them as JSON.
        /// </summary>
        internal static Object MakeAsset(Type type, string name, byte[] bytes)
        {
            Object asset;
            if (type == typeof(TextAsset))
                asset = new TextAsset { bytes = bytes };
            else if (typeof(ScriptableObject).IsAssignableFrom(type))
                asset = (Object)JsonUtility.FromJson(Encoding.UTF8.GetString(bytes), type);
            else
                return null;
            asset.name = name;
            return asset;
        }
    }

    /// <summary>
    /// Reads file:// URLs from disk, at once: it is done when it is made.
    /// </summary>
    public class WWW
    {
        public readonly byte[] bytes;
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                // Unity's WWW also downloads http and https; here any other scheme only sets
                // error.
                if (!uri.IsFile)
                    throw new NotSupportedException("Only file:// URLs are read here: " + url);
                bytes = File.ReadAllBytes(uri.LocalPath);
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public string text
        {
            get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); }
        }

        public float progress
        {
            // Always 1, since the read ends in the constructor; Unity's rises from 0 to 1 during
            // the download.
            get { return 1; }
        }

        public int bytesDownloaded
        {
            get { return bytes == null ? 0 : bytes.Length; }
        }

        public AssetBundle assetBundle
        {
            get { return bytes == null ? null : new AssetBundle(bytes); }
        }

        /// <summary>
        /// The bytes are managed memory here: there is no native buffer to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
