namespace Quaritro.Fes
{
    /// <summary>
    /// Plain holder of one API post value (the parameter's name is not written in the code).
    /// </summary>
    public class uf<T>
    {
        public T Item1;

        public uf(T item1)
        {
            Item1 = item1;
        }
    }
}
