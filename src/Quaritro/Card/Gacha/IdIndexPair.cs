namespace Quaritro.Card.Gacha
{
    /// <summary>
    /// An id with its index in a list (used to find where a gacha series sits in the shown list).
    /// </summary>
    public class IdIndexPair<TId, TIndex>
    {
        public TId Id { get; private set; }
        public TIndex Index { get; private set; }

        public IdIndexPair(TId id, TIndex index)
        {
            Id = id;
            Index = index;
        }
    }
}
