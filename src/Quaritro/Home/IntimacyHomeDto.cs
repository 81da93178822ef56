/*
 * Response model for the intimacy home request. Its chara_intimacy feeds
 * HomeIntimacyGaugeController.Initialize.
 */
namespace Quaritro.Home
{
    public class IntimacyHomeDto : BaseDto
    {
        public class CharaIntimacy : Quest.Result.ResultInfo.Intimacy
        {
            public int rest_intimacy_get_count { get; set; }
        }

        public class GetIntimacyBonusList
        {
            public string give_type;
            public int give_id;
            public int give_count;
        }

        public CharaIntimacy chara_intimacy { get; set; }
        public GetIntimacyBonusList get_intimacy_bonus_list { get; set; }
    }
}
