/*
 * Finds game assets and loads them from Unity asset bundles, or in development mode from loose
 * editor files. Start runs as a coroutine. It loads the embedded bundle from streaming assets,
 * waits for the backend and builds a table of known bundles with versions chosen for this app
 * build. Then it downloads the queued bundles, loads GameConfig and localization, and marks the
 * manager Ready. Lookups by path try the update bundle first and then the embedded one. The table,
 * embedded bundle and download queue are shared state, so anything queued has to be added before
 * Start reaches its download step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

namespace Blaze
{
	public class AssetManager : Manager<AssetManager>
	{
		public const string BundleBaseLabel = "BundleBase";
		public const string EpisodesFolderName = "Episodes";
		public const string BundleExtension = ".assetbundle";
		public const string EmbeddedBundleName = "embedded";
		public const string UpdateBundleName = "update";
        public const string EpisodeBundlePrefix = "episodes_";

        // Set in Inspector!
        public string BundlesBasePath;

		/// <summary>
		/// Tracks one bundle from the backend configuration: the version chosen at startup and the
		/// loaded AssetBundle, which stays null until a download or local load assigns it.
		/// </summary>
		private class AssetBundleRef
		{
            public int Version;
            public AssetBundle Bundle;

            public bool IsLoaded { get { return Bundle != null; } }

            public void Assign(AssetBundle bundle)
            {
                Bundle = bundle;
            }

            public void Unload()
            {
                if (Bundle != null)
                {
                    // Passing true also unloads the objects already loaded from this bundle, so
                    // references to them stop working after this call.
                    Bundle.Unload(true);
                    Bundle = null;
                }
            }
		}

		public static string StreamingAssetsPath { get { return Application.streamingAssetsPath; } }

        /// <summary>
        /// Worked example: bundleName "update", version 7, no test group gives
        /// "update.&lt;platform&gt;.0007.assetbundle", with the version padded to four digits. With
        /// test group "b" it gives "update.b.&lt;platform&gt;.0007.assetbundle". With a null
        /// version the version part is dropped.
        /// </summary>
        public static string MakeBundleFilename(string bundleName, int? version, Platform? platform = null)
        {
            if (platform == null)
                platform = Util.GetRuntimePlatform();

            // Only the update bundle gets a test group suffix, so each test group can be served
            // its own update content.
            if (bundleName == UpdateBundleName && BackendManager.TestGroup != string.Empty)
                bundleName += "." + BackendManager.TestGroup;

            if (version != null)
                return string.Format("{0}.{1}.{2}{3}", bundleName, platform.Value, version.Value.ToString("D4"), BundleExtension);

            return string.Format("{0}.{1}{2}", bundleName, platform.Value, BundleExtension);
        }

        public T LoadAsset<T>(string assetPath) where T : UnityEngine.Object
        {
            T result = null;

            // This only checks that the update bundle is known; if it is known but not loaded, the
            // named lookup logs and returns null, and the embedded bundle is used instead.
            if (bundles.ContainsKey(UpdateBundleName))
                result = LoadAsset<T>(UpdateBundleName, assetPath);

            if (result == null)
                result = LoadAssetFromEmbedded<T>(assetPath);

            return result;
        }

        public T LoadAssetFromEmbedded<T>(string assetPath) where T : UnityEngine.Object
        {
            T result = null;

            // In asset database mode the embedded name becomes a folder under BundlesBasePath, so
            // the embedded bundle file is never consulted.
            if (Cheats.AssetSource == AssetSource.AssetDatabase)
                result = DEV_LoadAssetFromAssetDatabase<T>(EmbeddedBundleName, assetPath);
            else
                result = embeddedAssets.LoadAsset<T>(assetPath);

            return result;
        }

        /// <summary>
        /// Reads the file of assetPath, whatever its extension, from the folder
        /// BundlesBasePath/bundleName, as the editor does instead of loading bundles; null when
        /// there is none.
        /// </summary>
        public T DEV_LoadAssetFromAssetDatabase<T>(string bundleName, string assetPath) where T : UnityEngine.Object
        {
            string assetFolder = Path.GetDirectoryName(Path.Combine(BundlesBasePath, bundleName, assetPath));
            if (!Directory.Exists(assetFolder))
                return null;
            // Matches any extension; when several files share the name, the first one in directory
            // listing order is loaded.
            string file = Directory.GetFiles(assetFolder, Path.GetFileName(assetPath) + ".*").FirstOrDefault();
            return file == null ? null : UnityEditor.AssetDatabase.LoadAssetAtPath<T>(file);
        }

        /// <summary>
        /// Returns the coroutine to run without starting it; the caller must yield on it for the
        /// download to happen and for outResult to be filled in.
        /// </summary>
        public IEnumerator DownloadBundle(string bundleName, Action<float> progressCallback, Result outResult)
        {
            if (Cheats.AssetSource == AssetSource.AssetDatabase)
            {
                outResult.ClearError();
                // A null enumerator yielded from a coroutine waits a single frame, so in this mode
                // the call succeeds at once with nothing loaded.
                return null;
            }

            if (Cheats.Offline)
                return DEV_LoadBundleFromStreamingAssets(bundleName, progressCallback, outResult);
            else
                return DownloadBundleFromBackend(bundleName, progressCallback, outResult);
        }

        /// <summary>
        /// True for any bundle listed in the configuration, even one that has not been downloaded;
        /// use IsBundleLoaded to check for a loaded bundle.
        /// </summary>
        public bool HasBundle(string bundleName)
        {
            return bundles.ContainsKey(bundleName);
        }

        /// <summary>
        /// Lazy iterator: it reads the table only when enumerated and yields just the bundles whose
        /// AssetBundle is assigned.
        /// </summary>
        public IEnumerable<string> GetLoadedBundleNames()
        {
            foreach (var kvp in bundles)
            {
                if (kvp.Value.IsLoaded)
                    yield return kvp.Key;
            }
        }

        public T LoadAsset<T>(string bundleName, string assetPath) where T : UnityEngine.Object
        {
            T result = null;

            if (Cheats.AssetSource == AssetSource.AssetDatabase)
                result = DEV_LoadAssetFromAssetDatabase<T>(bundleName, assetPath);
            else
            {
                AssetBundleRef bundle;
                if (bundles.TryGetValue(bundleName, out bundle))
                {
                    // A known bundle that was never downloaded, or was unloaded, ends up here and
                    // gives null after a log line.
                    if (bundle != null && bundle.Bundle != null)
                        result = bundle.Bundle.LoadAsset<T>(assetPath);
                    else
                    {
                        DEV_Log("Can't find {0} in {1}: bundleRef={2} | Bundle={3}",
                                            assetPath,
                                            bundleName,
                                            bundle == null ? "null" : "!null",
                                            Util.Maybe(bundle, b => b.Bundle) == null ? "null" : "!null");
                    }
                }
            }
            return result;
        }

        //	Runtime

        public int GetBundleVersion(string bundleName)
        {
            AssetBundleRef bundle;
            if (bundles.TryGetValue(bundleName, out bundle))
                return bundle.Version;

            // Unknown names give 0, the same value GetCurrentBundleVersion gives for a bundle with
            // no version entries.
            return 0;
        }

        public void UnloadBundle(string bundleName)
        {
            AssetBundleRef bundle;
            // Keeps the entry and its version, so the bundle can later be downloaded again under
            // the same name.
            if (bundles.TryGetValue(bundleName, out bundle))
                bundle.Unload();
        }

        public bool IsBundleLoaded(string bundleName)
        {
            AssetBundleRef bundle;
            if (bundles.TryGetValue(bundleName, out bundle))
                return bundle.IsLoaded;
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Clears the table too, so afterwards every named lookup returns null and downloads fail
        /// until Start fills the table again.
        /// </summary>
        public void DEV_Reset()
        {
            foreach (AssetBundleRef abr in bundles.Values)
                abr.Unload();
            bundles.Clear();
        }

		private IEnumerator Start()
		{
			if (Cheats.AssetSource == AssetSource.AssetDatabase)
			{
				DEV_Log("Using asset database");
			}
			else
			{
                // The embedded bundle has no version in its file name, only the bundle name and
                // platform.
                string bundleFilename = MakeBundleFilename(EmbeddedBundleName, null);

                string pathOrUrl = Path.Combine(StreamingAssetsPath, bundleFilename);
                using (Stopwatch.Start("load embedded bundle"))
                {
                    // A path containing a scheme must be fetched through WWW; a plain file path
                    // can be opened directly with LoadFromFile.
                    if (pathOrUrl.Contains("://"))
                    {
                        //	Load embedded asset bundle from the streaming assets URL
                        DEV_Log("Loading embedded assets from URL '{0}'", pathOrUrl);
                        var www = new WWW(pathOrUrl);
                        yield return www;
                        DEV_Log("Loaded.");
                        embeddedAssets = www.assetBundle;
                        DEV_Log("bytesDownloaded={0}, embeddedAssets={1}", www.bytesDownloaded, embeddedAssets == null ? "NOPE" : "YEP");
                        www.Dispose();

                    }
                    else
                    {
                        //	Load embedded asset bundle from the streaming assets path
                        DEV_Log("Loading embedded assets from path '{0}'", pathOrUrl);

                        embeddedAssets = AssetBundle.LoadFromFile(pathOrUrl);
                    }
                }
            }

            // The bundle list and version data come from the backend configuration, so nothing
            // below can run before the backend is ready.
            yield return BackendManager.WaitForReady();
			int appVersion = BlazeApplication.Version.Build;

			// The table is rebuilt from the configuration, so entries from an earlier run are
			// dropped without being unloaded.
			bundles.Clear();
			// Find current version by reversing the ordered list of bundles and find the first with version number small enough:
			foreach (BundleInfo bundleInfo in BackendManager.Configuration.bundles)
			{
				int version = GetCurrentBundleVersion(appVersion, bundleInfo.versions);
                bundles[bundleInfo.id] = new AssetBundleRef() { Version = version };
			}

			// Must come after the table is filled, because DownloadBundleFromBackend only accepts
			// names already in the table.
			yield return DownloadBundles();

            // Loaded after the downloads so a copy in the update bundle wins over the embedded
            // one.
            SingletonScriptableObject<GameConfig>.Instance = LoadAsset<GameConfig>("GameConfig");
            TextAsset localization = LoadAsset<TextAsset>("Data/Localization");
			L10n.LoadStrings(localization.bytes);

			DEV_Log("Ready");
			// Only now can other code rely on the bundle table, GameConfig and localization
			// strings being in place.
			Status = ManagerStatus.Ready;
		}

        /// <summary>
        /// Releases the embedded bundle and every loaded bundle from the table along with the
        /// objects loaded from them.
        /// </summary>
        private void OnDestroy()
        {
            if (embeddedAssets != null)
                embeddedAssets.Unload(true);

            foreach (AssetBundleRef abr in bundles.Values)
                abr.Unload();
        }

        private int GetCurrentBundleVersion(int currentAppVersion, List<BundleVersionInfo> versions)
        {
            if (versions.Count == 0)
                return 0;
            // Example: entries for app versions 10, 20 and 30 with bundle versions 1, 2 and 3, and
            // app version 25, give bundle version 2. When no entry is at or below the app version,
            // Last throws InvalidOperationException.
            BundleVersionInfo currentBundleVersion = versions.OrderBy(x => x.appVersion).Last(x => x.appVersion <= currentAppVersion);
            return currentBundleVersion.bundleVersion;
        }

        private IEnumerator DownloadBundleFromBackend(string bundleName, Action<float> progressCallback, Result outResult)
        {
            if (bundles.ContainsKey(bundleName))
            {
                AssetBundleRef bundle = bundles[bundleName];
                Result<WWW> result = new Result<WWW>();
                // The backend request uses the unversioned file name plus the version chosen at
                // startup.
                yield return BackendManager.DownloadFile(bundleName + BundleExtension, bundle.Version, progressCallback, result);
                if (result.IsSuccess)
                {
                    // On success the bundle from the response replaces any earlier one without
                    // unloading it first.
                    bundle.Assign(result.Value.assetBundle);
                    outResult.ClearError();
                }
                else
                {
                    outResult.Error = result.Error;
                }
            }
            else
            {
                DEV_LogError("Can't find bundle {0} in [{1}]", bundleName, Util.StringConcat(bundles.Keys, ", "));
                outResult.Error = "Can't find bundle " + bundleName;
            }
        }

        private IEnumerator DEV_LoadBundleFromStreamingAssets(string bundleName, Action<float> progressCallback, Result outResult)
        {
            if (!bundles.ContainsKey(bundleName))
            {
                Debug.LogError("Bundle key not found! -> " + bundleName);
                yield break;
            }

            AssetBundleRef bundle = bundles[bundleName];
            // Unlike the embedded bundle, this local file name includes the version chosen at
            // startup.
            string bundleFilename = MakeBundleFilename(bundleName, bundle.Version);
            string pathOrUrl = Path.Combine(StreamingAssetsPath, bundleFilename);

            // The error is cleared before loading, and nothing below sets it again.
            outResult.ClearError();
            {
                AssetBundle assetBundle;
                if (pathOrUrl.Contains("://"))
                {
                    DEV_LogOverwritable("Loading bundle from URL '{0}'...", pathOrUrl);
                    var www = new WWW(pathOrUrl);
                    yield return www;
                    assetBundle = www.assetBundle;
                    www.Dispose();
                }
                else
                {
                    DEV_LogOverwritable("Loading bundle from path '{0}'...", pathOrUrl);
                    assetBundle = AssetBundle.LoadFromFile(pathOrUrl);
                }
                bundle.Assign(assetBundle);
            }
            // Progress is reported only once, as complete, after the bundle is assigned.
            progressCallback(1);
            DEV_LogResult(outResult, "Loaded bundle {0}", pathOrUrl);
        }

        // Inheritors can call this to queue bundles which should be downloaded when the game starts (otherwise downloading is done on-demand):
        protected void QueueBundleToDownload(string bundleName)
        {
            // Has effect only if called before Start reaches DownloadBundles; later additions are
            // never downloaded at startup.
            filesToDownload.Add(bundleName);
        }

        protected virtual IEnumerator DownloadBundles()
        {
            for (int i = 0; i < filesToDownload.Count; ++i)
            {
                string fileToDownload = filesToDownload[i];
                Result result = new Result();
                using (BlazeApplication.Task task = BlazeApplication.StartTask("download {0}", fileToDownload))
                {
                    // Overall progress puts each file in an equal slice: with 3 files, file index
                    // 1 at half done gives (1 + 0.5) / 3 = 0.5. A failed download is not checked,
                    // and the loop goes on to the next file.
                    yield return DownloadBundle(fileToDownload, progress => task.SetProgress((i + progress) / filesToDownload.Count), result);
                }
            }
        }

        /// <summary>
        /// Looked up through the singleton on each access, so no reference to the backend is kept
        /// here.
        /// </summary>
        protected static BackendManager BackendManager { get { return Singleton<BackendManager>.Instance; } }
        protected static BlazeApplication BlazeApplication { get { return Singleton<BlazeApplication>.Instance; } }

        private AssetBundle embeddedAssets;
        /// <summary>
        /// Keyed by bundle id from the backend configuration; every named lookup, download and
        /// unload goes through this table.
        /// </summary>
        private Dictionary<string, AssetBundleRef> bundles = new Dictionary<string, AssetBundleRef>();
        // Bundles to be requested from the backend when the game starts (useful when content spans multiple bundles)
        private List<string> filesToDownload = new List<string>();
	}
}
