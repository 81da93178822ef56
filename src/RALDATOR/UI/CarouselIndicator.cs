/*
 * Shows a carousel's position as a row of page icons cloned from a prototype, with optional
 * previous and next buttons. The owning carousel calls SetItemCount when its list changes and
 * Repaint on each move. User input goes back out through onScrollPrev, onScrollNext and onScroll,
 * which carries the tapped icon's index. Each icon and its On/Off child views sit at the same
 * index in three lists that are filled together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace RALDATOR.UI
{
	public class CarouselIndicator : CarouselIndicatorBase
	{
		[SerializeField]
		protected Button _prevButton;
		[SerializeField]
		protected Button _nextButton;
		[SerializeField]
		protected HorizontalOrVerticalLayoutGroup _iconContainer;
		[SerializeField]
		protected GameObject _iconPrototype;

		[Header("UI Settings")]
		[SerializeField]
		protected bool _hideIconsOnSolo;
		[SerializeField]
		protected bool _hideButtonsOnDisabled;
		[SerializeField]
		protected bool _enableScrollOnTapIcon;

		protected int _itemCount;

		protected UnityEvent _onScrollPrev = new UnityEvent();
		protected UnityEvent _onScrollNext = new UnityEvent();
		protected UnityEventInt _onScroll = new UnityEventInt();

		protected List<GameObject> _icons = new List<GameObject>();
		protected List<GameObject> _onIconViews = new List<GameObject>();
		protected List<GameObject> _offIconViews = new List<GameObject>();

		public override UnityEvent onScrollPrev { get { return _onScrollPrev; } }
		public override UnityEvent onScrollNext { get { return _onScrollNext; } }
		public override UnityEventInt onScroll { get { return _onScroll; } }

		/// <summary>
		/// The buttons only raise events, and the listening carousel decides whether to move. The
		/// prototype is hidden so that only its clones appear in the container.
		/// </summary>
		protected virtual void Awake()
		{
			if (_prevButton != null)
			{
				_prevButton.onClick.AddListener(() =>
				{
					_onScrollPrev.Invoke();
				});
			}

			if (_nextButton != null)
			{
				_nextButton.onClick.AddListener(() =>
				{
					_onScrollNext.Invoke();
				});
			}

			if (_iconPrototype != null)
			{
				_iconPrototype.SetActive(false);
			}
		}

		/// <summary>
		/// The previous icons are destroyed before rebuilding, so repeated calls do not accumulate
		/// icons. No icons are built for zero items, for a missing container or prototype, or for a
		/// single item when _hideIconsOnSolo is set.
		/// </summary>
		public override void SetItemCount(int itemCount)
		{
			_itemCount = itemCount;

			_onIconViews.Clear();
			_offIconViews.Clear();

			foreach (GameObject icon in _icons)
			{
				Destroy(icon);
			}
			_icons.Clear();

			if (itemCount == 0)
			{
				return;
			}

			if (_iconContainer == null || _iconPrototype == null)
			{
				return;
			}

			if (itemCount == 1 && _hideIconsOnSolo)
			{
				return;
			}

			for (int index = 0; index < itemCount; index++)
			{
				GameObject iconInstance = Instantiate(_iconPrototype, _iconContainer.transform);
				iconInstance.name = index.ToString();
				iconInstance.SetActive(true);
				_icons.Add(iconInstance);

				// On/Off切り替え
				Transform on = iconInstance.transform.Find("On");
				Transform off = iconInstance.transform.Find("Off");

				// Null is stored for a missing child so these lists stay aligned with _icons, and
				// Repaint skips null entries.
				_onIconViews.Add(on != null ? on.gameObject : null);
				_offIconViews.Add(off != null ? off.gameObject : null);

				// イベント初期化
				if (_enableScrollOnTapIcon)
				{
					Button iconButton = iconInstance.GetComponentInChildren<Button>();
					// Logs and leaves the method, so icons after this one are not created.
					if (iconButton == null){
						Debug.LogError("Button not found in iconPrototype! Please add Button component.");
						return;
					}
					// The index is copied on each iteration so that each listener reports its own
					// icon's index.
					int to = index;
					iconButton.onClick.AddListener(() =>
						{
							_onScroll.Invoke(to);
						});
				}
			}
		}

		public override void Repaint(int index, bool loopScroll)
		{
			int current = MathEx.UnsignedMod(index, _itemCount);
			int count = _icons.Count;
			// With no icons, for example a single item hidden by _hideIconsOnSolo, count is 0 and
			// the icon pass is skipped.
			if (current < count)
			{
				for (int i = 0; i < count; i++)
				{
					if (_onIconViews[i] != null)
					{
						_onIconViews[i].SetActive(i == current);
					}
					if (_offIconViews[i] != null)
					{
						_offIconViews[i].SetActive(i != current);
					}
				}
			}

			if (_prevButton != null)
			{
				// This uses the raw index. With 5 items and no looping, index 0 disables prev and
				// index 4 disables next, because 4 < 4 fails.
				bool interactable = loopScroll || index > 0;
				if (_hideButtonsOnDisabled)
				{
					_prevButton.gameObject.SetActive(interactable);
				}
				else
				{
					_prevButton.interactable = interactable;
				}
			}

			if (_nextButton != null)
			{
				bool interactable = loopScroll || index < _itemCount - 1;
				if (_hideButtonsOnDisabled)
				{
					_nextButton.gameObject.SetActive(interactable);
				}
				else
				{
					_nextButton.interactable = interactable;
				}
			}
		}
	}
}
