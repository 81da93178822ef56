/*
 * Runs the gacha top scene. OnEnterScene fetches the gacha list, registers series backgrounds and,
 * when needed, tutorial assets, waits for downloads, points the back button home and builds the
 * tabs. InitTabs picks a starting series, and Refresh fills the currency labels and carousel for
 * the selected series. Update calls RefreshEndDateTimeAndDetailButton every frame so it follows
 * the carousel's current series. When the point gacha tutorial step is active,
 * PlayPointGachaTutorial then guides the player through the point tab, a draw button and the
 * confirm popup's yes button.
 */
using Quaritro.Common;
using Quaritro.Tutorial;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UniRx;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Card.Gacha
{
	public class GachaTopController : SceneControllerBase
	{
		/// <summary>
		/// The current series id is appended to this path for the drop rate webview.
		/// </summary>
		const string DROP_RATE_PATH = "/webview/gacha/drop_rate/";
		private GachaListDto Dto;

		[Header("Button")]
		[Header("Label")]
		[SerializeField]
		private Text GemPay;

		[SerializeField]
		private Text GemFree;

		[SerializeField]
		private Text lbPoint;

		/// <summary>
		/// This order is both the tab order and the fallback order for choosing the starting tab.
		/// </summary>
		private List<GachaSeries> serieses = new List<GachaSeries> () {
			GachaSeries.beginner,
			GachaSeries.events, 
			GachaSeries.birthday, 
			GachaSeries.gem, 
			GachaSeries.point 
		};

		[Header("子コントローラ")]
		[SerializeField]
		private GachaSeriesListerView ListerView;
		[SerializeField]
		private Carousel _carousel;

		[Header("Tab")]
		[SerializeField]
		private TabListerView _tabListerView;

		[Header("終了日時")]
		[SerializeField]
		private GameObject _goEndDateTime;
		[SerializeField]
		private Text _lbEndDate;
		[SerializeField]
		private Text _lbEndTime;

		[Header("入手可能キャラボタン")]
		[SerializeField]
		private Button _pbDetail;

		GachaSeries seriesType;
		List<GachaSeriesDto> _displaySeriesList;
		GachaTopSceneParam _sceneParam;

		private void Awake()
		{
			// Indices 1 and 2 match the two images that PlayPointGachaTutorial loads with i + 1.
			for(int i = 1; i <= 2; i++)
			{
				// ポイント無料ガチャチュートリアル画像
				TextureLoader.Default.RegisterDownloadInfo (string.Format (PointGachaTutorialImagePathFormat, i));
			}
		}

		private void Update ()
		{
			// Runs every frame so the end date and detail button follow carousel swipes.
			this.RefreshEndDateTimeAndDetailButton ();
		}

		public override IEnumerator OnEnterScene()
		{
			yield return base.OnEnterScene ();

			// May be null, which InitTabs and Refresh check for; when set, it names a series to
			// open first and a series id to scroll to.
			_sceneParam = (GachaTopSceneParam)SceneTransitionManager.currentSceneParam;

			//ガチャを取得する


			var succeeded = false;
			yield return new GachaListApi ().ConnectAndWait<GachaListDto> ((suc, dto) => {
				succeeded = suc;
				Dto = dto;
			});

			// On a failed request the coroutine stops here, so no tabs or list are built.
			if (!succeeded)
			{
				yield break;
			}

			// Backgrounds are registered before the download wait so that each cell's later load
			// of the same path finds them.
			foreach (var cell in Dto.gacha_list)
			{
				foreach (var gacha in cell.Value)
				{
					TextureLoader.Default.RegisterDownloadInfo ("gacha/Bg_Gacha_" + gacha.m_gacha_series_id + ".png");
				}
			}

			// ポイント無料ガチャのチュートリアル用素材をDL
			if (this.NeedsPointGachaTutorial)
			{
				TutorialUtility.RegisterDownloadTutorialChara (TutorialChara.nn00aa, TutorialChara.nn00ac, TutorialChara.nn00ae);
			}

			//DL必要なら待つ
			yield return ResourceDownloader.StartDownloadAndWait (true, ResourceDownloader.LoadingResourceViewType.Default);

			//ホームに戻るコールバックを戻す
			NavigationController.Instance.SetBackButtonCallback (() =>
			{
				SceneTransitionManager.GotoScene (SceneType.Home, null, TransitionType.BgChange);
			});

			//タブを作る
			this.InitTabs ();

			// ポイント無料ガチャのチュートリアルに入る
			if (this.NeedsPointGachaTutorial)
			{
				this._pointTutorial = this.PlayPointGachaTutorial ();
				this.StartCoroutine (this._pointTutorial);
			}
		}

		#region チュートリアル

		private const string PointGachaTutorialImagePathFormat = "/tutorial/body/Img_Tutorial_Gacha_{0}.png";

		private bool NeedsPointGachaTutorial
		{
			get
			{
				return TutorialUtility.IsTutorial (TutorialStep.FriendGacha);
			}
		}

		private UnityEngine.UI.Button _pointTab;
		private UnityEngine.UI.Button _pointButton;
		private UnityEngine.UI.Button _yesButton;

		private IEnumerator _pointTutorial;

		private IEnumerator PlayPointGachaTutorial()
		{
			// Loads the two images registered in Awake; messages 3 and 4 show them in that order.
			var tutorialTextures = new Texture[2];
			for(int i = 0; i < 2; i++)
			{
				tutorialTextures[i] = TextureLoader.Default.Load (string.Format (PointGachaTutorialImagePathFormat, i + 1));
			}
			TutorialManager.StartTutorial ();
			TutorialManager.ShowOverlay ();

			yield return TutorialUtility.ShowMessageAndWait (
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message1"), Vector2.zero, null, TutorialChara.nn00aa, false),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message2"), Vector2.zero, null, TutorialChara.nn00ae, false),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message3"), Vector2.zero, tutorialTextures[0], TutorialChara.nn00ac, false),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message4"), Vector2.zero, tutorialTextures[1], TutorialChara.nn00aa, false),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("tutorial_point_gacha_message5"), Vector2.zero, null, TutorialChara.nn00ac, false)
			);

			TutorialManager.HideMessage ();

			// ポイントタブ
			var pointTab = this._tabListerView.GetCellByType (GachaSeries.point).TabButton;
			var pos = TransformUtil.GetRelativePositionFromCanvas (pointTab.transform);
			var size = pointTab.GetComponent<RectTransform> ().sizeDelta;
			// The focus frame is 30 units larger than the tab in each dimension, and the arrow
			// sits at the tab's left edge, 16 units lower, pointing right.
			TutorialManager.ShowFocus (pos, size + Vector2.one * 30f, TutorialFocusShape.Rectangle);
			TutorialManager.ShowArrow (pos + new Vector2 (-size.x * 0.5f, -16f), TutorialArrowDirection.Right);
			TutorialManager.LiftUpObject (pointTab.gameObject, false, true);

			this._pointTab = pointTab.GetComponentInChildren<Button> ();
			// Suspends until the first click on the tab's button.
			yield return this._pointTab.OnClickAsObservable ().First ().ToYieldInstruction ();

			TutorialManager.LiftDownObject (pointTab.gameObject);
			TutorialManager.HideArrow ();
			TutorialManager.HideFocus ();

			// After this half-second pause, the first active object named OneButton is taken; if
			// none is active, First throws and the tutorial coroutine stops.
			yield return new WaitForSeconds (0.5f);

			// タッチプリ
			this._pointButton = GameObject.FindObjectsOfType<GameObject> ()
				.First(obj => obj.activeInHierarchy && obj.name == "OneButton")
				.GetComponent<Button> ();
			pos = TransformUtil.GetRelativePositionFromCanvas (this._pointButton.transform);
			size = this._pointButton.GetComponent<RectTransform> ().sizeDelta;
			var hlg = this._pointButton.transform.parent.GetComponent<HorizontalLayoutGroup> ();
			hlg.enabled = false;
			TutorialManager.ShowFocus (pos, size + Vector2.one * 30f, TutorialFocusShape.Rectangle);
			TutorialManager.ShowArrow (pos + new Vector2 (-size.x * 0.5f, -16f), TutorialArrowDirection.Right);
			TutorialManager.LiftUpObject (this._pointButton.gameObject, false, true);

			this.IsReadyTest = true;

			yield return this._pointButton.onClick.AsObservable ().First ().ToYieldInstruction ();

			TutorialManager.LiftDownObject (this._pointButton.gameObject);
			TutorialManager.HideArrow ();
			hlg.enabled = true;
			TutorialManager.HideFocus ();

			yield return new WaitForSeconds (0.5f);

			// はいボタン
			var pbYes = GameObject.FindObjectOfType<GachaItemConfirmPopup> ().YesButton;
			pos = TransformUtil.GetRelativePositionFromCanvas (pbYes.transform);
			size = pbYes.GetComponent<RectTransform> ().sizeDelta;
			TutorialManager.ShowFocus (pos, size + new Vector2 (40f, 20f), TutorialFocusShape.Rectangle);
			TutorialManager.ShowArrow (pos + new Vector2 (-size.x * 0.5f, -16f), TutorialArrowDirection.Right);
			TutorialManager.LiftUpObject (pbYes.gameObject, false, true);

			this._yesButton = pbYes.GetComponentInChildren<Button> ();
			yield return this._yesButton.OnClickAsObservable ().First ().ToYieldInstruction ();

			TutorialManager.LiftDownObject (pbYes.gameObject);
			TutorialManager.HideArrow ();
			TutorialManager.HideFocus ();
			TutorialManager.HideOverlay ();

			// Waits for the tutorial to end before destroying all tutorial objects.
			yield return TutorialManager.EndTutorialAndWait ();
			TutorialManager.DestroyAll ();
		}

		#region Private

		/// <summary>
		/// Inits the tabs.
		/// </summary>
		private void InitTabs()
		{
			// タブ定義を生成
			var cellList = new List<TabListerCellDto> ();
			// A series gets a tab only when its key is present with at least one entry.
			foreach (var series in this.serieses)
			{
				var seriesKey = series.ToString ();
				// キーがない場合はタブを作らない
				if (!Dto.gacha_list.ContainsKey (seriesKey) || Dto.gacha_list [seriesKey] == null || Dto.gacha_list [seriesKey].Count < 1) continue;
				var items = Dto.gacha_list [seriesKey];

				var cell = new TabListerCellDto ();
				cell.type = series;
				// The badge set below shows the series count only when there are two or more; a
				// single series shows 0.
				cell.name = SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_category_tab_name_" + seriesKey);
				// 複数枠で色変えをしたい場合はここを修正する
				cell.badgeCount = items.Count > 1 ? items.Count : 0;
				// Selecting a tab records the series, marks the tab, and redraws the currency
				// labels and list.
				cell.onActiveCallback = () =>
				{
					var selectSeries = series;
					this.seriesType = selectSeries;
					this._tabListerView.SelectTab (selectSeries);
					this.Refresh ();
				};

				cellList.Add (cell);
			}
			// 登録
			_tabListerView.SetItemList (cellList);

			// 選択タブを選択する
			GachaSeries defaultSeries = GachaSeries.gem;
			// The search puts the scene parameter's series ahead of the fixed list. With birthday
			// requested but empty and beginner empty, events with entries wins; if all are empty,
			// gem stays selected.
			var seriesFilter = new List<GachaSeries> (this.serieses);
			if(this._sceneParam != null)
			{
				seriesFilter.Insert (0, this._sceneParam.gachaSeries);
			}
			foreach(var series in seriesFilter)
			{
				// An absent key is treated like an empty series, as with the ContainsKey check used
				// when building the tabs.
				var serie = Dto.gacha_list.ContainsKey (series.ToString ()) ? Dto.gacha_list [series.ToString ()] : null;
				if(serie != null && serie.Count > 0)
				{
					defaultSeries = series;
					break;
				}
			}
			this.seriesType = defaultSeries;
			_tabListerView.SelectTab (this.seriesType);

			//描画を更新する
			Refresh ();
		}

		/// <summary>
		/// Refresh this instance.
		/// </summary>
		private void Refresh()
		{
			//ジェム
			GemPay.text = StringUtil.CreateCommaSeparatedNumber (ItemManager.CountOwnItems (ItemType.gem_purchase));
			// Free gems are total gems minus purchased ones, so 1200 total with 200 purchased
			// shows 1000.
			GemFree.text = StringUtil.CreateCommaSeparatedNumber (ItemManager.gem_count - ItemManager.CountOwnItems (ItemType.gem_purchase));
			lbPoint.text = string.Format ("{0:n0}", ItemManager.point_count);

			//リストを更新する
			_displaySeriesList = Dto.gacha_list.ContainsKey (seriesType.ToString ()) ? Dto.gacha_list [seriesType.ToString ()] : new List<GachaSeriesDto> ();
			// A series with no key in the response gets an empty list here.
			ListerView.SetItemList (_displaySeriesList);

			//pointタブの場合、ジェム額を表示せずポイントを表示する
			if(seriesType == GachaSeries.point)
			{
				// The point tab swaps the two gem balances for the point balance by toggling their
				// parent objects.
				this.GemPay.gameObject.transform.parent.gameObject.SetActive (false);
				this.GemFree.gameObject.transform.parent.gameObject.SetActive (false);
				this.lbPoint.gameObject.transform.parent.gameObject.SetActive (true);
			}
			else
			{
				this.GemPay.gameObject.transform.parent.gameObject.SetActive (true);
				this.GemFree.gameObject.transform.parent.gameObject.SetActive (true);
				this.lbPoint.gameObject.transform.parent.gameObject.SetActive (false);
			}

			// （ガチャ結果後）閉じるで戻ってきた場合は、
			// 対象のガチャを表示する
			if(this._sceneParam != null)
			{
				var gachaId = 0;
				var index = 0;
				// Scrolls to the series whose id the parameter names, then zeroes the id so later
				// tab switches don't scroll again; an id not in this list stays set for another
				// tab's refresh.
				gachaId = this._sceneParam.gachaSeriesId;
				// ガチャ結果後の閉じるボタン押下で遷移してきた場合
				if(gachaId > 0)
				{
					// 指定されたガチャが一覧表示範囲内ならそのガチャを表示する
					var result = this._displaySeriesList
					.Select((v, i) => new IdIndexPair <int, int>(v.m_gacha_series_id, i))
					.FirstOrDefault(s => s.Id == gachaId);
					if(result != null)
					{
						index = result.Index;
						this._carousel.ScrollTo (index, true);
						this._sceneParam.gachaSeriesId = 0;
					}
				}
			}
		}

		void RefreshEndDateTimeAndDetailButton ()
		{
			// Skips the frame while the list is empty or the carousel index is past its end.
			if(this._displaySeriesList == null || this._displaySeriesList.Count == 0) return;
			if(this._carousel.currentIndex >= this._displaySeriesList.Count) return;

			var gachaSeries = this._displaySeriesList [this._carousel.currentIndex];

			// A year of 9999 or more marks a series with no end date, so the end date group is
			// hidden.
			this._goEndDateTime.SetActive (gachaSeries.end_date.Year < 9999);
			this._lbEndDate.text = StringUtil.FormatEndDate_Gacha (gachaSeries.end_date);
			this._lbEndTime.text = StringUtil.FormatEndTime_Gacha (gachaSeries.end_date);

			// Called every frame, so the handler is set again with the current series; the page it
			// opens is DROP_RATE_PATH plus that series id.
			this._pbDetail.onClick.AddSingleListener (() => {
				//Webview表示
				WebviewPopupManager.Show(DROP_RATE_PATH + gachaSeries.m_gacha_series_id,
					SingletonBehaviour<ExternalTextController>.Instance.GetText ("gacha_drop_title"),
					true,null);
			});
		}

		#endregion
		#endregion
	}
}
