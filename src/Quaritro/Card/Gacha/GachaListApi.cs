/*
 * Supplies the gacha/list endpoint name and keeps the base dummy JSON file name.
 */
using RALDATOR.UpperView;

namespace Quaritro.Card.Gacha
{
	public class GachaListApi : AbstractApi
	{
		public override string ApiName
		{
			get
			{
				return "gacha/list";
			}
		}

		public override string DummyJsonFileName
		{
			get
			{
				return base.DummyJsonFileName;
			}
		}
	}
}
