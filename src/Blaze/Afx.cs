using UnityEngine;

namespace Blaze
{
    /// <summary>
    /// A self-driven effect: once started, each frame adds Time.deltaTime to elapsed and calls
    /// Set; one that does not loop concludes when elapsed reaches its length.
    /// </summary>
    public abstract class Afx<T> : MonoBehaviour where T : Afx<T>
    {
        protected float elapsed;
        private bool running;

        public abstract bool forever { get; }
        public abstract float length { get; }

        protected void StartAfx()
        {
            Reset();
            running = true;
        }

        public virtual void Reset()
        {
            elapsed = 0;
        }

        /// <summary>
        /// Returns true when the effect was running, which it then no longer is.
        /// </summary>
        public virtual bool Conclude()
        {
            if (!running)
                return false;
            running = false;
            return true;
        }

        protected abstract void Set();

        private void Update()
        {
            if (!running)
                return;
            elapsed += Time.deltaTime;
            Set();
            if (!forever && elapsed >= length)
                Conclude();
        }
    }
}
