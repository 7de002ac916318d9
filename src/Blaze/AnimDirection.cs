namespace Blaze
{
    /// <summary>
    /// In plays an effect's curves forward; Out plays them backward, from their end to their start.
    /// </summary>
    public enum AnimDirection { In, Out }
}
