/*
 * Holds one static Instance per T, which is assigned from outside.
 */
using UnityEngine;

namespace Blaze
{
    public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
    {
        public static T Instance { get; set; }
    }
}
