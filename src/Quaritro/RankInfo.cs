/*
 * Holds two integers, before and add, with no behavior.
 */
namespace Quaritro
{
    public class RankInfo
    {
        public int before
        {
            get;
            set;
        }

        public int add
        {
            get;
            set;
        }
    }
}
