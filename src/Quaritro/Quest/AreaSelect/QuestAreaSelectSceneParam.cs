/*
 * Carries an area list, category and difficulty into the area select scene; the constructor sets
 * the first two and leaves AreaDifficulty at its default.
 */
namespace Quaritro.Quest.AreaSelect
{
    using Quaritro.Model;

    public class QuestAreaSelectSceneParam
    {
        public QuestAreaSelectSceneParam(AreaListDto dto, Quaritro.Model.AreaCategory areaCategory)
        {
            this.Dto = dto;
            this.AreaCategory = areaCategory;
        }

        public AreaListDto Dto { get; set; }

        public AreaCategory AreaCategory { get; set; }

        public AreaDifficulty AreaDifficulty { get; set; }
    }
}
