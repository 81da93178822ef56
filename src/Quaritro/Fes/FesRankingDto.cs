/*
 * Carries the fes ranking returned by the ranking request.
 */
using Quaritro.Battle;
using Quaritro.Model;

namespace Quaritro.Fes
{
    /// <summary>
    /// フェスランキング情報
    /// </summary>
    public class FesRankingDto : BaseDto
    {
        public FesRanking fes_ranking { get; set; }
    }
}
