/*
 * Popup listing the main characters by id, optionally headed by an "all" entry. Each cell
 * highlights the given id, and taps are passed to onSelect. The show and hide callbacks run before
 * the show animation and after the hide animation. Closing and the back key both go through
 * onClose.
 */
using System;
using System.Collections;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using RALDATOR.UI;
using RALDATOR;
using Quaritro.Model;

namespace Quaritro.Chara
{
	public class CharaSelectPopup : PopupBase
	{
		[SerializeField]
		private Button _closeButton;

		[SerializeField]
		private ScrollRect _scrollRect;

		[SerializeField]
		private CharaSelectLister _charaSelectLister;

		public CharaSelectPopup()
		{
		}

		public Action<int> onSelect { private get; set; }

		public Action onClose { private get; set; }

		public Action onShowAnimation { private get; set; }

		public Action onHideAnimation { private get; set; }

		override public IEnumerator PlayShowAnimation()
		{
			if (onShowAnimation != null) {
				onShowAnimation();
			}
			yield return base.PlayShowAnimation();
		}

		override public IEnumerator PlayHideAnimation()
		{
			yield return base.PlayHideAnimation();
			if (onHideAnimation != null) {
				onHideAnimation();
			}
		}

		public void Initialize(int id, bool useAllFlag = false)
		{
			_closeButton.onClick.RemoveAllListeners();
			_closeButton.onClick.AddListener(() =>
			{
				if (onClose != null) {
					onClose();
				}
			});

			// Only rows whose chara_type is "main", in ascending id order.
			var chara_list = MasterDataRepository.chara.FindAll().Where(x => x.chara_type == "main").OrderBy(d => d.m_chara_id).ToList();

			var list = new System.Collections.Generic.List<CharaSelectCellData>();
			// 全体トップ
			if (useAllFlag) {
				// Id 0 makes the cell draw the all text.
				list.Add(new CharaSelectCellData {
					mChara = new MChara { m_chara_id = 0 },
					targetId = id
				});
			}

			// 各キャラボタン
			foreach (var chara in chara_list) {
				list.Add(new CharaSelectCellData {
					mChara = chara,
					targetId = id
				});
			}

			// Set before filling the list so that cells created for it receive the callback.
			_charaSelectLister.onSelect = onSelect;
			_charaSelectLister.SetItemList(list);
			// Scrolls to the top (1 is the top for the vertical position) after a 10 ms timer
			// instead of at once.
			Observable.Timer (TimeSpan.FromMilliseconds (10)).Subscribe (_ => {
				_scrollRect.verticalNormalizedPosition = 1;
			});
		}

		public override void OnClickBackKey()
		{
			base.OnClickBackKey();
			if (_closeButton != null) {
				_closeButton.onClick.Invoke();
			}
		}
	}
}
