/*
 * Request for the gacha/play endpoint that posts the chosen gacha id as m_gacha_id.
 */
namespace Quaritro.Card.Gacha
{
    public class GachaPlayApi : AbstractApi
    {
        public GachaPlayApi(int parameter)
        {
            PostParameter.Add("m_gacha_id", parameter);
        }

        public override string ApiName
        {
            get { return "gacha/play"; }
        }

        public override string DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }

    }
}
