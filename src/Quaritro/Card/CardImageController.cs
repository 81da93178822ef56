/*
 * Shows a card as a still image under a layer of frame parts: frame, type icon, character name,
 * awake_mark image and limit-break gauge. The frame layer is faded in or out through a shared
 * CanvasGroup. DownloadAllImage first registers textures with the resource loader and downloads
 * them. The Show and Refresh methods then read those textures synchronously, using load infos
 * built from the same card fields. The stored cardData is shared by every method, and most of them
 * return early or hide the frame layer while it is null. Load infos used by the Show methods and
 * ChangeDisplayLimitBreakFlag are recorded so ClearCache can later release their cached textures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;
using ResourceLoader = RALDATOR.ResourceLoader;

namespace Quaritro.Card
{
	/// <summary>
	/// カード表示関連の管理を統括するコントローラー
	/// </summary>
	public class CardImageController : MonoBehaviour
	{
#pragma warning disable
		/// <summary>
		/// DownloadAllImage replaces this button's listeners so that clicks forward to onClick.
		/// </summary>
		[SerializeField]
		Button _button;

		[SerializeField]
		RawImage _still;

		[SerializeField]
		RawImage _frame;

		[SerializeField]
		RawImage _cardType;

		[SerializeField]
		RawImage _charaName;

		[SerializeField]
		RawImage _limitBreak;

		[SerializeField]
		FilledGauge _limitBreakGauge;

		/// <summary>
		/// The Show, Hide and still-only methods set this group's alpha between 0 and 1 to hide or
		/// reveal the frame parts.
		/// </summary>
		[SerializeField]
		CanvasGroup _frameGroup;
#pragma warning restore

		/// <summary>
		/// Created once and exposed through onClick, so subscribers keep working after
		/// DownloadAllImage rebinds the button's listeners.
		/// </summary>
		UnityEvent _onClick = new UnityEvent();

		/// <summary>
		/// Card last passed to DownloadAllImage or Refresh; ShowCardImage's argument does not
		/// replace it.
		/// </summary>
		CardSummaryDto cardData;

		/// <summary>
		/// Full-image load infos used by the Show methods and ChangeDisplayLimitBreakFlag, kept for
		/// ClearCache; Refresh does not add to it.
		/// </summary>
		IList<ResourceLoader.CardFullLoadInfo> loadStills = new List<ResourceLoader.CardFullLoadInfo>();

		/// <summary>
		/// Parts load infos recorded by ShowFullImage and ShowCardImage for ClearCache; parts
		/// loaded by Refresh and ShowFrame are not recorded.
		/// </summary>
		IList<ResourceLoader.CardPartsLoadInfo> loadParts = new List<ResourceLoader.CardPartsLoadInfo>();

		/// <summary>
		/// Set once ShowFullImage, Refresh or ShowFrame has applied every part including the gauge;
		/// DownloadAllImage clears it so that ShowFrame reloads parts for a new card.
		/// </summary>
		bool isAllPartsLoad;

		/// <summary>
		/// ボタンをクリックした時に発火するイベント
		/// </summary>
		public UnityEvent onClick { get { return _onClick; } }

		/// <summary>
		/// カードイメージを表示するためのイメージを更新する
		/// </summary>
		/// <param name="cardData"></param>
		/// <returns></returns>
		public IEnumerator DownloadAllImage(CardSummaryDto cardData)
		{
			this.cardData = cardData;
			isAllPartsLoad = false;
			if (cardData != null)
			{
				// StartCoroutine runs DownloadPartsImage immediately up to its first yield, and it
				// has none after the null check, so all four registrations finish before the wait
				// below starts.
				StartCoroutine(DownloadPartsImage(cardData, cardData.display_limit_break_flag));
				// awake_mark is registered here rather than in DownloadPartsImage, so only this
				// path downloads it.
				ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(new ResourceLoader.CardPartsLoadInfo() { rarity = cardData.rarity.ToString(), imageType = ResourceLoader.CardPartsImageType.awake_mark });
				// Removing first keeps repeated calls from stacking forwarding listeners;
				// RemoveAllListeners only removes listeners added from code.
				_button.onClick.RemoveAllListeners();
				_button.onClick.AddListener(onClick.Invoke);
				// Yielding the downloader's enumerator suspends the caller's coroutine until that
				// enumerator finishes.
				yield return ResourceLoader.ResourceDownloader.StartDownloadAndWait(true, ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);
			}
			yield break;
		}

		/// <summary>
		/// カードを表示するために必要なパーツ画像を更新する(UnLoadしないと表示が変わらない為、引数で指定したデータと表示されているデータは異なる)
		/// </summary>
		/// <param name="cardData"></param>
		/// <param name="displayLimitBreakFlag"></param>
		/// <returns></returns>
		public IEnumerator DownloadPartsImage(CardSummaryDto cardData, bool displayLimitBreakFlag)
		{
			if (cardData == null) { yield break; }
			// Registers, but does not load or assign, the four textures that ShowCardImage later
			// reads; the still uses the passed flag rather than cardData's.
			ResourceLoader.TextureLoader.CardFull.RegisterDownloadInfo(new ResourceLoader.CardFullLoadInfo()
			{
				id = cardData.m_card_id,
				limitBreakFlag = displayLimitBreakFlag,
				imageType = ResourceLoader.CardFullImageType.card_no_frame,
			});
			ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.frame,
			});
			ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.icon,
				cardType = cardData.card_type.ToString(),
			});
			ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.chara_name,
				cardType = cardData.card_type.ToString(),
				charaId = cardData.MCard.m_chara_id,
			});
		}

		/// <summary>
		/// Stillのみ限界突破フラグを変更する
		/// </summary>
		/// <param name="displayLimitBreakFlag"></param>
		/// <param name="callback"></param>
		public void ChangeDisplayLimitBreakFlag(bool displayLimitBreakFlag, Action callback = null)
		{
			if (cardData == null) { return; }
			var loadInfo = new ResourceLoader.CardFullLoadInfo()
			{
				id = cardData.m_card_id,
				limitBreakFlag = displayLimitBreakFlag,
				imageType = ResourceLoader.CardFullImageType.card_no_frame,
			};
			// Recorded before the asynchronous load, so ClearCache covers it even if the callback
			// has not run yet.
			loadStills.Add(loadInfo);
			// LoadOrDownload may fetch the texture first, so _still and the callback are updated
			// only inside its callback. cardData.display_limit_break_flag is left unchanged, so
			// later calls to ShowFullImage or ShowStillImage go back to the stored flag.
			ResourceLoader.TextureLoader.CardFull.LoadOrDownload(loadInfo, texture =>
			{
				_still.texture = texture;
				if (callback != null) { callback(); }
			});
		}

		/// <summary>
		/// カードイメージを表示する
		/// </summary>
		public void ShowFullImage()
		{
			if (cardData == null)
			{
				_frameGroup.alpha = 0;
				return;
			}
			_frameGroup.alpha = 1;
			// Passes the stored flag, so a still changed by ChangeDisplayLimitBreakFlag is reset
			// here.
			ShowCardImage(cardData, cardData.display_limit_break_flag);

			var limitBreakLoadInfo = new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.awake_mark,
			};
			loadParts.Add(limitBreakLoadInfo);
			// Uses the synchronous Load, relying on the awake_mark registration made in
			// DownloadAllImage.
			_limitBreak.texture = ResourceLoader.TextureLoader.CardParts.Load(limitBreakLoadInfo);
			// Gauge fill is limit_break divided by 4, e.g. 3 gives 0.75 and 4 a full gauge.
			_limitBreakGauge.SetValueImmediate(cardData.limit_break / 4f);
			isAllPartsLoad = true;
		}

		/// <summary>
		/// カードを表示する(イメージ取得のみで、どう表示するかは呼出側が決める)
		/// </summary>
		/// <param name="cardData"></param>
		/// <param name="displayLimitBreakFlag"></param>
		public void ShowCardImage(CardSummaryDto cardData, bool displayLimitBreakFlag)
		{
			// Works from its argument, not the stored cardData, so it can show another card or
			// flag; the textures must already be available to the synchronous Load calls.
			if (cardData == null)
			{
				_frameGroup.alpha = 0;
				return;
			}
			_frameGroup.alpha = 1;

			var stillLoadInfo = new ResourceLoader.CardFullLoadInfo()
			{
				id = cardData.m_card_id,
				limitBreakFlag = displayLimitBreakFlag,
				imageType = ResourceLoader.CardFullImageType.card_no_frame,
			};
			// Each call appends new infos, so the lists can hold duplicates for the same texture.
			loadStills.Add(stillLoadInfo);
			_still.texture = ResourceLoader.TextureLoader.CardFull.Load(stillLoadInfo);

			var frameLoadInfo = new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.frame,
			};
			loadParts.Add(frameLoadInfo);
			_frame.texture = ResourceLoader.TextureLoader.CardParts.Load(frameLoadInfo);

			var cardTypeLoadInfo = new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.icon,
				cardType = cardData.card_type.ToString(),
			};
			loadParts.Add(cardTypeLoadInfo);
			_cardType.texture = ResourceLoader.TextureLoader.CardParts.Load(cardTypeLoadInfo);

			var charaNameLoadInfo = new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.chara_name,
				cardType = cardData.card_type.ToString(),
				charaId = cardData.MCard.m_chara_id,
			};
			loadParts.Add(charaNameLoadInfo);
			_charaName.texture = ResourceLoader.TextureLoader.CardParts.Load(charaNameLoadInfo);
		}

		/// <summary>
		/// カードイメージを表示する(キャラだけ)
		/// </summary>
		public void ShowStillImage()
		{
			// Alpha is cleared before the null check, so the frame layer is hidden even with no
			// card.
			_frameGroup.alpha = 0;
			if (cardData == null)
			{
				return;
			}

			var loadInfo = new ResourceLoader.CardFullLoadInfo()
			{
				id = cardData.m_card_id,
				limitBreakFlag = cardData.display_limit_break_flag,
				imageType = ResourceLoader.CardFullImageType.card_no_frame,
			};
			loadStills.Add(loadInfo);
			_still.texture = ResourceLoader.TextureLoader.CardFull.Load(loadInfo);
		}

		/// <summary>
		/// カードイメージを更新する
		/// </summary>
		/// <param name="cardData"></param>
		public void Refresh(CardSummaryDto cardData)
		{
			// Stores the new card even when null, after which the other methods return early or
			// hide the frame.
			this.cardData = cardData;
			if (this.cardData == null) { return; }
			// None of these load infos are recorded, so ClearCache does not release textures
			// loaded in Refresh.
			_still.texture = ResourceLoader.TextureLoader.CardFull.Load(new ResourceLoader.CardFullLoadInfo() { id = this.cardData.m_card_id, limitBreakFlag = this.cardData.display_limit_break_flag, imageType = ResourceLoader.CardFullImageType.card_no_frame });
			_frame.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = this.cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.frame,
			});
			_cardType.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = this.cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.icon,
				cardType = this.cardData.card_type.ToString(),
			});
			_charaName.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = this.cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.chara_name,
				cardType = this.cardData.card_type.ToString(),
				charaId = this.cardData.character_id,
			});
			_limitBreak.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
			{
				rarity = this.cardData.rarity.ToString(),
				imageType = ResourceLoader.CardPartsImageType.awake_mark
			});
			_limitBreakGauge.SetValueImmediate(cardData.limit_break / 4f);
			isAllPartsLoad = true;
		}

		/// <summary>
		/// フレーム画像を非表示にする(透明にする)
		/// </summary>
		public void HideFrame()
		{
			if (cardData == null) { return; }
			// Fades over 0.2 seconds with DOTween; the part textures stay assigned, so ShowFrame
			// can fade straight back in.
			_frameGroup.DOFade(0, 0.2f);
		}

		/// <summary>
		/// フレーム画像を表示する(不透明にする)
		/// </summary>
		public void ShowFrame()
		{
			if (cardData == null) { return; }

			// Parts are loaded here only if no full show or Refresh has set them for this card,
			// e.g. after ShowStillImage following DownloadAllImage.
			if (!isAllPartsLoad)
			{
				_frame.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
				{
					rarity = cardData.rarity.ToString(),
					imageType = ResourceLoader.CardPartsImageType.frame,
				});
				_cardType.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
				{
					rarity = cardData.rarity.ToString(),
					imageType = ResourceLoader.CardPartsImageType.icon,
					cardType = cardData.card_type.ToString(),
				});
				_charaName.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
				{
					rarity = cardData.rarity.ToString(),
					imageType = ResourceLoader.CardPartsImageType.chara_name,
					cardType = cardData.card_type.ToString(),
					charaId = cardData.character_id,
				});
				_limitBreak.texture = ResourceLoader.TextureLoader.CardParts.Load(new ResourceLoader.CardPartsLoadInfo()
				{
					rarity = cardData.rarity.ToString(),
					imageType = ResourceLoader.CardPartsImageType.awake_mark
				});
				_limitBreakGauge.SetValueImmediate(cardData.limit_break / 4f);
				isAllPartsLoad = true;
			}
			// The fade starts after any loading, so the parts appear with their textures in place.
			_frameGroup.DOFade(1, 0.2f);
		}

		/// <summary>
		/// キャッシュテクスチャを開放する
		/// </summary>
		public void ClearCache()
		{
			// The lists are not emptied, so calling ClearCache again repeats the same releases.
			foreach (var loadInfo in loadStills)
			{
				ResourceLoader.TextureLoader.CardFull.ClearCache(loadInfo);
			}
			foreach (var loadInfo in loadParts)
			{
				ResourceLoader.TextureLoader.CardParts.ClearCache(loadInfo);
			}
		}
	}
}
