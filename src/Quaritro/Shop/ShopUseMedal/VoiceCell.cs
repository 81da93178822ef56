/*
 * Shows one voice item in the medal exchange shop and handles its buttons. DrawData fills the
 * texts and face icon, sets the stock state, and wires both buttons to the given data. The
 * exchange handler checks stock and then medals before it opens the confirm popup.
 * OnClickPlayButton loads the clip and lowers the BGM while the voice plays. It restores the BGM
 * after the clip's length.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using static RALDATOR.ResourceLoader.TextureLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Shop.ShopUseMedal
{
	public class VoiceCell : ItemListerCell<ExchangeShopItemDto>
	{
		#region serialize fields

		[SerializeField]
		private Text _costText;

		[SerializeField]
		private Text _restText;

		[SerializeField]
		private Text _titleText;

		[SerializeField]
		private Text _dateText;

		[SerializeField]
		private Button _exchangeButton;

		[SerializeField]
		private Button _playButton;

		[SerializeField]
		private RawImage _faceImage;

		[SerializeField]
		private GameObject _activeObject;

		[SerializeField]
		private GameObject _inactiveObject;

		[SerializeField]
		private ShopBuyItemsPopup _confirmPopup;

		#endregion

		/// <summary>
		/// Runs synchronously and ends with yield break, so the coroutine finishes on its first
		/// step.
		/// </summary>
		protected override IEnumerator DrawData(ExchangeShopItemDto data)
		{
			_faceImage.gameObject.SetActive(false);
			CharaFaceIcon.Load(data.MVoice.Mchara.m_chara_id, _faceImage);
			_faceImage.gameObject.SetActive(true);
			_costText.text = data.cost_count.ToString();
			_dateText.text = StringUtil.FormatEndDate(data.end_date);
			_titleText.text = data.MVoice.title;

			// A limit_count of 0 means the item has no exchange limit; any other value shows what
			// is left, e.g. limit 3 and exchanged 1 gives 2.
			if (data.limit_count == 0)
			{
				// 無制限
				_restText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_infinit");
			}
			else
			{
				_restText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_gem_times_remaining"), data.limit_count - data.exchange_count);
			}

			// Exactly one of the two stock-state objects is visible at a time.
			_activeObject.SetActive(!data.IsOutOfStock);
			_inactiveObject.SetActive(data.IsOutOfStock);

			// Listeners are cleared before adding, so a redrawn cell does not fire handlers left
			// over from earlier data on one click.
			_exchangeButton.onClick.RemoveAllListeners();
			_exchangeButton.onClick.AddListener(() =>
			{
				// Stock is checked before medals, so an item that is sold out shows the limit
				// alert even when the player cannot afford it.
				if (data.IsOutOfStock)
				{
					AlertManager.ShowConfirmAlert(
											SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_limit_title"),
											SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_alert_purchase_limit_message"));
					return;
				}
				// For example, with 50 medals and a cost of 100 the shortage alert shows and no
				// popup opens.
				if (ItemManager.medal_count < data.cost_count)
				{
					// メダルが足りない場合
					AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
											  SingletonBehaviour<ExternalTextController>.Instance.GetText("shop_use_medal_lack_of_medals"));
				}
				else
				{
					var popup = UpperViewManager.CreateAndShow(_confirmPopup);
					popup.Init(data);
				}
			});

			// The play button is hidden here, but its listener is still rebound to the current
			// data.
			_playButton.gameObject.SetActive(false);
			_playButton.onClick.RemoveAllListeners();
			_playButton.onClick.AddListener(() => StartCoroutine(OnClickPlayButton(data)));
			yield break;
		}


		/// <summary>
		/// Waits for the load callback, then plays the voice with the BGM turned down, and restores
		/// the BGM when the clip is expected to end.
		/// </summary>
		private IEnumerator OnClickPlayButton(ExchangeShopItemDto data)
		{
			bool loaded = false;
			AudioClip clip = null;

			AudioClipLoader.Voice.LoadOrDownload(data.MVoice.voice_file_name, (c) =>
			{
				clip = c;
				loaded = true;
			});
			// The load is callback-based, so the coroutine polls the flag each frame until the
			// callback has run.
			yield return new WaitUntil(() => loaded);
			// A null clip is reported and playback is skipped, so the BGM volume is never lowered
			// for a failed load.
			if (clip == null)
			{
				ErrorReportApi.SendClientErrorReport($"clip is empty, so could not play {data.MVoice.voice_file_name}.");
				yield break;
			}

			// The BGM is dropped to 20% and given 0.1 s to settle; the same duration is then used
			// for stopping the other voices and for starting this one.
			SoundManager.SetTemporaryVolume(SoundGroupType.BGM, 0.2f);
			var duration = 0.1f;
			yield return new WaitForSeconds(duration);
			SoundManager.Voice.StopAll(duration);
			SoundManager.Voice.Play(data.MVoice.voice_file_name, duration);

			// The restore fires after clip length plus the delay, e.g. a 3.5 s clip restores the
			// BGM to full after 3.6 s.
			Observable.Timer(TimeSpan.FromSeconds(clip.length + duration)).Subscribe(_ =>
			{
				SoundManager.SetTemporaryVolume(SoundGroupType.BGM, 1f);
			});
		}
	}
}
