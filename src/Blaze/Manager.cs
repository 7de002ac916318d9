/*
 * Base for singleton managers. Subclasses set Status to Ready once they are set up, and callers
 * yield on WaitForReady, which checks once a frame. The log helpers prefix each message with the
 * concrete type's name, for example "[BackendManager] Ready".
 */
using System.Collections;
using UnityEngine;

namespace Blaze
{
    public enum ManagerStatus { Initializing, Ready }

    public class Manager<T> : Singleton<T> where T : MonoBehaviour
    {
        public ManagerStatus Status { get; protected set; }

        public IEnumerator WaitForReady()
        {
            while (Status != ManagerStatus.Ready)
                yield return null;
        }

        protected void DEV_Log(string format, params object[] args)
        {
            Debug.Log(DEV_Format(format, args));
        }

        protected void DEV_LogError(string format, params object[] args)
        {
            Debug.LogError(DEV_Format(format, args));
        }

        protected void DEV_LogOverwritable(string format, params object[] args)
        {
            // Writes an ordinary log line, the same as DEV_Log.
            DEV_Log(format, args);
        }

        protected void DEV_LogResult(Result result, string format, params object[] args)
        {
            // On success the line gets ": OK" appended. On failure it gets the error appended and
            // is logged as an error.
            if (result.IsSuccess)
                DEV_Log(format + ": OK", args);
            else
                DEV_LogError(format + ": " + result.Error, args);
        }

        private string DEV_Format(string format, object[] args)
        {
            return "[" + GetType().Name + "] " + string.Format(format, args);
        }
    }
}
