/*
 * Draws one stage cell of the stage-select carousel: background, character image, name and a line
 * of dialogue. DrawData first restores the character image's unit scale and the position captured
 * in Awake, so a redraw does not keep an earlier stage's layout. It then shows the partner card,
 * or falls back to a fixed image and default texts.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Quest.StageSelect
{
	public class QuestStageController : ItemListerCell<IPlace>
	{
		[SerializeField]
		private RawImage Background;

		[SerializeField]
		private RawImage CharaImage;

		[SerializeField]
		private Text CharaName;

		[SerializeField]
		private Text CharaSerif;

		[SerializeField]
		private GameObject _goCharaSerifBalloon;
		private Vector3 _tempPosition;

		public bool IsCharaVisible
		{
			set
			{
				CharaImage.gameObject.SetActive(value);
				_goCharaSerifBalloon.SetActive(value);
			}
		}

		private void Awake()
		{
			_tempPosition = CharaImage.transform.localPosition;
		}

		protected override IEnumerator DrawData(IPlace data)
		{
			CharaImage.transform.localScale = Vector3.one;
			CharaImage.transform.localPosition = _tempPosition;
			TextureLoader.Default.LoadOrDownload("bg/body/" + data.bg_file_name, Background);
			int? partner_card_id = data.partner_card_id;
			// A partner is used only when its id is present and positive; null or zero takes the
			// fallback branch. The limit-break flag is read with .Value, so it must be set
			// whenever a partner id is.
			if (partner_card_id.HasValue && partner_card_id > 0)
			{
				CardFullLoadInfo info = new CardFullLoadInfo(data.partner_card_id.Value, data.display_limit_break_flag.Value);
				TextureLoader.CardFull.LoadOrDownload(info, delegate(Texture2D t)
				{
					CharaImage.texture = t;
				});
				Card.CardFullLayoutUtil.SetLayoutUIRoot(data.partner_card_id.Value, data.display_limit_break_flag.Value, CharaImage.transform, Card.CardFullLayoutUtil.LayoutType.Face, Card.CardFullLayoutUtil.FaceScaleType.Adjust);
				CharaName.text = data.chara_name;
				CharaSerif.text = data.chara_comment;
			}
			else
			{
				TextureLoader.CharaFull.LoadOrDownload(16, CharaImage, null);
				CharaName.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_partner_chara_name");
				CharaSerif.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_partner_chara_comment");
			}
			yield break;
		}
	}
}
