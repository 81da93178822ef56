/*
 * Fetches fes top data for either a normal or a revival fes. The helper starts with a FesTopApi.
 * For a revival fes it maps the fes id to a revival id through master data and swaps in
 * RevivalFesTopApi. It yields until the request finishes, then calls the callback only on success.
 */
using System;
using System.Collections;
using System.Linq;

namespace Quaritro.Fes
{
    public class FesTopApi : AbstractApi
    {
        public FesTopApi(int m_fes_id)
        {
            AddPostParameter(new uf<int>(m_fes_id));
        }

        public override String ApiName
        {
            get { return "fes/top"; }
        }

        /// <summary>
        /// ダミーjsonファイル名取得
        /// </summary>
        public override String DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }
    }

    /// <summary>
    /// フェストップ情報取得APIコネクトヘルパークラス
    /// </summary>
    public class FesTopApiConnectHelper
    {
        /// <summary>
        /// フェストップ情報取得し、指定されたコールバックを実行する処理を行う。
        /// </summary>
        /// <param name="fesId">フェスID</param>
        /// <param name="isRevival">復刻イベントであることを示すフラグ</param>
        public static IEnumerator ConnectAndWait(int fesId, bool isRevival, Action<bool, FesTopDto> callback)
        {
            bool isSuccess = false;
            FesTopDto _dto = null;
            AbstractApi api = new FesTopApi(fesId);

            // 復刻の場合、フェスIDから復刻フェスIDを検索して取得する
            if (isRevival)
            {
                int revivalFesId = 0;
                // Finds the first revival master row whose original_m_fes_id equals fesId.
                var mRevivalFes = Model.MasterDataRepository.revivalFes.FindAll().FirstOrDefault(d => d.original_m_fes_id == fesId);
                if (mRevivalFes != null)
                {
                    // When no row matches, revivalFesId stays 0 and the request is still sent with
                    // 0.
                    revivalFesId = mRevivalFes.m_revival_fes_id;
                }
                api = new RevivalFesTopApi(revivalFesId);
            }

            // Both endpoints are read into FesTopDto. Its revival_* setters fold revival fields
            // into the normal ones.
            yield return api.ConnectAndWait<FesTopDto>((s, d) =>
            {
                isSuccess = s;
                _dto = d;
            });

            // On failure the coroutine ends without invoking the callback, so a callback only ever
            // receives true.
            if (!isSuccess)
            {
                yield break;
            }
            if (callback != null)
            {
                callback(isSuccess, _dto);
            }
        }
    }
}
