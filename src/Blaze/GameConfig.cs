namespace Blaze
{
    /// <summary>
    /// The game's settings asset, loaded by AssetManager from the update or embedded bundle.
    /// </summary>
    public class GameConfig : SingletonScriptableObject<GameConfig>
    {
    }
}
