/*
 * Tab entry for a quest category; the write-only string setters parse incoming names into the enum
 * properties that callers read.
 */
using Quaritro.Model;

namespace Quaritro.Quest
{
	public class CategoryTabData
 	{
		public string category_type { set { categoryType = EnumUtil.Parse<AreaCategory>(value); } }
		public AreaCategory categoryType { get; set; }

		public string badge_type { set { badgeType = EnumUtil.Parse<TabBadgeType>(value); } }
		public TabBadgeType badgeType { get; set; }
	}
}
