/*
 * Requests item consumption. The constructor fills the POST parameters with the item id and a use
 * count that defaults to 1, and ApiName gives the endpoint path.
 */
namespace Quaritro.ItemList
{
    using Quaritro.Model;
    using Quaritro.Common;

    public class ItemConsumeApi : AbstractApi
    {
        public ItemConsumeApi(int m_item_id, int use_count = 1)
        {
            PostParameter.Add("m_item_id", m_item_id);
            PostParameter.Add("use_count", use_count);
        }

        public override string ApiName
        {
            get { return "item/consume"; }
        }
    }

    public class ItemConsumeDto : BaseDto
    {

    }
}
