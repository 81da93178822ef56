/*
 * Declares the "stock/receive" request, which takes a stock_number_list parameter. Its response
 * carries the received presents and is_received, which is false when only some presents could be
 * received.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Present
{
    public class PresentReceiveApi : AbstractApi
    {
        public override string ApiName
		{
			get
			{
				return "stock/receive";
			}
		}

        /// <summary>
        /// Returns the base value unchanged.
        /// </summary>
        public override string DummyJsonFileName
		{
			get
			{
				return base.DummyJsonFileName;
			}
		}
    }

    public class PresentReceiveApiDto : BaseDto
    {
        // 返却されたアイテムリスト
        public List<PresentListDto> received_list { get; set; }
        public bool is_received { get; set; }
    }
}
