/*
 * Holds fixed milk hall values: the map zoom bounds, the character scale and the two default
 * characters. DEFAULT_CHARA_SCRIPT_FILES names carry the ids of DEFAULT_CHARA_IDS, in the same
 * order.
 */
namespace Quaritro.MilkHall
{
    public static class MilkHallSettings
    {
        public const float MAP_SCALE_MIN = 1f;
        public const float MAP_SCALE_MAX = 2f;
        public const float CHARA_SCALE = 0.45f;
        public static readonly int[] DEFAULT_CHARA_IDS = { 4, 9 };

        public static readonly string[] RESULT_VOICES =
        {
            "v_ai_075",
            "v_oj_077"
        };

        public static readonly string[] RESULT_CHARA_IMAGES =
        {
            "tutorial/chara/tutorial_chara_ai00ab.png",
            "tutorial/chara/tutorial_chara_oj00bc.png"
        };

        public static readonly string[] DEFAULT_CHARA_SCRIPT_FILES =
        {
            "default_4.txt",
            "default_9.txt"
        };
    }
}
