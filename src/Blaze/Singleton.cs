using UnityEngine;

namespace Blaze
{
    /// <summary>
    /// Instance is the scene's component of type T, set when it wakes.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance { get; private set; }

        private void Awake()
        {
            Instance = this as T;
        }
    }
}
