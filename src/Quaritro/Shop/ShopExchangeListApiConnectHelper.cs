/*
 * Fetches the exchange list for one shop group inside a coroutine, and hands the DTO to the
 * callback only when the request succeeds.
 */
using System;
using System.Collections;

namespace Quaritro.Shop
{
    /// <summary>
    /// 交換リスト取得APIコネクトヘルパークラス
    /// </summary>
    public class ShopExchangeListApiConnectHelper
    {
        /// <summary>
        /// 交換リストを取得し、指定されたコールバックを実行する処理を行う。
        /// </summary>
        /// <param name="shopGroupId">ショップグループID</param>
        public static IEnumerator ConnectAndWait(int shopGroupId, Action<ShopExchangeListDto> callback)
        {
            bool isSuccess = false;
            ShopExchangeListDto dto = null;
            ShopExchangeListApi api = new ShopExchangeListApi();
            // The shop group id is the only parameter, added before connecting.
            api.AddPostParameter(new un<int>(shopGroupId));

            yield return api.ConnectAndWait<ShopExchangeListDto>((s, d) =>
            {
                isSuccess = s;
                dto = d;
            });

            // On failure nothing is called back, so callers never receive a null from a failed
            // request.
            if (!isSuccess)
            {
                yield break;
            }
            if (callback != null)
            {
                callback(dto);
            }
        }
    }
}
