/*
 * Times a block: Start starts the clock, and Dispose logs the milliseconds elapsed, for example
 * using (Stopwatch.Start("load")) { ... }.
 */
using System;
using UnityEngine;

namespace Blaze
{
    /// <summary>
    /// Logs how long the block of its using statement took.
    /// </summary>
    public class Stopwatch : IDisposable
    {
        private readonly string name;
        private readonly System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();

        private Stopwatch(string name)
        {
            this.name = name;
        }

        public static Stopwatch Start(string name)
        {
            return new Stopwatch(name);
        }

        public void Dispose()
        {
            // The clock is never stopped, so each further Dispose logs the time counted from
            // Start.
            Debug.Log(string.Format("{0} took {1} ms", name, stopwatch.ElapsedMilliseconds));
        }
    }
}
