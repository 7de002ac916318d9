// Stand-in for the Unity editor's AssetDatabase (UnityEditor): reads an asset from its file as a
// bundle's entry is read. Not the editor.
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        /// <summary>
        /// The path is relative to the working folder, as the editor's are to the project's.
        /// </summary>
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            if (!File.Exists(assetPath))
                return null;
            return (T)AssetBundle.MakeAsset(typeof(T), Path.GetFileNameWithoutExtension(assetPath), File.ReadAllBytes(assetPath));
        }
    }
}
