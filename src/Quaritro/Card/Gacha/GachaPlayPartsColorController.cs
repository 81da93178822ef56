/*
 * Tints every assigned sprite with one of three serialized colours chosen by card rarity. The
 * effect controller calls Init once per ripple, matching ripples to drop order. SR and SSR share a
 * colour, and N and any unlisted rarity fall back to the N colour.
 */
using UniRx.Triggers;
using UnityEngine;
using RALDATOR;

namespace Quaritro.Card.Gacha
{
    public class GachaPlayPartsColorController : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer[] _colorParts;

        [SerializeField]
        private Color _colorN;

        [SerializeField]
        private Color _colorR;

        [SerializeField]
        private Color _colorSR_SSR;

        private Color _color;

        private void Awake()
        {

        }

        /// <summary>
        /// Any rarity outside N, R, SR and SSR takes the default branch and gets the N colour.
        /// </summary>
        public void Init(CardRarity rarity)
        {
            switch (rarity)
            {
                case CardRarity.N:
                    _color = _colorN;
                    break;
                case CardRarity.R:
                    _color = _colorR;
                    break;
                case CardRarity.SR:
                case CardRarity.SSR:
                    _color = _colorSR_SSR;
                    break;
                default:
                    _color = _colorN;
                    break;
            }

            foreach (var a in _colorParts)
            {
                a.color = _color;
            }
        }
    }

}
