/*
 * Availability limits: unlimited (0), limited period (1) or one day (2), each with a Description
 * label.
 */
using System.ComponentModel;

namespace Quaritro.Quest
{
	public enum LimitType
	{

		/// <summary>無期限</summary>
		[Description("無期限")]
		none = 0,

		/// <summary>期間限定</summary>
		[Description("期間限定")]
		limited = 1,

		/// <summary>1日限定</summary>
		[Description("1日限定")]
		daily = 2
	}
}
