namespace Quaritro.Shop
{
    /// <summary>
    /// Plain holder of one API post value (the parameter's name is not written in the code).
    /// </summary>
    public class un<T>
    {
        public T Item1;

        public un(T item1)
        {
            Item1 = item1;
        }
    }
}
