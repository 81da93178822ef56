namespace Quaritro.TitleList
{
    /// <summary>
    /// Plain holder of one API post value (the parameter's name is not written in the code).
    /// </summary>
    public class PostParameter<T>
    {
        public T Item1;

        public PostParameter(T item1)
        {
            Item1 = item1;
        }
    }

    /// <summary>
    /// Plain holder of two API post values (the parameters' names are not written in the code).
    /// </summary>
    public class PostParameter<T1, T2>
    {
        public T1 Item1;
        public T2 Item2;

        public PostParameter(T1 item1, T2 item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }
}
