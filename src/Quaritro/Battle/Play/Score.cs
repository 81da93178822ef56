/*
 * Ranks play results from Bad (0) up to Perfect_ (5).
 */
namespace Quaritro.Battle.Play
{
    /// <summary>
    /// スコア
    /// </summary>
    public enum Score
    {
        Bad = 0,

        Normal = 1,

        Good = 2,

        Good_ = 3,

        Perfect = 4,
        
        Perfect_ = 5,
    }
}
