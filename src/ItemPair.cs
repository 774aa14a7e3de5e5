/// <summary>
/// Holds a mutable pair of one AppController and one FeedDataType. The public constructor sets
/// both, and each getter returns the value as it was last stored. The parameterless constructor is
/// private, but either setter still accepts any value later.
/// </summary>
internal sealed class ItemPair
{
    private AppController firstItem;
    private FeedDataType secondItem;

    private ItemPair()
    {
    }

    internal ItemPair(
      AppController type,
      FeedDataType item)
    {
        firstItem = type;
        secondItem = item;
    }

    internal AppController GetFirstItem()
    {
        return firstItem;
    }

    internal void SetFirstItem(
      AppController type)
    {
        firstItem = type;
    }

    internal FeedDataType GetSecondItem()
    {
        return secondItem;
    }

    internal void SetSecondItem(
      FeedDataType item)
    {
        secondItem = item;
    }
}
