using System;
using UnityEngine;

namespace Blaze
{
    public class BlazeApplication : Singleton<BlazeApplication>
    {
        /// <summary>
        /// Application.version, such as "1.2.130", whose Build (130) is the app build.
        /// </summary>
        public Version Version
        {
            get { return new Version(Application.version); }
        }

        public Task StartTask(string format, params object[] args)
        {
            return new Task(string.Format(format, args));
        }

        /// <summary>
        /// A named piece of work whose progress is kept and logged until it is disposed.
        /// </summary>
        public class Task : IDisposable
        {
            public readonly string Name;
            public float Progress { get; private set; }

            internal Task(string name)
            {
                Name = name;
                Debug.Log("Task " + Name + " started");
            }

            public void SetProgress(float progress)
            {
                Progress = progress;
                Debug.Log(string.Format("Task {0}: {1:P0}", Name, progress));
            }

            public void Dispose()
            {
                Debug.Log("Task " + Name + " ended");
            }
        }
    }
}
