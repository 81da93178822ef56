/*
 * Shows a rank string in a Text and colors it by rank tier.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
    [RequireComponent(typeof(Text))]
    public class ColoredRankText : MonoBehaviour
    {
        public Color color
        {
            get
            {
                return this._text.color;
            }
        }

        private Text _text;

        public void SetRank(string rank)
        {
            // Only exact Rank member names pass, because IsDefined compares strings
            // case-sensitively. For example, "sss" or " S" sends an error report and leaves the
            // text and color unchanged.
            var type = typeof(MilkHallRankMasterData.Rank);
            if (!System.Enum.IsDefined(type, rank))
            {
                ErrorReportApi.SendClientErrorReport("rank is not defined, so could not set rank.");
                return;
            }

            Color color;
            // Ranks map to four colors: SSS alone; SS, S and A; B, C and D; E, F and G. Any other
            // defined member falls to default and gets the same color as SSS.
            switch ((MilkHallRankMasterData.Rank)System.Enum.Parse(type, rank))
            {
                case MilkHallRankMasterData.Rank.SSS:
                    ColorUtility.TryParseHtmlString("#ad8301", out color);
                    break;
                case MilkHallRankMasterData.Rank.SS:
                case MilkHallRankMasterData.Rank.S:
                case MilkHallRankMasterData.Rank.A:
                    ColorUtility.TryParseHtmlString("#d23373", out color);
                    break;
                case MilkHallRankMasterData.Rank.B:
                case MilkHallRankMasterData.Rank.C:
                case MilkHallRankMasterData.Rank.D:
                    ColorUtility.TryParseHtmlString("#a537f8", out color);
                    break;
                case MilkHallRankMasterData.Rank.E:
                case MilkHallRankMasterData.Rank.F:
                case MilkHallRankMasterData.Rank.G:
                    ColorUtility.TryParseHtmlString("#2f98db", out color);
                    break;
                default:
                    ColorUtility.TryParseHtmlString("#ad8301", out color);
                    break;
            }

            // The Text component is fetched lazily on the first valid SetRank. Until then _text is
            // null, so the color getter must not be read before that call.
            if (this._text == null)
            {
                this._text = this.GetComponent<Text>();
            }
            this._text.text = rank;
            this._text.color = color;
        }
    }
}
