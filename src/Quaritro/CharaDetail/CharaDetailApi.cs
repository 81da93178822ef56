/*
 * Request to the chara/detail API, posting the character id as m_chara_id.
 */
namespace Quaritro.CharaDetail
{
	public class CharaDetailApi : AbstractApi
	{
		public override string ApiName {
			get {
				return "chara/detail";
			}
		}

		public CharaDetailApi(int mCharaId)
		{
			PostParameter.Add("m_chara_id", mCharaId);
		}
	}
}
