/*
 * Shows the point bonus list of one revival event in a popup. Initialize requests the bonus data
 * for the given revival id. If the request fails it just stops; if the lists are missing it
 * reports an error and returns home. Otherwise it wires the close button and hands the list to the
 * shared point bonus controller in revival mode, then scrolls to the top shortly afterwards.
 */
using Quaritro.EventRanking;
using Quaritro.Fes;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.RevivalList {

	public class RevivalPointBonusListPopup : PopupBase {
		[SerializeField] Button _popupCloseButton;
		[SerializeField] ScrollRect _listScrollRect;
		[SerializeField] EventPointBonusListController _pointBonusListController;

		FesBonusDto _fesBonusDto;

		public IEnumerator Initialize(int mRevivalFesId) {
			yield return callApiAndRefresh(mRevivalFesId);
		}

		IEnumerator callApiAndRefresh(int mRevivalFesId) {
			var apiSuccess = false;

			yield return new RevivalFesBonusApi(mRevivalFesId).ConnectAndWait<FesBonusDto>((s, d) => {
				apiSuccess = s;
				_fesBonusDto = d;
			});

			if (!apiSuccess || _fesBonusDto == null) {
				yield break;
			}

			// Missing bonus lists are treated as fatal for the scene, not just the popup: the
			// player is sent Home.
			if (_fesBonusDto.fes_bonus_lists == null || _fesBonusDto.fes_bonus_lists.point_bonus_list == null) {
				ErrorReportApi.SendClientErrorReport($"necessary data is null, so could not draw revival bonus.");
				SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
				yield break;
			}

			// The close button is wired only after a successful load.
			_popupCloseButton.onClick.AddSingleListener(() => {
				HideAndDestroySelf();
			});

			Refresh(mRevivalFesId);
		}

		void Refresh(int mRevivalFesId) {
			//ポイントボーナスリストの表示
			_pointBonusListController.gameObject.SetActive(true);

			var isRevival = true;
			// Passing true with the revival id puts the shared point bonus list into its revival
			// mode.
			_pointBonusListController.SetItemListWithData(_fesBonusDto.fes_bonus_lists.point_bonus_list, isRevival, mRevivalFesId);
			// The top position (normalized 1) is set 0.1 s after filling rather than at once;
			// AddTo ends the timer together with this popup.
			Observable.Timer(System.TimeSpan.FromSeconds(0.1)).Subscribe(_ => {
				_listScrollRect.verticalNormalizedPosition = 1.0f;
			}).AddTo(this);
		}

		/// <summary>
		/// After the base handling, the back key behaves like the close button.
		/// </summary>
		public override void OnClickBackKey() {
			//ポップアップを開いているときはそちらの処理
			base.OnClickBackKey();
			
			if (_popupCloseButton != null) {
				_popupCloseButton.onClick.Invoke();
			}
		}
	}
}
