/*
 * Lets the player choose a target level above a card's current level, shows owned points before
 * and after the cost, and sends the level-up request. Init stores the card and callback, starts
 * the target one level up, wires the buttons and calls Refresh. Refresh rebuilds every label and
 * button state from _targetCardLevel and ItemManager.point_count. On a successful request the
 * animator plays. Its end event runs OnFinishLevelUp, which refreshes card data, passes the
 * updated card to the callback and closes the popup.
 */
using System.Collections;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card
{
	public class CardDetailLevelUpPopup : PopupBase
	{
		[Header("Button")]
		[SerializeField]
		private Button _levelUpButton;
		[SerializeField]
		private Button _closeButton;
		[SerializeField]
		private Button _plusButton;
		[SerializeField]
		private Button _minusButton;
		[SerializeField]
		private Button _maxButton;
		[SerializeField]
		private Button _minButton;

		[Header("Label")]
		[SerializeField]
		private Text lbCardName;
		[SerializeField]
		private Text lbCharaName;
		[SerializeField]
		private Text _cardLevelBeforeText;
		[SerializeField]
		private Text _pointBeforeText;
		[SerializeField]
		private Text _cardLevelAfterText;
		[SerializeField]
		private Text _pointAfterText;
		[SerializeField]
		private Text _attentionText;

		[Header("Other UI")]
		[SerializeField]
		private CardImageController imgCard;
		[SerializeField]
		private Animator _animator;

		/// <summary>
		/// Set by the level-up API callback and read in OnFinishLevelUp for the updated card.
		/// </summary>
		private CardLevelUpDto _dto;
		private CardSummaryDto _cardDetail;
		/// <summary>
		/// Absolute target level, not a step count; CoExecuteLevelUp sends the difference from
		/// card_level.
		/// </summary>
		private int _targetCardLevel;
		private System.Action<CardSummaryDto> _onCardDetailChanged;

		public override IEnumerator PlayShowAnimation()
		{
			canvasGroup.alpha = 0;
			// Waits frame by frame until Init supplies the card, so the show animation may start
			// before Init.
			while ( null == _cardDetail){
				yield return null;
			}
			yield return imgCard.DownloadAllImage(_cardDetail);
			imgCard.ShowFullImage();

			yield return base.PlayShowAnimation();
		}

		private int GetRemainingRequiredExp( int targetCardLevel )
		{
			return _cardDetail.GetRequiredExp( targetCardLevel );
		}

		private int GetRequiredPoint( int targetCardLevel )
		{
			// The point cost is the same value as the exp required for the target level.
			return GetRemainingRequiredExp( targetCardLevel );
		}

		private int GetOwnPointAfter( int targetCardLevel )
		{
			// Negative means a shortfall, e.g. 500 owned and 800 required gives -300, shown as
			// shortage text and an attention of 300.
			return ItemManager.point_count - GetRequiredPoint( targetCardLevel );
		}

		public void Init(CardSummaryDto cardDetail, System.Action<CardSummaryDto> onCardDetailChanged)
		{
			_cardDetail = cardDetail;
			_onCardDetailChanged = onCardDetailChanged;
			_targetCardLevel = this._cardDetail.card_level + 1;

			// Clearing listeners first keeps a repeated Init from stacking handlers.
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() => this.HideAndDestroySelf(null));

			_levelUpButton.onClick.RemoveAllListeners();
			_levelUpButton.onClick.AddListener(() => StartCoroutine(CoExecuteLevelUp()));

			_plusButton.onClick.RemoveAllListeners();
			_plusButton.onClick.AddListener(() => { ++_targetCardLevel; Refresh(); });

			_minusButton.onClick.RemoveAllListeners();
			_minusButton.onClick.AddListener(() => { --_targetCardLevel; Refresh(); });

			_maxButton.onClick.RemoveAllListeners();
			// Steps up while the next level is within max_level and affordable, stopping at the
			// highest such level.
			_maxButton.onClick.AddListener(() => { while ( IsTargetLevelNotAvairableMaxLevel() ) { ++_targetCardLevel; } Refresh(); } );

			_minButton.onClick.RemoveAllListeners();
			// Steps down until the target is one above the current level.
			_minButton.onClick.AddListener(() => { while ( IsTargetLevelNotAvairableMinLevel() ) { --_targetCardLevel; } Refresh(); } );

			// The AnimationEventCommon component must be on this GameObject; its end callback
			// fires when the level-up animation finishes.
			gameObject.GetComponent<AnimationEventCommon>().endCallback = () => { StartCoroutine(OnFinishLevelUp()); };

			Refresh();
		}

		private void Refresh() {


			imgCard.Refresh(_cardDetail);

			lbCardName.text = string.Format("【{0}】", _cardDetail.MCard.card_name);
			lbCharaName.text = _cardDetail.MCard.MCharaDetail.FullName;

			_cardLevelBeforeText.text = string.Format("{0:n0}", _cardDetail.card_level);
			_cardLevelAfterText.text = string.Format("{0:n0}", _targetCardLevel);
			_pointBeforeText.text = string.Format("{0:n0}", ItemManager.point_count);
			_pointAfterText.text = GetOwnPointAfter(_targetCardLevel) < 0 ? SingletonBehaviour<ExternalTextController>.Instance.GetText("card_level_up_shortage_point_after") : string.Format("{0:n0}", GetOwnPointAfter(_targetCardLevel));


			_attentionText.gameObject.SetActive(GetOwnPointAfter(_targetCardLevel) < 0);
			// Set even while hidden; Abs turns the negative shortfall into the missing amount.
			_attentionText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_level_up_shortage_point_attention"), System.Math.Abs(GetOwnPointAfter(_targetCardLevel)));

			// Plus and max stay enabled only while one more level is both allowed and affordable.
			_plusButton.interactable = IsTargetLevelNotAvairableMaxLevel();
			_maxButton.interactable = IsTargetLevelNotAvairableMaxLevel();
			_minusButton.interactable = IsTargetLevelNotAvairableMinLevel();
			_minButton.interactable = IsTargetLevelNotAvairableMinLevel();

			_levelUpButton.interactable = GetOwnPointAfter(this._targetCardLevel) >= 0;
			// A card already at max_level overrides the after-values with "-" and blocks level-up.
			if ( _cardDetail.card_level >= _cardDetail.max_level ) {
				_cardLevelAfterText.text = "-";
				_pointAfterText.text = "-";
				_levelUpButton.interactable = false;
			}
		}

		private IEnumerator CoExecuteLevelUp()
		{
			// Sends the number of levels to gain and the point cost for the chosen target.
			var api = new CardLevelUpApi(_cardDetail.card_number, _targetCardLevel - _cardDetail.card_level, GetRequiredPoint( _targetCardLevel));

			var succeeded = false;
			yield return api.ConnectAndWait<CardLevelUpDto>((suc, dto) =>
			{
				succeeded = suc;
				_dto = dto;
			});

			// On failure nothing changes and the popup stays open.
			if (succeeded == false) {
				yield break;
			}

			LoadingViewManager.Show(LoadingType.Default);
			// Enabling the animator plays the level-up animation, whose end event continues in
			// OnFinishLevelUp.
			_animator.enabled = true;
		}

		private IEnumerator OnFinishLevelUp(){
			if(UCardSpecifyParam.Exists()){
				UCardSpecifyParam.Instance.SetInSync();
			}
			SingletonBehaviour<ContentsDataManager>.Instance.InvokeCardListChangedEvent();
			LoadingViewManager.Hide(LoadingType.Default);
			if(UCardSpecifyParam.Exists()){
				// Waits until the sync started above clears inSync before handing back the card.
				yield return new WaitWhile(() => UCardSpecifyParam.Instance.inSync);
			}
			yield return null;
			_onCardDetailChanged.Invoke(_dto.card);
			this.HideAndDestroySelf(null);
		}

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // Back key reuses the close button's handler.
            if(_closeButton != null){
                _closeButton.onClick.Invoke();
            }
        }

		private bool IsTargetLevelNotAvairableMaxLevel() {
			// E.g. current 10, max 12, target 11: checks level 12 ≤ 12 and that level 12 is
			// affordable.
			return _targetCardLevel + 1 <= _cardDetail.max_level && !(GetOwnPointAfter( _targetCardLevel + 1 ) < 0);
		}
		private bool IsTargetLevelNotAvairableMinLevel() {
			// True while the target is at least two above the current level, so decrementing never
			// reaches card_level.
			return _targetCardLevel - 1 > _cardDetail.card_level;
		}
	}
}
