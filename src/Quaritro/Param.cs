namespace Quaritro
{
    /// <summary>
    /// Plain holder of one API post value (the parameter's name is not written in the code).
    /// </summary>
    public class Param<T>
    {
        public T Item1;

        public Param(T item1)
        {
            Item1 = item1;
        }
    }

    public static class Param
    {
        /// <summary>
        /// Plain holder of one API post value (the parameter's name is not written in the code).
        /// </summary>
        public class ApiParamProp<T>
        {
            public T Item1;

            public ApiParamProp(T item1)
            {
                Item1 = item1;
            }
        }
    }
}
