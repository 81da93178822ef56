/*
 * Declares the "stock/history" request and its response, whose history_list holds presents already
 * received.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Present
{
    public class PresentListHistoryApi : AbstractApi
    {
        public override string ApiName
		{
			get
			{
				return "stock/history";
			}
		}
    }

    public class PresentListHistoryApiDto: BaseDto
    {
        // 返却されたアイテムリスト
        public List<PresentListDto> history_list { get; set; }
    }
}
