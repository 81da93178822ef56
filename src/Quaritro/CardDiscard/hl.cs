namespace Quaritro.CardDiscard
{
    /// <summary>
    /// Plain holder of one API post value (the parameter's name is not written in the code).
    /// </summary>
    public class hl<T>
    {
        public T Item1;

        public hl(T item1)
        {
            Item1 = item1;
        }
    }
}
