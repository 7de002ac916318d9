namespace Blaze
{
    /// <summary>
    /// Local is transform.localPosition, World is transform.position and Anchor is the
    /// RectTransform's anchoredPosition.
    /// </summary>
    public enum FrameOfReference { Local, World, Anchor }
}
