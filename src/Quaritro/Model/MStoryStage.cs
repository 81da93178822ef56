/*
 * Story stage row that places a stage within a series, typed by StageType, with a name and a
 * condition_stage_id.
 */
using MessagePack;

namespace Quaritro.Model
{
    public class MStoryStage
    {
        public int m_story_stage_id { get; set; }
        public int m_story_series_id { get; set; }
        public StageType stage_type { get; set; }
        public string name { get; set; }
        public int condition_stage_id { get; set; }

        /// <summary>
        /// ストーリーステージの種別
        /// </summary>
        /// <remarks>
        /// プロローグ、前半、後半
        /// </remarks>
        public enum StageType {
            prologue,
            firstHalf,
            secondHalf,
        }
	}
}
