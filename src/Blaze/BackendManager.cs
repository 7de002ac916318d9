/*
 * Start requests configuration.json from BackendUrl once, parses it with JsonUtility and only then
 * sets the status to Ready. If the request fails, it logs, stays Initializing and leaves
 * Configuration null. DownloadFile is a coroutine that reports through the Result passed in: on
 * success it sets Value and clears Error, and on failure it copies the request's error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Blaze
{
    [Serializable]
    public class BundleVersionInfo
    {
        public int appVersion;
        public int bundleVersion;
    }

    [Serializable]
    public class BundleInfo
    {
        public string id;
        public List<BundleVersionInfo> versions = new List<BundleVersionInfo>();
    }

    [Serializable]
    public class BackendConfiguration
    {
        public string testGroup;
        public List<BundleInfo> bundles = new List<BundleInfo>();
    }

    /// <summary>
    /// Client of the game's backend: reads BackendUrl/configuration.json on start, and fetches
    /// files from BackendUrl/version/fileName.
    /// </summary>
    public class BackendManager : Manager<BackendManager>
    {
        // Set in Inspector!
        public string BackendUrl;

        public BackendConfiguration Configuration { get; private set; }

        public string TestGroup
        {
            // Empty while the configuration is not loaded, or when it has no test group.
            get { return Util.Maybe(Configuration, c => c.testGroup) ?? string.Empty; }
        }

        public IEnumerator DownloadFile(string fileName, int version, Action<float> progressCallback, Result<WWW> result)
        {
            // Version 3 and fileName x give BackendUrl/3/x.
            var www = new WWW(string.Format("{0}/{1}/{2}", BackendUrl, version, fileName));
            yield return www;
            // Called once, after the request has completed, not while it is running.
            progressCallback(www.progress);
            if (www.error == null)
            {
                result.Value = www;
                result.ClearError();
            }
            else
            {
                result.Error = www.error;
            }
        }

        private IEnumerator Start()
        {
            var www = new WWW(BackendUrl + "/configuration.json");
            yield return www;
            if (www.error != null)
            {
                DEV_LogError("Can't read the configuration: {0}", www.error);
                yield break;
            }
            Configuration = JsonUtility.FromJson<BackendConfiguration>(www.text);
            DEV_Log("Ready");
            Status = ManagerStatus.Ready;
        }
    }
}
