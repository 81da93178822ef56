/*
 * An item shown for a place, with its limit type parsed again on each read.
 */
namespace Quaritro.Quest
{
	public class DisplayItemInfo
	{
		public int       m_item_id   { get; set; }
		public string    limit_type  { get; set; }
		public LimitType limitType   { get { return EnumUtil.Parse<LimitType>(limit_type); } }
	}
}
