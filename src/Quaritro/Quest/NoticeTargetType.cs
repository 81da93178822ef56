/*
 * What a notice targets: area level, area category, its balloon, or home quest.
 */
namespace Quaritro.Quest{
    public enum NoticeTargetType
    {
        // エリア
        area_level = 0,

        // エリア分類
        area_category = 1,

        // エリア分類吹き出し用
        area_category_balloon = 2,

        home_quest = 3,
    }
}
