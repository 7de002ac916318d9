/*
 * Small helpers that map the runtime platform, guard a call against null and join strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Blaze
{
    public enum Platform { Android, iOS, Standalone }

    public static class Util
    {
        public static Platform GetRuntimePlatform()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    return Platform.Android;
                case RuntimePlatform.IPhonePlayer:
                    return Platform.iOS;
                // Every platform other than Android and iPhone, the editor included, counts as
                // Standalone.
                default:
                    return Platform.Standalone;
            }
        }

        /// <summary>
        /// f(value), or the default when value is null.
        /// </summary>
        public static TResult Maybe<T, TResult>(T value, Func<T, TResult> f) where T : class
        {
            // For a value-type result, a null input gives that type's default, such as 0 for an
            // int, not null.
            return value == null ? default(TResult) : f(value);
        }

        public static string StringConcat(IEnumerable<string> items, string separator)
        {
            // An empty sequence gives an empty string.
            return string.Join(separator, items);
        }
    }
}
