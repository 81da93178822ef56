/*
 * Card list for the card tree. Cards sort by tree achievement rate, a card is selectable only
 * while its tree still has unreleased nodes, and picking one moves to the tree scene. When the
 * card tree tutorial applies, appearing starts a coroutine that dims the screen, focuses one card
 * and waits for its tap. Disappearing hides that guidance, and exiting ends the tutorial.
 */
using System.Collections;
using Quaritro.CardList;
using UniRx;
using UnityEngine;
using RALDATOR;
using RALDATOR.UpperView;
using RALDATOR.UI;
using Quaritro.Tutorial;
using System.Collections.Generic;

namespace Quaritro.Card.Tree
{
	public class TreeCardListController : Quaritro.Card.CardList.CardListController
	{
		/// <summary>
		/// Master card id of the cell the tutorial focuses on.
		/// </summary>
		private const int TUTORIAL_FOCUS_MCARDID = 6;
		private IEnumerator _cardTutorial;

		public TreeCardListController()
		{
		}

		void Awake()
		{
			base.Awake();
			_orderBy = OrderByType.CardTreeAchievementRate;
		}

		protected override void OnSelectCard(CardSummaryDto detail, bool isEnableEvolve)
		{
			SceneTransitionManager.GotoScene(SceneType.CardTree, detail, TransitionType.BgChange);
		}

		public override IEnumerator OnAppearScene()
		{
			yield return base.OnAppearScene();

			if (NeedsCardTreeTutorial()) {
				_cardTutorial = PlayCardTreeTutorial();
				StartCoroutine(_cardTutorial);
			}
		}

		public override IEnumerator OnDisappearScene()
		{
			if (NeedsCardTreeTutorial()) {
				TutorialManager.HideArrow();
				TutorialManager.HideFocusAndOverlay();
				TutorialManager.ClearTapEnabledRect();
			}
			yield break;
		}

		public override IEnumerator OnExitScene()
		{
			if (NeedsCardTreeTutorial()) {
				yield return TutorialManager.EndTutorialAndWait();
				TutorialManager.DestroyAll();
			}
		}

		public IEnumerator PlayCardTreeTutorial()
		{
			// チュートリアル開始
			TutorialManager.StartTutorial();

			// 暗幕表示
			TutorialManager.ShowOverlay();

			yield return new WaitForSeconds(0.9f);

			var _switchSceneBtnObj = Selector.GetCellByMCardID(TUTORIAL_FOCUS_MCARDID).gameObject;
			Vector2 posLU = TransformUtil.GetRelativePositionFromCanvas(_switchSceneBtnObj.transform);
			Vector2 thumbSize = new Vector2(180f, 231f);
			// posLU is the cell's top-left, so the centre is half the size to the right and down.
			// A top-left of (100, 200) gives (190, 84.5).
			Vector2 posCC = new Vector2(posLU.x + thumbSize.x * 0.5f, posLU.y - thumbSize.y * 0.5f);
			Vector2 focusSize = new Vector2(210f, 268f);
			var tapRect = new Rect(posLU.x, posLU.y, thumbSize.x, thumbSize.y);

			// 上下左右にタップ可能領域知らせる
			TutorialManager.ShowFocus(posCC, focusSize, TutorialFocusShape.Circle);
			TutorialManager.SetTapEnabledRect(tapRect);

			var offset = 96f;

			// The arrow sits 96 units beside the centre, on the side nearer zero x, and points
			// back toward the card.
			if (posCC.x >= 0) {
				TutorialManager.ShowArrow(new Vector2(posCC.x - offset, posCC.y), TutorialArrowDirection.Right);
			} else {
				TutorialManager.ShowArrow(new Vector2(posCC.x + offset, posCC.y), TutorialArrowDirection.Left);
			}

			// 削除タップ無効
			_switchSceneBtnObj.GetComponent<LongTapButton>().onLongTap.RemoveAllListeners();

			IsReadyTest = true;

			// Finishes after the first click on the focused cell.
			yield return _switchSceneBtnObj.GetComponent<UnityEngine.UI.Button>().OnClickAsObservable().First().ToYieldInstruction();
		}

		bool NeedsCardTreeTutorial()
		{
			return TutorialUtility.IsTutorialCardTree();
		}

		protected override void RepaintItems(bool resetSelection)
		{
			foreach (var card in CardList)
			{
				// A card whose released node count has reached its limit-break-adjusted node total
				// can't be chosen.
				card.IsSelectable = card.node_release_count < card.all_node_count_considered_limit_break;
			}
			base.RepaintItems(resetSelection);
		}
	}
}
