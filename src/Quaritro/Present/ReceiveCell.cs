/*
 * Draws one received present row. Cards show a small thumbnail built from the card id, and items
 * load their texture into a frame. Both show the name and the count as ×N, and the divider is
 * hidden on the last row.
 */
using Quaritro.Common;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;

namespace Quaritro.Present
{
	/// <summary>
	/// 受取アイテムの列データ
	/// </summary>
	public class ReceiveCell : ItemListerCell<PresentListDto>
	{
		[Header("Image")]
		[SerializeField] private RawImage ItemImage;
		[SerializeField] private GameObject ItemFrame;

		[Header("CardThumb")]
		[SerializeField] private Quaritro.Card.SmallThumbnailItemController _cardThumbPrefab;
		[SerializeField] private Transform _cardThumbRoot;
		private Quaritro.Card.SmallThumbnailItemController _cardThumb;

		[Header("Text")]
		[SerializeField] private Text ItemNameText;
		[SerializeField] private Text ItemCountText;
		[SerializeField] private GameObject goLine;

		protected override IEnumerator DrawData(PresentListDto data)
		{
			ItemCountText.text = string.Format("×{0}", data.give_count);

			switch (data.give_type)
			{
				case GiveType.card:

					_cardThumbRoot.gameObject.SetActive( true );
					ItemFrame.SetActive(false);

					// The thumbnail is created once per cell and reused when the recycled cell
					// shows another card.
					if( _cardThumb == null )
					{
						_cardThumb = Instantiate( _cardThumbPrefab, _cardThumbRoot );
					}

					Quaritro.Card.CardSummaryDto cardSummaryDto = new Quaritro.Card.CardSummaryDto();
					cardSummaryDto.m_card_id = data.give_id;
					// Only the card id is set on the summary; it is drawn at 0.5 scale with the
					// NoImage default and no flags.
					var thumbnailDraw = new Quaritro.Card.ThumbnailDrawData(cardSummaryDto, 0.5f, Quaritro.Card.DefaultThumbnailType.NoImage, new bool[0]);

					_cardThumb.DrawData( thumbnailDraw, Quaritro.Card.CardStatusType.none, false );

					ItemNameText.text = data.card.card_name;
					break;

				case GiveType.item:
					_cardThumbRoot.gameObject.SetActive( false );
					ItemFrame.SetActive(true);

					var loader = TextureLoader.Item;
					// The texture is assigned whenever the loader calls back, which may be after
					// DrawData has returned.
					loader.LoadOrDownload(data.give_id, (texture) =>
					{
						ItemImage.texture = texture;
					});

					ItemNameText.text = data.item.item_name;
					break;
			}

			// Makes the frame match the type again; for example, it is shown for any type other
			// than card, including types that neither case handles.
			ItemFrame.SetActive( data.give_type != GiveType.card );
			// The divider is hidden for the last row, and nothing here shows it again.
			if( goLine != null && data.IsLast )
			{
				goLine.SetActive(false);
			}

			yield break;
		}
	}
}
