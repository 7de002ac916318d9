/*
 * Builds zip files used as asset bundles in a fresh temporary folder: an embedded one under
 * streaming, versioned ones in numbered folders under backend, and a configuration listing which
 * bundle version each app version gets. Each test starts BlazeApplication, BackendManager and an
 * asset manager on one object, points the backend at the folder as a file URI, lets five frames
 * pass and checks versions, loaded bundles, localization and asset lookup. Cheats switch between
 * online, offline and asset-database sources.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Example;
using UnityEngine;
using Xunit;

namespace Blaze.Tests
{
    /// <summary>
    /// A streaming-assets folder with the embedded bundle, and a backend folder with its
    /// configuration and versioned bundles, as the example's README input.
    /// </summary>
    public class AssetTests : Scene
    {
        /// <summary>
        /// Each test gets its own instance and so its own temporary root.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory().FullName;
        private string Streaming { get { return Path.Combine(root, "streaming"); } }
        private string Backend { get { return Path.Combine(root, "backend"); } }

        public AssetTests()
        {
            // Online bundle mode is the default; single tests switch to offline or asset database.
            Cheats.AssetSource = AssetSource.Bundles;
            Cheats.Offline = false;
            // The version is matched as 130 against appVersion in the configuration: for update
            // the highest entry not above 130 is 120, giving bundle version 5 and skipping 140,
            // which is why backend/5 holds the update bundle.
            Application.version = "1.0.130";
            Application.platform = RuntimePlatform.LinuxPlayer;
            // The embedded bundle's Only.txt and localization are what lookups find whenever
            // update is not loaded.
            Bundle(Streaming, "embedded.Standalone.assetbundle", "GameConfig.json", "{}", "Data/Localization.txt", "hello=Embedded", "Only.txt", "embedded");
            Bundle(Path.Combine(Backend, "5"), "update.assetbundle", "Data/Localization.txt", "hello=Updated\r\nbye=Bye", "Only.txt", "update");
            Bundle(Path.Combine(Backend, "2"), "episodes_1.assetbundle", "Episode.txt", "one");
            Configure("");
        }

        /// <summary>
        /// The update versions are listed out of order, so taking the first or last entry would not
        /// give 5.
        /// </summary>
        private void Configure(string testGroup)
        {
            File.WriteAllText(Path.Combine(Backend, "configuration.json"), "{ \"testGroup\": \"" + testGroup + "\", \"bundles\": [ " +
                "{ \"id\": \"update\", \"versions\": [ { \"appVersion\": 140, \"bundleVersion\": 7 }, { \"appVersion\": 100, \"bundleVersion\": 3 }, { \"appVersion\": 120, \"bundleVersion\": 5 } ] }, " +
                "{ \"id\": \"episodes_1\", \"versions\": [ { \"appVersion\": 100, \"bundleVersion\": 2 } ] } ] }");
        }

        /// <summary>
        /// The strings alternate entry name and text, so an even count is expected.
        /// </summary>
        private static void Bundle(string folder, string fileName, params string[] entriesAndTexts)
        {
            Directory.CreateDirectory(folder);
            using (var archive = ZipFile.Open(Path.Combine(folder, fileName), ZipArchiveMode.Create))
            {
                for (int i = 0; i < entriesAndTexts.Length; i += 2)
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(entriesAndTexts[i]).Open()))
                        writer.Write(entriesAndTexts[i + 1]);
                }
            }
        }

        /// <summary>
        /// Queued names are added before the first frame, after every component's Awake has run,
        /// since AddComponent calls Awake at once.
        /// </summary>
        private ExampleAssetManager StartManagers(string streamingAssetsPath, params string[] queued)
        {
            Application.streamingAssetsPath = streamingAssetsPath;
            var managers = new GameObject("Managers", typeof(BlazeApplication), typeof(BackendManager), typeof(ExampleAssetManager));
            managers.GetComponent<BackendManager>().BackendUrl = new Uri(Backend).AbsoluteUri;
            var assetManager = managers.GetComponent<ExampleAssetManager>();
            foreach (string bundleName in queued)
                assetManager.Queue(bundleName);
            Frames(5);
            return assetManager;
        }

        private static string Text(TextAsset asset)
        {
            return Encoding.UTF8.GetString(asset.bytes);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void StartsFromStreamingAssetsAndBackend(bool streamingAssetsUrl)
        {
            // Both a plain folder path and a file URI for streaming assets must work.
            var manager = StartManagers(streamingAssetsUrl ? new Uri(Streaming).AbsoluteUri : Streaming, "update");
            Assert.Equal(ManagerStatus.Ready, manager.Status);
            Assert.Equal(5, manager.GetBundleVersion("update"));
            Assert.Equal(2, manager.GetBundleVersion("episodes_1"));
            Assert.True(manager.IsBundleLoaded("update"));
            Assert.NotNull(GameConfig.Instance);
            // Update's localization, with CRLF line ends, overrides the embedded hello and adds
            // bye.
            Assert.Equal("Updated", L10n.Get("hello"));
            Assert.Equal("Bye", L10n.Get("bye"));
        }

        [Fact]
        public void LoadAssetPrefersUpdateAndFallsBackToEmbedded()
        {
            var manager = StartManagers(Streaming);
            Assert.Equal("Embedded", L10n.Get("hello"));
            Assert.Equal("embedded", Text(manager.LoadAsset<TextAsset>("Only")));

            var result = new Result();
            manager.StartCoroutine(manager.DownloadBundle("update", progress => { }, result));
            Frames(1);
            // After one frame the downloaded update wins, and names match regardless of case: only
            // finds Only.
            Assert.Equal("update", Text(manager.LoadAsset<TextAsset>("only")));
            Assert.Equal("embedded", Text(manager.LoadAssetFromEmbedded<TextAsset>("Only")));
            // Naming a bundle restricts lookup to it; a missing asset gives null.
            Assert.Null(manager.LoadAsset<TextAsset>("update", "Missing"));
        }

        [Fact]
        public void DownloadBundleFromBackendOfflineOrAssetDatabase()
        {
            var manager = StartManagers(Streaming);
            float progress = 0;
            var result = new Result();
            manager.StartCoroutine(manager.DownloadBundle("episodes_1", p => progress = p, result));
            Frames(1);
            Assert.True(result.IsSuccess);
            Assert.Equal(1, progress);
            Assert.Equal("one", Text(manager.LoadAsset<TextAsset>("episodes_1", "Episode")));

            result = new Result();
            manager.StartCoroutine(manager.DownloadBundle("nowhere", p => { }, result));
            // An unknown bundle fails before any frame, since StartCoroutine runs the routine up
            // to its first yield at once.
            Assert.Equal("Can't find bundle nowhere", result.Error);

            manager.UnloadBundle("episodes_1");
            Cheats.Offline = true;
            // Offline, the bundle is read from streaming assets under the name MakeBundleFilename
            // gives for version 2.
            Bundle(Streaming, AssetManager.MakeBundleFilename("episodes_1", 2), "Episode.txt", "offline");
            result = new Result();
            manager.StartCoroutine(manager.DownloadBundle("episodes_1", p => progress = p, result));
            Frames(1);
            Assert.True(result.IsSuccess);
            Assert.Equal("offline", Text(manager.LoadAsset<TextAsset>("episodes_1", "Episode")));

            Cheats.AssetSource = AssetSource.AssetDatabase;
            result = new Result();
            // In asset-database mode no routine is returned and the result succeeds at once.
            Assert.Null(manager.DownloadBundle("episodes_1", p => { }, result));
            Assert.True(result.IsSuccess);
        }

        [Fact]
        public void KeepsBundleBookkeeping()
        {
            var manager = StartManagers(Streaming, "update");
            Assert.True(manager.HasBundle("episodes_1"));
            Assert.False(manager.IsBundleLoaded("episodes_1"));
            Assert.Equal(new[] { "update" }, manager.GetLoadedBundleNames());
            Assert.False(manager.HasBundle("nowhere"));
            // Unknown bundles report version 0; a configured bundle keeps its version even after
            // unloading.
            Assert.Equal(0, manager.GetBundleVersion("nowhere"));

            manager.UnloadBundle("update");
            Assert.False(manager.IsBundleLoaded("update"));
            Assert.Equal(5, manager.GetBundleVersion("update"));
            Assert.Equal("embedded", Text(manager.LoadAsset<TextAsset>("Only")));

            // Once the manager is destroyed, lookups give null.
            UnityEngine.Object.Destroy(manager);
            Assert.Null(manager.LoadAsset<TextAsset>("Only"));

            // DEV_Reset forgets the bundle list taken from the configuration.
            manager.DEV_Reset();
            Assert.False(manager.HasBundle("update"));
        }

        [Fact]
        public void MakesBundleFilenames()
        {
            // With test group b the update name carries .b. and a version padded to four digits,
            // episodes_1 gets no group and keeps 12345 whole, and a null version leaves the number
            // out and uses Standalone for the Linux player.
            Configure("b");
            StartManagers(Streaming);
            Assert.Equal("update.b.Android.0012.assetbundle", AssetManager.MakeBundleFilename("update", 12, Platform.Android));
            Assert.Equal("episodes_1.iOS.12345.assetbundle", AssetManager.MakeBundleFilename("episodes_1", 12345, Platform.iOS));
            Assert.Equal("embedded.Standalone.assetbundle", AssetManager.MakeBundleFilename("embedded", null));
        }

        [Fact]
        public void AssetDatabaseModeReadsBundlesBasePathFolders()
        {
            // Plain folders, one per bundle under BundlesBasePath, supply GameConfig.asset and
            // Only.txt from embedded and the localization from update; the base AssetManager is
            // used and the path is set after Awake but before the first frame.
            Cheats.AssetSource = AssetSource.AssetDatabase;
            string basePath = Path.Combine(root, "Bundles");
            Directory.CreateDirectory(Path.Combine(basePath, "embedded", "Data"));
            Directory.CreateDirectory(Path.Combine(basePath, "update", "Data"));
            File.WriteAllText(Path.Combine(basePath, "embedded", "GameConfig.asset"), "{}");
            File.WriteAllText(Path.Combine(basePath, "embedded", "Only.txt"), "folder");
            File.WriteAllText(Path.Combine(basePath, "update", "Data", "Localization.txt"), "hello=Folder");
            Application.streamingAssetsPath = Streaming;
            var managers = new GameObject("Managers", typeof(BlazeApplication), typeof(BackendManager), typeof(AssetManager));
            managers.GetComponent<BackendManager>().BackendUrl = new Uri(Backend).AbsoluteUri;
            var manager = managers.GetComponent<AssetManager>();
            manager.BundlesBasePath = basePath;
            Frames(5);
            Assert.Equal(ManagerStatus.Ready, manager.Status);
            Assert.Equal("Folder", L10n.Get("hello"));
            Assert.NotNull(GameConfig.Instance);
            Assert.Equal("folder", Text(manager.LoadAsset<TextAsset>("Only")));
        }
    }
}
