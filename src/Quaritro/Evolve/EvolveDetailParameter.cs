/*
 * Fills one stat column of a card and is used in pairs for before and after evolving. A column
 * shows the level text and gauge, power, speed and technique, and the rarity mark. Where a limit
 * break mark is wired, it also shows that mark and its gauge.
 */
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Evolve
{
    public class EvolveDetailParameter : UnityEngine.MonoBehaviour
    {
        [UnityEngine.HeaderAttribute("Labels")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _level;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _power;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _speed;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.Text _tech;

        [UnityEngine.HeaderAttribute("Images")]
        [UnityEngine.SerializeField]
        private UnityEngine.UI.RawImage _rarity;
        [UnityEngine.SerializeField]
        private UnityEngine.UI.RawImage _limitBreakMNark;
        [UnityEngine.SerializeField]
        private FilledGauge _limitBreakGauge;
        [UnityEngine.SerializeField]
        private SlicedGauge _levelGauge;

        public void Initialize(Card.CardSummaryDto dto)
        {
            _level.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_evolve_level_label"), dto.card_level, dto.max_level);
            // The level gauge is optional; the float casts keep the ratio fractional, so level 30
            // of 60 fills half.
            if (_levelGauge != null)
            {
                _levelGauge.SetValueImmediate((float)dto.card_level / (float)dto.max_level);
            }
            _power.text = StringUtil.CreateCommaSeparatedNumber(dto.power);
            _speed.text = StringUtil.CreateCommaSeparatedNumber(dto.speed);
            _tech.text = StringUtil.CreateCommaSeparatedNumber(dto.technique);

            // Only columns with a limit break mark touch the limit break gauge, so that gauge must
            // be wired wherever the mark is.
            if (_limitBreakMNark != null)
            {
                _limitBreakMNark.gameObject.SetActive(dto.limit_break > 0);
                if (dto.limit_break > 0)
                {
                    // The gauge fills by quarters: limit break 2 gives 0.5, and 4 gives a full
                    // gauge.
                    _limitBreakGauge.SetValueImmediate(dto.limit_break / 4f);
                    // The mark texture is picked by rarity and loaded or downloaded into the
                    // image.
                    RALDATOR.ResourceLoader.TextureLoader.CardParts.LoadOrDownload(
                        new CardPartsLoadInfo()
                        {
                            rarity = dto.rarity.ToString(),
                            imageType = CardPartsImageType.awake_mark
                        }
                    , _limitBreakMNark);
                }
            }

            // The rarity mark loads for every column, whatever the limit break.
            RALDATOR.ResourceLoader.TextureLoader.CardParts.LoadOrDownload(
                new CardPartsLoadInfo()
                {
                    rarity = dto.rarity.ToString(),
                    imageType = CardPartsImageType.rarity_mark
                }
                , _rarity);
        }
    }
}
