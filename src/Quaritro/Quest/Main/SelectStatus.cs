/*
 * Selection side, where Right is 0, Left 1 and Neutral 2.
 */
namespace Quaritro.Quest.Main
{
    public enum SelectStatus
    {
        Right = 0,
        Left = 1,
        Neutral = 2
    }
}
