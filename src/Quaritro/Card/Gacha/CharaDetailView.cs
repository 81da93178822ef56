/*
 * Fills a character detail display from a card summary. Rarity picks the frame, background and
 * cloud sprites, and the character's name is split into a leading letter and the rest. The
 * full-length card image is loaded into each character renderer, and SetCardData, run as a
 * coroutine, calls its callback once the wait for image loading ends.
 */
using Quaritro.Model;
using UnityEngine;
using System.Collections;
using RALDATOR.ResourceLoader;
using System;

namespace Quaritro.Card.Gacha
{
    public class CharaDetailView : MonoBehaviour
    {
        [SerializeField]
        GameObject[] _backgrounds;

        [SerializeField]
        private SpriteRenderer[] _charaSprites;

        [SerializeField]
        private TextMesh _charaNameHead;

        [SerializeField]
        private TextMesh _charaNameOther;

        [SerializeField]
        private Vector3[] _charaNameHeadPosition;

        [SerializeField]
        private SpriteRenderer[] _raritySprites;

        [SerializeField]
        private SpriteRenderer[] _cloudSprites;

        [SerializeField]
        private SpriteRenderer _bgSprite;

        [SerializeField]
        private Sprite[] _rarityTexture;

        [SerializeField]
        private Sprite[] _cloudTexture;

        [SerializeField]
        private Sprite[] _bgTexture;

        [SerializeField]
        private Color _normalCloudColor;

        public IEnumerator SetCardData(CardSummaryDto cardData, Action completeCallback)
        {
            // Rarity values start at 1 while the texture arrays start at 0, so a rarity whose
            // value is 3 reads index 2.
            var rarityIndex = (int)cardData.rarity - 1;

            if (rarityIndex < _raritySprites.Length)
            {
                foreach (var raritySprite in _raritySprites)
                {
                    raritySprite.sprite = _rarityTexture[rarityIndex];
                }
                _bgSprite.sprite = _bgTexture[rarityIndex];
            }
            foreach (var cloudSprite in _cloudSprites)
            {
                cloudSprite.sprite = _cloudTexture[rarityIndex];
                // Only rarity N gets the configured cloud tint; every other rarity draws the cloud
                // untinted.
                cloudSprite.color = cardData.rarity == CardRarity.N ? _normalCloudColor : Color.white;
            }

            var name = cardData.chara_name;
            var firstName = cardData.MCharaDetail.first_name;
            // A missing last name becomes empty so the length sum below also works for one-part
            // names.
            var lastName = cardData.MCharaDetail.last_name ?? string.Empty;
            var nameLength = firstName.Length + lastName.Length;

            // Total name length selects a preset head position: a four-letter name uses entry 3,
            // so the array needs an entry for each length that can occur.
            _charaNameHead.transform.localPosition = _charaNameHeadPosition[nameLength - 1];
            // With no last name, first name "AB" shows "A" as head and "B" as the rest; with last
            // name "CD" the head is "C" and the rest "D AB".
            if (string.IsNullOrEmpty(cardData.MCharaDetail.last_name))
            {
                _charaNameHead.text = cardData.MCharaDetail.first_name[0].ToString();
                _charaNameOther.text = firstName.Remove(0, 1);
            }
            else
            {
                _charaNameHead.text = cardData.MCharaDetail.last_name[0].ToString();
                _charaNameOther.text = lastName.Remove(0, 1) + " " + firstName;
            }

            // One flag is shared by all loader callbacks, so the wait ends when any one of them
            // reports completion.
            var isComplete = false;
            foreach (var characterSprite in _charaSprites)
            {
                TextureLoader.CardFull.LoadOrDownload(new CardFullLoadInfo(cardData.m_card_id, cardData.display_limit_break_flag, CardFullImageType.full_length), characterSprite, () =>
                {
                    isComplete = true;
                });
            }
            yield return new WaitWhile(() => !isComplete);
            completeCallback?.Invoke();
        }
    }
}
