/*
 * Area difficulty levels easy, normal and hard, stored as 0, 1 and 2.
 */
namespace Quaritro.Quest
{
    public enum AreaDifficulty
    {
        /// <summary>EASY</summary>
        easy = 0,
        /// <summary>NORMAL</summary>
        normal = 1,
        /// <summary>HARD</summary>
        hard = 2,
    }
}
