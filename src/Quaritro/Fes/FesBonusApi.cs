/*
 * Requests the bonus data of a fes, and chooses the revival variant of the request when the
 * current fes is a revival.
 */
using System.Collections;

namespace Quaritro.Fes
{
    public class FesBonusApi : AbstractApi
    {
        /// <summary>
        /// FesBonusApi.
        /// </summary>
        /// <param name="fesId">指定がなければ現在開催中のIDにする</param>
        public FesBonusApi(int fesId = 0)
        {
            // A fes id of 0 means the current fes.
            if (fesId == 0)
            {
                // デフォルトの fes_id を指定
                fesId = ContentsDataManager.Instance.CurrentMFes.m_fes_id;
            }

            // The resolved id is posted as the request's parameter.
            this.AddPostParameter(new Param.ApiParamProp<int>(fesId));
        }

        public override string ApiName
        {
            get
            {
                return "fes/bonus";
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

    /// <summary>
    /// Fes報酬Api接続ヘルパ
    /// </summary>
    public class FesBonusApiConnectHelper
    {
        public static IEnumerator ConnectAndWait(System.Action<bool, FesBonusDto> callback)
        {
            bool isSuccess = false;
            FesBonusDto _dto = null;

            bool isRevival = ContentsDataManager.Instance.CurrentMFes.isRevival;
            // The default request uses the current fes id.
            AbstractApi api = new FesBonusApi();
            if (isRevival)
            {
                api = new RevivalFesBonusApi();
            }

            yield return api.ConnectAndWait((bool suc, FesBonusDto dto) =>
            {
                isSuccess = suc;
                _dto = dto;
            });

            // The callback runs only on success; a failure returns without calling it.
            if (!isSuccess)
                yield break;

            callback?.Invoke(isSuccess, _dto);
        }
    }
}
