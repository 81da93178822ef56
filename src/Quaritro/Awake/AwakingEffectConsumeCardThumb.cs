/*
 * Draws one consumed-card slot: the card's square thumbnail is always loaded into one renderer,
 * and a rarity-based frame is shown and loaded into a second renderer only when the card is an
 * evolve card. Reset blanks both sprites so a reused slot shows nothing until DrawData runs again.
 */
using System;
using UnityEngine;
using Quaritro.Card;

namespace Quaritro.Awake
{
  public class AwakingEffectConsumeCardThumb : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _thumb = null;
        [SerializeField] private SpriteRenderer _frame = null;

        public void DrawData(ThumbnailDrawData data)
      {
          _frame.gameObject.SetActive(data.is_evolve);
          if (data.is_evolve)
          {
              RALDATOR.ResourceLoader.TextureLoader.CardParts.LoadOrDownload(new RALDATOR.ResourceLoader.CardPartsLoadInfo(data.rarity.ToString(), RALDATOR.ResourceLoader.CardPartsImageType.frame_thumb_square, null, 0, null), _frame, (Action) null);
          }

          RALDATOR.ResourceLoader.TextureLoader.CardThumb.LoadOrDownload(new RALDATOR.ResourceLoader.CardLoadInfo(data.m_card_id, data.display_limit_break_flag.Value, RALDATOR.ResourceLoader.CardImageType.thumb_square), _thumb, (Action) null);
      }

        public void Reset()
        {
            _thumb.sprite = null;
            _frame.sprite = null;
        }
    }
}
