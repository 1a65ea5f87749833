namespace UIC.RightSide.UicEpg
{
    /// <summary>
    /// A row of a guide list or grid: the channel-list node it shows and whether it is a folder.
    /// </summary>
    public interface IUicEpgListHolderElement
    {
        ChList.Node Node { get; }
        bool IsFolder { get; }
    }
}
