/*
 * Fills the info panel for a card in the battle-deck replace screen. It shows the card's
 * thumbnail, its level, and the one stat that matches the deck colour, colour-tagged against the
 * card being replaced. It also shows any bonus value, the skill text and the matching attribute
 * icon. An empty slot clears all of these and shows a prompt instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Card.DeckEdit.BattleDeckEdit
{
    public class ReplaceCardInfoController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _thumbnail;

        [SerializeField]
        private Text _level;

        [SerializeField]
        private Text _parameter;

        [SerializeField]
        private Text _specifyParameter;

        [SerializeField]
        private Text _skillLevel;

        [SerializeField]
        private Text _skillDetail;

        [SerializeField]
        private List<GameObject> _attributeIcons;

        [SerializeField]
        private Text _lbDesc;

        /// <summary>
        /// Rich-text wrappers for a stat that is higher or lower than the card being replaced.
        /// </summary>
        private const string PARAM_UP_TAG = "<color=#be1374>{0}</color>";
        private const string PARAM_DOWN_TAG = "<color=#2aa8a8>{0}</color>";

        public void Initialize(ThumbnailDrawData cardData, CardType deckType, ThumbnailDrawData beforeCard = null)
        {
            // A thumbnail left by an earlier Initialize call is reused. Only the first call
            // instantiates one, shifted 10 units right and 10 units down from its prefab position.
            var thumbnail = GetComponentInChildren<BigThumbnailItemController>();
            if (thumbnail == null)
            {
                var clone = Instantiate(_thumbnail, transform);
                clone.transform.localPosition += new Vector3(10, -10);
                thumbnail = clone.GetComponent<BigThumbnailItemController>();
            }
            thumbnail.StartDrawData(cardData);

            if (cardData.is_empty)
            {
                _level.text = string.Empty;
                _parameter.text = string.Empty;
                _specifyParameter.gameObject.SetActive(false);
                _skillLevel.text = string.Empty;
                _skillDetail.text = string.Empty;
                foreach (var icon in _attributeIcons)
                    icon.SetActive(false);
                if (_lbDesc != null)
                {
                    _lbDesc.gameObject.SetActive(true);
                    // The prompt asks for a same-colour card whenever the empty slot carries a
                    // forced colour.
                    _lbDesc.text = cardData.force_color != null
                        ? SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_select_a_same_color_card")
                        : SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_select_a_card");
                }
            }
            else
            {
                _level.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_level"), cardData.level);
                _skillLevel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_edit_skill_level"), cardData.skill_level);
                _skillDetail.text = cardData.skill_caption;

                int before_param = 0;
                int after_param = 0;
                int specify_param = 0;
                // Red reads power, green reads tech and blue reads speed. Any other deck type
                // leaves all three values at 0, so the stat shows as an unchanged 0.
                switch (deckType)
                {
                    case CardType.red:
                        // With no card being replaced, before_param stays 0, so any positive stat
                        // takes the up tag.
                        if (beforeCard != null)
                            before_param = beforeCard.power;
                        after_param = cardData.power;
                        specify_param = cardData.power_specify;
                        break;
                    case CardType.green:
                        if (beforeCard != null)
                            before_param = beforeCard.tech;
                        after_param = cardData.tech;
                        specify_param = cardData.tech_specify;
                        break;
                    case CardType.blue:
                        if (beforeCard != null)
                            before_param = beforeCard.speed;
                        after_param = cardData.speed;
                        specify_param = cardData.speed_specify;
                        break;
                    default:
                        break;
                }
                // For example, before 1200 and after 900 gives the down tag, and before 900 and
                // after 1200 gives the up tag. Equal values get no tag.
                if (after_param == before_param)
                {
                    _parameter.text = StringUtil.CreateCommaSeparatedNumber(after_param);
                }
                else if (after_param < before_param)
                {
                    _parameter.text = string.Format(PARAM_DOWN_TAG, StringUtil.CreateCommaSeparatedNumber(after_param));
                }
                else
                {
                    _parameter.text = string.Format(PARAM_UP_TAG, StringUtil.CreateCommaSeparatedNumber(after_param));
                }

                // The bonus line is shown only for a positive value; zero or a negative value
                // hides it.
                bool isFriendship = specify_param > 0;
                _specifyParameter.gameObject.SetActive(isFriendship);
                if (isFriendship)
                    _specifyParameter.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_specify_param_single"), StringUtil.CreateCommaSeparatedNumber(specify_param));

                // Icon index i stands for the deck type whose integer value is i + 1. For example,
                // a type with value 2 shows only icon 1, and a type with value 0 shows none.
                for (int i = 0; i < _attributeIcons.Count; i++)
                    _attributeIcons[i].SetActive((i + 1) == (int)deckType);

                if (_lbDesc != null)
                    _lbDesc.gameObject.SetActive(false);
            }
        }


    }
}
