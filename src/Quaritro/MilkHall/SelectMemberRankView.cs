/*
 * Shows the deck's total parameter, its rank and a gauge showing progress within that rank, and
 * rebuilds the row of rank labels from the rank master data on each update. The rank and the gauge
 * value both come from rankData for the same total. At SSS, the normal gauge and rank text are
 * swapped for separate SSS objects. The matched rank entry is returned to the caller.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using System.Linq;

namespace Quaritro.MilkHall
{
    /// <summary>
    /// 所属員選択画面のランク表示
    /// </summary>
    public class SelectMemberRankView : MonoBehaviour
    {
        /// <summary>
        /// ランクテキスト
        /// </summary>
        [SerializeField]
        ColoredRankText _rankText;

        /// <summary>
        /// ランクゲージ
        /// </summary>
        [SerializeField]
        AnchorGauge _rankGauge;

        /// <summary>
        /// 総合パラメータテキスト
        /// </summary>
        [SerializeField]
        Text _totalParamText;

        /// <summary>
        /// ゲージ画像
        /// </summary>
        [SerializeField]
        Image _rankGaugeImage;

        /// <summary>
        /// ランクの境目プレハブ
        /// </summary>
        [SerializeField]
        RectTransform _rankBorderPrototype;

        /// <summary>
        /// ランクの境目ドット
        /// </summary>
        [SerializeField]
        GameObject _rankBorderDot;

        /// <summary>
        /// ランクの境目親グループ
        /// </summary>
        [SerializeField]
        HorizontalLayoutGroup _rankBorderGrid;

        /// <summary>
        /// SSSランク以上表示ゲージオブジェクト
        /// </summary>
        [SerializeField]
        GameObject _sssRankGauge;

        /// <summary>
        /// SSSランク以上表示ランクオブジェクト
        /// </summary>
        [SerializeField]
        GameObject _sssRankText;

        /// <summary>
        /// Expects rankData to return a rank entry for any total. The entry's rank string is read
        /// without a null check.
        /// </summary>
        public MilkHallRankMasterData UpdateRank(DeckMemberData deckData, SelectMemberRankData rankData)
        {
            var total = deckData.GetTotalParam();
            var currentRankMasterData = rankData.GetRankByTotalParam(total);

            // 色、ランク、テキスト更新
            _rankText.SetRank(currentRankMasterData.rank);
            // Groups the digits with commas and shows no decimals; for example, 12345 is shown as
            // "12,345".
            _totalParamText.text = string.Format("{0:#,0}", total);
            var gaugeValue = rankData.GetRankGaugeValueByTotalParam(total);
            // Maps the gauge value to 0.028 plus 0.975 times the value, so 0 shows as 0.028 and
            // 0.5 shows as 0.5155.
            _rankGauge.SetValueImmediate(0.028f + gaugeValue * 0.975f);

            // These copy the rank text's colour after SetRank, so they follow whatever colour the
            // rank text has at that point.
            _totalParamText.color = _rankText.color;
            _rankGaugeImage.color = _rankText.color;


            foreach (Transform t in _rankBorderGrid.transform)
            {
                // Destroy is deferred until the end of the frame, so the old labels are removed
                // only then.
                Destroy(t.gameObject);
            }
            _rankBorderGrid.gameObject.SetActive(false);
            _rankBorderPrototype.gameObject.SetActive(false);
            // Each label gets an equal share of the grid width; for example, a width of 600 with 6
            // ranks gives each label 100.
            _rankBorderPrototype.sizeDelta =
                new Vector2(_rankBorderGrid.GetComponent<RectTransform>().sizeDelta.x / rankData.rankMasterData.Count,
                _rankBorderPrototype.sizeDelta.y);

            // Labels run from the lowest need_score upward.
            var masterList = rankData.rankMasterData.OrderBy(x => x.need_score).ToList();

            // A smaller font is used when SSS is one of the ranks.
            if (masterList.Any(x => x.rank == MilkHallRankMasterData.Rank.SSS.ToString()))
            {
                _rankBorderPrototype.GetComponent<Text>().fontSize = 16;
            }
            else
            {
                _rankBorderPrototype.GetComponent<Text>().fontSize = 20;
            }

            foreach (var rankMasterData in masterList)
            {
                _rankBorderDot.SetActive(rankMasterData != masterList.FirstOrDefault());

                // Copies come from an inactive prototype, so each one is activated after its text
                // is set.
                var rankText = Instantiate(_rankBorderPrototype, _rankBorderGrid.transform);
                rankText.GetComponent<Text>().text = rankMasterData.rank;
                rankText.gameObject.SetActive(true);

            }
            _rankBorderGrid.gameObject.SetActive(true);


            // SSS以上の時は、ゲージ自体を非表示にする
            var isSSSOver = currentRankMasterData.rank.Equals(MilkHallRankMasterData.Rank.SSS.ToString());
            // The SSS objects and the normal gauge and rank text are toggled in opposite
            // directions, so only one set is visible.
            _sssRankGauge.SetActive(isSSSOver);
            _sssRankText.SetActive(isSSSOver);
            _rankGauge.gameObject.SetActive(!isSSSOver);
            _rankText.gameObject.SetActive(!isSSSOver);

            return currentRankMasterData;
        }
    }
}
