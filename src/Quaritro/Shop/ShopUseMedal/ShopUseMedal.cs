/*
 * Shows medal-exchange BGM items, one cell per ExchangeShopItemDto, with cost, remaining stock,
 * end date, description and a downloaded thumbnail. A cell can preview its track through
 * BGMManager. Update then counts elapsed frame time against the clip length and calls Stop at the
 * end, which plays the BGM captured when the cell was created. The exchange button checks stock
 * and the medal balance before opening ShopBuyItemsPopup. BgmListerView passes its play callback
 * to each cell as the cell is created.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using UniRx;
using Tks.ExternalText;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UpperView;
using RALDATOR.UI;
using Quaritro.Card;
using Quaritro.Model;

namespace Quaritro.Shop.ShopUseMedal
{
	/// <summary>BGM交換セル</summary>
	public class BgmCell : ItemListerCell<ExchangeShopItemDto>
	{
		[SerializeField] private ShopBuyItemsPopup pfBuyItemsPopup;
		[SerializeField] private Text costText;
		[SerializeField] private Text stockText;
		[SerializeField] private Text description;
		[SerializeField] private Text lbEndDate;
		[SerializeField] private Text timeLabel;

		[SerializeField] private RawImage itemIconImage;
		[SerializeField] private Button playButton;
		[SerializeField] private Button stopButton;

		[SerializeField] private Button exchangeButton;
		[SerializeField] private GameObject exchangeButtonActive;
		[SerializeField] private GameObject exchangeButtonInactive;

		[SerializeField] private Image playStartIcon;
		[SerializeField] private Image playedIcon;

		private AudioSource audioSource;
		private float playtime; // 音楽の再生時間
		private float tmpTime; // 音楽の経過時間
		private string playingBgm = null; // 再生中の背景BGM
		private MBgm bgm = null;

		/// <summary>
		/// Set by BgmListerView when the cell is created; invoked after a preview has started
		/// playing.
		/// </summary>
		public System.Action onPlayButtonClicked { private get; set; } // 再生ボタン押下時

		/// <summary>
		/// Field initializers run when the component object is constructed, so this is the BGM
		/// playing at that moment, which Stop restores.
		/// </summary>
		private string originBgmName = BGMManager.Instance.CurrentBGMFileName; // 最初にオリジナルのBGM取得しておく

		/// <summary>
		/// A limit_count of 0 shows the unlimited text; otherwise the remaining count is
		/// limit_count - exchange_count, e.g. 5 - 2 = 3.
		/// </summary>
		protected override IEnumerator DrawData(ExchangeShopItemDto data)
		{
			playStartIcon.gameObject.SetActive(true);
			playedIcon.gameObject.SetActive(false);
			// コスト
			costText.text = data.cost_count.ToString();

			// 残り取得可能回数
			stockText.text = data.limit_count == 0 ? ExternalTextController.Instance.GetText("shop_use_gem_infinit") : string.Format(ExternalTextController.Instance.GetText("shop_use_gem_times_remaining"), (data.limit_count - data.exchange_count));

			// 終了日付
			lbEndDate.text = StringUtil.FormatEndDate(data.end_date);

			// 説明文
			description.text = data.MBgm.description;

			// サムネイル画像の情報とダウンロード
			bool isLoaded = false;
			string path = "bgm/thumb/" + data.MBgm.image_file_name;
			TextureLoader.Default.LoadOrDownload(path, (remoteTexture2D) =>
			{
				itemIconImage.texture = remoteTexture2D;
				isLoaded = true;
			});

			// The buttons below are wired only after the thumbnail callback sets isLoaded, so a
			// cell has no working buttons while its image is loading.
			while(!isLoaded)
			{
				yield return null;
			}

			// 音楽再生ボタン
			playButton.onClick.RemoveAllListeners();
			// audioSource is cleared first so Update shows the idle state until PlayBGM assigns
			// the new source.
			playButton.onClick.AddListener(() => {
				audioSource = null;
				bgm = data.MBgm;
				playingBgm = data.MBgm.bgm_file_name;
				playStartIcon.gameObject.SetActive(false);
				playedIcon.gameObject.SetActive(true);
				StartCoroutine(OnClickButton(data));
			});

			// 音楽停止ボタン
			stopButton.onClick.RemoveAllListeners();
			stopButton.onClick.AddListener(() => {
				this.Stop();
			});

			// Out-of-stock only switches the visuals; the button still responds and shows the
			// purchase-limit alert.
			exchangeButtonActive.SetActive(!data.IsOutOfStock);
			exchangeButtonInactive.SetActive(data.IsOutOfStock);
			exchangeButton.onClick.RemoveAllListeners();
			exchangeButton.onClick.AddListener(() => {

				// 購入上限チェック
				if (data.IsOutOfStock) {
					AlertManager.ShowConfirmAlert(
						ExternalTextController.Instance.GetText("shop_alert_purchase_limit_title"), 
						ExternalTextController.Instance.GetText("shop_alert_purchase_limit_message"));
					return;
				}

				var player =  ContentsDataManager.Instance.playerData;
				if (player == null)
				{
					return;
				}

				// The medal balance must cover the cost, e.g. 80 medals against a cost of 100
				// shows the lack-of-medals alert.
				if (ItemManager.medal_count < data.cost_count)
				{
					AlertManager.ShowConfirmAlert(
						ExternalTextController.Instance.GetText("confirm_popup_title"),
						ExternalTextController.Instance.GetText("shop_use_medal_lack_of_medals"));
					return;
				}

				var obj = UpperViewManager.CreateAndShow<ShopBuyItemsPopup>(pfBuyItemsPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
				obj.Init(data, null);
			});

			SetTimeDisplay(0f, data.MBgm);
		}

		/// <summary>
		/// While previewing, the time label is refreshed every frame and deltaTime is added to
		/// tmpTime. Once the total reaches the clip length in playtime, e.g. 30 seconds of frames
		/// for a 30-second clip, Stop is called.
		/// </summary>
		private void Update() {
			if(audioSource != null)
			{
				playStartIcon.gameObject.SetActive(false);
				playedIcon.gameObject.SetActive(true);
				SetTimeDisplay(audioSource.time, bgm);
				tmpTime += UnityEngine.Time.deltaTime;
				if (tmpTime >= playtime)
				{
					Stop();
				}
			}
			else
			{
				playStartIcon.gameObject.SetActive(true);
				playedIcon.gameObject.SetActive(false);
			}
		}


		/// <summary>音楽の再生を停止とスイッチの設定</summary>

		public void Stop()
		{
			// Does nothing when no preview is running.
			if (audioSource == null)
			{
				return;
			}

			playingBgm = null;
			audioSource = null;
			playtime = 0;
			tmpTime = 0;
			// サウンドがあった場合ゲーム内BGMの再生
			SoundManager.BGM.Play(GetBGMFileNameBody(originBgmName), 0.0f, true);
			playStartIcon.gameObject.SetActive(true);
			playedIcon.gameObject.SetActive(false);
			SetTimeDisplay(0f, bgm);
		}

		private void SetTimeDisplay(float elapsedTime = 0f, MBgm bgm = null)
		{
			if (bgm == null)
			{
				return;
			}

			// Shows the elapsed time converted by StringUtil, then the track length exactly as
			// stored on MBgm.
			timeLabel.text = string.Format("{0}/{1}", StringUtil.ConvertTimeFormatToMMSS(elapsedTime), bgm.play_length);
		}

		private IEnumerator OnClickButton(ExchangeShopItemDto data)
		{
			yield return PlayBGM(data);

			if (onPlayButtonClicked != null)
			{
				onPlayButtonClicked();
			}
		}

		/// <summary>再生処理(ゲーム内BGMと同様の順番でキャッシュのチェックを行う)</summary>
		private IEnumerator PlayBGM(ExchangeShopItemDto data)
		{
			// The clip is registered and downloaded before playback; the playing source and its
			// clip length are read only after BGMManager finishes starting it.
			AudioClipLoader.BGM.RegisterDownloadInfo(GetBGMFileNameBody(data.MBgm.bgm_file_name));
			yield return ResourceDownloader.StartDownloadAndWait(true);
			yield return BGMManager.Instance.PlayBGM(GetBGMFileNameBody(data.MBgm.bgm_file_name), false);
			audioSource = BGMManager.Instance.CurrentBGM;
			playtime = audioSource.clip.length;
		}

		private static string GetBGMFileNameBody(string filename)
		{
			// Removes every ".mp3" in the name, e.g. "theme.mp3" becomes "theme".
			return filename.Replace(".mp3", string.Empty);
		}

		public void UpdatePlayState()
		{
			// The preview counts as playing only while BGMManager's current file still matches
			// this cell's track. When it does not, the cell resets its preview state and time
			// label.
			var isPlaying = playingBgm != null && BGMManager.Instance.CurrentBGMFileName == GetBGMFileNameBody(playingBgm);
			playStartIcon.gameObject.SetActive(!isPlaying);
			playedIcon.gameObject.SetActive(isPlaying);
			if (!isPlaying)
			{
				playingBgm = null;
				audioSource = null;
				playtime = 0;
				tmpTime = 0;
				SetTimeDisplay(0f, bgm);
			}
		}
	}

	/// <summary>このページに表示するBGM リストビュー </summary>
	public class BgmListerView : LayoutGroupItemLister<BgmCell, ExchangeShopItemDto>
	{
		public System.Action onPlayButtonClicked { private get; set; }

		/// <summary>
		/// Delegates are immutable, so each cell keeps the value set here. onPlayButtonClicked must
		/// be assigned before cells are created; reassigning it later does not reach existing
		/// cells.
		/// </summary>
		protected override void OnCreateCell(BgmCell cell)
		{
			cell.onPlayButtonClicked = this.onPlayButtonClicked;
		}
	}
}
