// The engine's part and no more: sets what Unity's player settings and inspector would set, puts
// the managers in the scene and runs frames until the assets are ready.
using System;
using Blaze;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Queues bundles to download at start, since QueueBundleToDownload is for inheritors.
    /// </summary>
    public class ExampleAssetManager : AssetManager
    {
        public void Queue(string bundleName)
        {
            QueueBundleToDownload(bundleName);
        }
    }

    public static class Program
    {
        private const int MaxFrames = 600;

        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: Example <streamingAssetsPath or URL> <version> <backend file:// URL> [bundle...]");
                return 2;
            }
            Application.streamingAssetsPath = args[0];
            Application.version = args[1];

            var managers = new GameObject("Managers", typeof(BlazeApplication), typeof(BackendManager), typeof(ExampleAssetManager), typeof(AudioSource), typeof(AudioManager));
            managers.GetComponent<BackendManager>().BackendUrl = args[2];
            managers.GetComponent<AudioManager>().MusicAudioSource = managers.GetComponent<AudioSource>();
            var assetManager = managers.GetComponent<ExampleAssetManager>();
            for (int i = 3; i < args.Length; i++)
                assetManager.Queue(args[i]);

            for (int frame = 0; assetManager.Status != ManagerStatus.Ready; frame++)
            {
                if (frame == MaxFrames)
                {
                    Console.Error.WriteLine("AssetManager is not Ready after {0} frames", MaxFrames);
                    return 1;
                }
                EngineLoop.Frame();
            }

            foreach (BundleInfo bundle in managers.GetComponent<BackendManager>().Configuration.bundles)
                Console.WriteLine("{0}: version {1}, {2}", bundle.id, assetManager.GetBundleVersion(bundle.id), assetManager.IsBundleLoaded(bundle.id) ? "loaded" : "not loaded");
            return 0;
        }
    }
}
