/*
 * Fills one ranking balloon for a tower event player: floor label, name, crown, balloon style and
 * a single leader card thumbnail. Which object of each paired text and image set is shown is
 * driven by flags on the player data. Taps and long taps on the thumbnail both call the supplied
 * action.
 */
using UnityEngine;
using UnityEngine.Events;
using Quaritro.Card;
using Quaritro.Fes;

namespace Quaritro.TowerEvent
{
    public class TowerEventBalloonCell : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text _selfFloorText;
        [SerializeField]
        private UnityEngine.UI.Text _otherFloorText;
        [SerializeField]
        private UnityEngine.UI.Text _selfNameText;
        [SerializeField]
        private UnityEngine.UI.Text _otherNameText;

        [SerializeField]
        private GameObject _upperCrownObject;
        [SerializeField]
        private GameObject _lowerCrownObject;
        [SerializeField]
        private GameObject _upperBalloonObject;
        [SerializeField]
        private GameObject _selfBalloonObject;
        [SerializeField]
        private GameObject _lowerBalloonObject;

        [SerializeField]
        private Transform _cardThumbnailGrid;
        [SerializeField]
        private SmallThumbnailItemController _cardThumbnailPrototype;

        [SerializeField]
        private GameObject _topEffectObject;

        public void DrawData(TowerEventPlayerData playerData, UnityAction onClick)
        {
            // A missing player or leader card is reported, and the cell is left untouched rather
            // than half-filled.
            if (playerData == null || playerData.leader_card == null)
            {
                ErrorReportApi.SendClientErrorReport("necessary data is null, so could not draw balloon.");
                return;
            }

            // フロア表示
            var floorText = 0 < playerData.clear_level ? playerData.clear_level.ToString() : SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_ranking_no_clear_level_label");
            // A clear_level of 0 or less shows the no-clear text instead of a number. For example,
            // level 12 becomes "12", which is formatted into the title label and written to both
            // the self and other texts, only one of which is then shown.
            var floorTextAndLabel = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_player_balloon_title_label"), floorText);
            _selfFloorText.text = floorTextAndLabel;
            _otherFloorText.text = floorTextAndLabel;

            _selfFloorText.gameObject.SetActive(playerData.isDisplayTypeSelf);
            _otherFloorText.gameObject.SetActive(!playerData.isDisplayTypeSelf);

            // 名前表示
            _selfNameText.text = playerData.bottom_comment;
            _otherNameText.text = playerData.bottom_comment;

            _selfNameText.gameObject.SetActive(playerData.isDisplayTypeSelf);
            _otherNameText.gameObject.SetActive(!playerData.isDisplayTypeSelf);

            // 王冠表示
            _upperCrownObject.SetActive(playerData.isCrownTypeTop);
            _lowerCrownObject.SetActive(playerData.isCrownTypeNormal);

            _topEffectObject.SetActive(playerData.isCrownTypeTop);

            // 吹き出し表示
            _upperBalloonObject.SetActive(playerData.isBalloonImageTop);
            _selfBalloonObject.SetActive(playerData.isBalloonImageSelf);
            _lowerBalloonObject.SetActive(playerData.isBalloonImageNormal);

            // カード情報の表示
            foreach (Transform child in _cardThumbnailGrid)
            {
                // Earlier children are destroyed so that redrawing leaves one thumbnail. Destroy
                // takes effect at the end of the frame, so the old objects still exist during this
                // call.
                Destroy(child.gameObject);
            }

            var cardThumbnail = Instantiate(_cardThumbnailPrototype, _cardThumbnailGrid);
            cardThumbnail.gameObject.SetActive(true);

            var drawData = new ThumbnailDrawData(
                    playerData.leader_card,
                    0.45f,
                    DefaultThumbnailType.NoImage,
                    new bool[] { false });
            cardThumbnail.DrawData(drawData, CardStatusType.none, true);

            // イベント処理
            UnityAction tapcardEvent = () =>
            {
                if (onClick != null)
                {
                    onClick();
                }
            };

            // Listeners are cleared before adding, so each gesture calls the wrapper once. A null
            // onClick makes both gestures do nothing.
            cardThumbnail.onClick.RemoveAllListeners();
            cardThumbnail.onClick.AddListener(tapcardEvent);

            cardThumbnail.onLongTap.RemoveAllListeners();
            cardThumbnail.onLongTap.AddListener(tapcardEvent);
        }

    }
}
