namespace ObjectModel
{
    /// <summary>
    /// A single sprite that can also take part in a merge.
    /// </summary>
    public interface IMergeSprite : ISingleSprite, IMergeTexture
    {
    }
}
