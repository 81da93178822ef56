/*
 * Declares the "stock/list" request and its response, whose stock_list holds the presents waiting
 * to be received.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Present
{
    public class PresentListApi : AbstractApi
    {
        public override string ApiName
		{
			get
			{
				return "stock/list";
			}
		}
    }

    public class PresentListApiDto: BaseDto
    {
        // 返却されたアイテムリスト
        public List<PresentListDto> stock_list { get; set; }
    }
}
