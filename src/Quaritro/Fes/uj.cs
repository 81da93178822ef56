namespace Quaritro.Fes
{
    /// <summary>
    /// Plain holder of two API post values (the parameters' names are not written in the code).
    /// </summary>
    public class uj<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;

        public uj(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }
}
