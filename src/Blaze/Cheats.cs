namespace Blaze
{
    public enum AssetSource { Bundles, AssetDatabase }

    /// <summary>
    /// Set by a developer: where assets come from, and whether bundles are read from streaming
    /// assets instead of the backend.
    /// </summary>
    public static class Cheats
    {
        public static AssetSource AssetSource;
        public static bool Offline;
    }
}
