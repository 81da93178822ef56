/*
 * Draws one card thumbnail cell of an item selector and forwards its taps. Awake ties the long-tap
 * button to the cell's events. DrawData is a coroutine that applies the data and finishes only
 * once the thumbnail texture has loaded. DrawData and DrawSelection share _isGrayout, so either
 * one can darken the cell and either one can restore it. ChangeDisplayStatus swaps the status
 * label text once the data is present.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using RALDATOR;
using RALDATOR.UI;
using ResourceLoader = RALDATOR.ResourceLoader;

namespace Quaritro.Card
{
	public class BigThumbnailItemController : ItemSelectorCell<ThumbnailDrawData>
	{
		[SerializeField]
		private LongTapButton longTapButton;

		[SerializeField]
		private RawImage cardImage;

		[SerializeField]
		private RawImage frameImage;

		[SerializeField]
		private Text nameLabel;

		[SerializeField]
		private GameObject protectIcon;

		[SerializeField]
		private GameObject teamIcon;

		[SerializeField]
		private GameObject leaderIcon;

		[SerializeField]
		private GameObject powerUpIcon;

		[SerializeField]
		private GameObject newIcon;

		[SerializeField]
		private GameObject evolveIcon;

		[SerializeField]
		private Text levelLabel;

		[SerializeField]
		private GameObject awakeMark;

		[SerializeField]
		private GameObject selectFrame;

		[SerializeField]
		private Text selectCount;

		[SerializeField]
		private GameObject particleEffect;

		/// <summary>
		/// Indexed by default_image_type cast to int, so the list needs an entry for each value the
		/// data can carry.
		/// </summary>
		[SerializeField]
		private List<Texture> defaultImages;

		[SerializeField]
		private List<GameObject> attributes;

		/// <summary>
		/// Static, so one setting covers every cell; DrawSelection shows or hides the count badge
		/// from it.
		/// </summary>
		public static bool ShowsSelectedBadge = true;

		/// <summary>
		/// True while child Graphic colors are halved; darkening and restoring both check it, so
		/// each halving is paired with one doubling.
		/// </summary>
		private bool _isGrayout;

		/// <summary>
		/// Read by the click listener; DrawData resets it to true and clears it for grayed cells.
		/// </summary>
		private bool _selectable;

		public bool _isLoadFinish;

		private void Awake()
		{
			if (longTapButton == null)
			{
				return;
			}
			// A click reaches onClick only while the cell is selectable; long taps always pass
			// through.
			longTapButton.onClick.AddListener(delegate
			{
				if (_selectable)
				{
					onClick.Invoke();
				}
			});
			longTapButton.onLongTap.AddListener(delegate
			{
				onLongTap.Invoke();
			});
		}

		protected override IEnumerator DrawData(ThumbnailDrawData data)
		{
			_isLoadFinish = false;
			base.transform.localScale = Vector3.one * data.scale;
			_selectable = true;
			// With is_selectable null the gray state stays as it was; otherwise an empty or
			// unselectable cell that is not already gray is darkened.
			if (data.is_selectable.HasValue && !_isGrayout && (data.is_empty || !data.is_selectable.Value))
			{
				// The true argument includes inactive children, so icons turned on later carry the
				// same tint; alpha is forced to 1 in both directions.
				Graphic[] componentsInChildren = base.gameObject.GetComponentsInChildren<Graphic>(true);
				for (int l = 0; l < componentsInChildren.Length; l++)
				{
					componentsInChildren[l].color = new Color(componentsInChildren[l].color.r / 2f, componentsInChildren[l].color.g / 2f, componentsInChildren[l].color.b / 2f, 1f);
				}
				_isGrayout = true;
			}
			else if (data.is_selectable.HasValue && _isGrayout && !data.is_empty && data.is_selectable.Value)
			{
				Graphic[] componentsInChildren = base.gameObject.GetComponentsInChildren<Graphic>(true);
				for (int l = 0; l < componentsInChildren.Length; l++)
				{
					componentsInChildren[l].color = new Color(componentsInChildren[l].color.r * 2f, componentsInChildren[l].color.g * 2f, componentsInChildren[l].color.b * 2f, 1f);
				}
				_isGrayout = false;
			}
			if (_isGrayout && !data.is_force_enable_tap)
			{
				_selectable = false;
			}
			nameLabel.text = (data.is_empty ? string.Empty : data.chara_name);
			if (protectIcon != null)
			{
				// Comparing with true treats a null flag as false, so the icon stays hidden.
				protectIcon.SetActive(!data.is_empty && data.is_protected == true);
			}
			if (teamIcon != null)
			{
				teamIcon.SetActive(!data.is_empty && data.is_in_deck == true);
			}
			if (attributes != null)
			{
				// force_color is one-based against the attributes list: a value cast to 1 shows
				// attributes[0] and 3 shows attributes[2]; null gives -1 and hides every entry.
				int num = ((!data.force_color.HasValue) ? (-1) : ((int)data.force_color.Value - 1));
				for (int l = 0; l < attributes.Count; l++)
				{
					if (attributes[l] != null)
					{
						attributes[l].SetActive(l == num);
					}
				}
			}
			if (leaderIcon != null)
			{
				// Unlike the other badges, the leader icon ignores is_empty.
				leaderIcon.SetActive(data.is_leader == true);
			}
			if (newIcon != null)
			{
				newIcon.SetActive(!data.is_empty && data.is_new == true);
			}
			if (evolveIcon != null)
			{
				evolveIcon.SetActive(!data.is_empty && data.is_enable_evolve);
			}
			// Visibility is set on the label's parent, so an empty cell or is_status_display false
			// hides the whole parent object.
			if (!data.is_empty && levelLabel != null && data.is_status_display)
			{
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("level"), data.level);
				levelLabel.transform.parent.gameObject.SetActive(true);
			}
			else if (levelLabel != null)
			{
				levelLabel.transform.parent.gameObject.SetActive(false);
			}
			if (powerUpIcon != null)
			{
				powerUpIcon.SetActive(!data.is_empty && data.is_specify == true);
			}
			// The specify icon is fetched only while it is shown. The info is registered, the
			// coroutine waits for the downloader pass, and then the texture is loaded into the
			// icon's RawImage.
			if (powerUpIcon != null && powerUpIcon.activeSelf)
			{
				RawImage specifyIcon = powerUpIcon.GetComponent<RawImage>();
				ResourceLoader.CardPartsLoadInfo specifyIconInfo = new ResourceLoader.CardPartsLoadInfo(null, ResourceLoader.CardPartsImageType.specify_icon, null, 0, data.specify_icon_type.ToString());
				ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(specifyIconInfo);
				yield return ResourceLoader.ResourceDownloader.StartDownloadAndWait(true, ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);
				ResourceLoader.TextureLoader.CardParts.Load(specifyIconInfo, specifyIcon);
			}
			// When is_ssr is null the effect keeps its previous state.
			if (!data.is_empty && particleEffect != null && data.is_ssr.HasValue)
			{
				particleEffect.SetActive(data != null && data.is_ssr == true);
			}
			if (!data.is_empty && awakeMark != null && data.limit_break.HasValue)
			{
				// Every sibling except the template is destroyed, then the template is cloned
				// limit_break times. With 3, three active marks are added, and the template's own
				// active state is left alone.
				foreach (Transform item in awakeMark.transform.parent)
				{
					if (awakeMark != item.gameObject)
					{
						UnityEngine.Object.Destroy(item.gameObject);
					}
				}
				for (int l = 0; l < data.limit_break; l++)
				{
					GameObject gameObject = UnityEngine.Object.Instantiate(awakeMark, awakeMark.transform.parent);
					gameObject.SetActive(true);
				}
				awakeMark.transform.parent.gameObject.SetActive(true);
			}
			else if (awakeMark != null)
			{
				awakeMark.transform.parent.gameObject.SetActive(false);
			}
			// The frame texture loads whenever is_evolve is set, but the frame is shown only for
			// non-empty data.
			frameImage.gameObject.SetActive(!data.is_empty && data.is_evolve);
			if (data.is_evolve)
			{
				ResourceLoader.TextureLoader.CardParts.LoadOrDownload(new ResourceLoader.CardPartsLoadInfo(data.rarity.ToString(), ResourceLoader.CardPartsImageType.frame_thumb_portrait), delegate(Texture2D texture)
				{
					if (!(frameImage == null))
					{
						frameImage.texture = texture;
					}
				});
			}
			// The default image goes in first, so empty cells keep it and other cells show it
			// until the thumbnail arrives.
			cardImage.texture = defaultImages[(int)data.default_image_type];
			if (!data.is_empty)
			{
				ResourceLoader.TypeTextureLoader<ResourceLoader.CardLoadInfo> loadOrDownload = ResourceLoader.TextureLoader.CardThumb;
				int m_card_id = data.m_card_id;
				// Must be set for non-empty data; .Value throws InvalidOperationException when it
				// is null.
				bool? display_limit_break_flag = data.display_limit_break_flag;
				loadOrDownload.LoadOrDownload(new ResourceLoader.CardLoadInfo(m_card_id, display_limit_break_flag.Value, ResourceLoader.CardImageType.thumb_rectangle), delegate(Texture2D texture)
				{
					if (!(cardImage == null))
					{
						cardImage.texture = texture;
						_isLoadFinish = true;
					}
				});
				// The flag turns true only when the callback runs while cardImage still exists,
				// and DrawData does not finish before that.
				yield return new WaitWhile(() => !_isLoadFinish);
			}
		}

		/// <summary>
		/// Does nothing when selectFrame is unassigned, including the gray toggle.
		/// </summary>
		public override void DrawSelection(bool selected, bool selectable, int selectionCount, bool changeSelectionFlag)
		{
			if (!(selectFrame == null))
			{
				selectFrame.SetActive(selected);
				selectCount.text = (selectionCount + 1).ToString();
				GameObject gameObject = selectCount.transform.parent.gameObject;
				gameObject.SetActive(ShowsSelectedBadge);
				// Uses the same _isGrayout as DrawData, so a cell darkened here can be restored by
				// DrawData and the other way round, when their conditions allow.
				if (!_isGrayout && !selectable)
				{
					Graphic[] componentsInChildren = base.gameObject.GetComponentsInChildren<Graphic>(true);
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						componentsInChildren[i].color = new Color(componentsInChildren[i].color.r / 2f, componentsInChildren[i].color.g / 2f, componentsInChildren[i].color.b / 2f, 1f);
					}
					_isGrayout = true;
				}
				else if (_isGrayout && selectable)
				{
					Graphic[] componentsInChildren = base.gameObject.GetComponentsInChildren<Graphic>(true);
					for (int i = 0; i < componentsInChildren.Length; i++)
					{
						componentsInChildren[i].color = new Color(componentsInChildren[i].color.r * 2f, componentsInChildren[i].color.g * 2f, componentsInChildren[i].color.b * 2f, 1f);
					}
					_isGrayout = false;
				}
			}
		}

		public IEnumerator ChangeDisplayStatus(CardStatusType displayStatus)
		{
			// Polls once per frame until the base cell's data and the label both exist.
			while (_currentData == null || levelLabel == null)
			{
				yield return 0;
			}
			switch (displayStatus)
			{
			case CardStatusType.level:
				// The key is built from the enum name, so power gives
				// large_thumbnail_status_power, formatted with the matching stat; any other value
				// leaves the text unchanged.
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("large_thumbnail_status_" + displayStatus), currentData.level);
				break;
			case CardStatusType.power:
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("large_thumbnail_status_" + displayStatus), currentData.power);
				break;
			case CardStatusType.tech:
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("large_thumbnail_status_" + displayStatus), currentData.tech);
				break;
			case CardStatusType.speed:
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("large_thumbnail_status_" + displayStatus), currentData.speed);
				break;
			case CardStatusType.total:
				levelLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("large_thumbnail_status_" + displayStatus), currentData.total);
				break;
			}
		}
	}
}
