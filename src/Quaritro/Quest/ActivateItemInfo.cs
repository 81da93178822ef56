/*
 * Holds a stage's item activation state as deserialized fields; limitType parses the limit_type
 * string again on every read.
 */
using System;

namespace Quaritro.Quest
{
	public class ActivateItemInfo
	{
		public bool      is_active       { get; set; }
		public int       m_item_id       { get; set; }
		public string    limit_type      { get; set; }
		public LimitType limitType       { get { return EnumUtil.Parse<LimitType>(limit_type); } }
		public DateTime? limit_end_date  { get; set; }
		public DateTime? play_end_date   { get; set; }
	}
}
