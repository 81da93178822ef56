/*
 * Plays the limit-break effect that turns a before card into an after card while showing the
 * consumed cards. Init stores the two card summaries and the consumed list, hides or blanks the
 * reusable pieces, and picks the voice file. RegisterDownloadInfo then queues the full images,
 * sounds and voice, DrawCardImages fills the renderers, and StartAnimation hands control to the
 * Animator. The Animator calls back through the Anim_ methods to play sounds, the voice and the
 * plus-mark sequence, and OnDestroy stops sound still playing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Model;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;

namespace Quaritro.Awake
{
    public class AwakingEffectController : MonoBehaviour
    {
        #region properties

        [SerializeField] private Animator _animator = null;
        
        // カードLarge
        [SerializeField] private CardImage2DController _cardLargeBefore = null;
        [SerializeField] private CardImage2DController _cardLargeAfter = null;
        
        // キャラFull
        [SerializeField] private SpriteRenderer _charaBefore = null;
        [SerializeField] private SpriteRenderer _charaAfter = null;
        
        // 消費カードサムネイル
        [SerializeField] private AwakingEffectConsumeCardThumb[] _consumedCards = null;
        
        // 消費カードエフェクト
        [SerializeField] private SpriteRenderer[] _consumeCardEffects = null;

        // プラスマークエフェクト
        [SerializeField] private GameObject[] _plusMarkEffects = null;

        /// <summary>
        /// Set by Init and read by every later public method, so Init must run before
        /// RegisterDownloadInfo, DrawCardImages or StartAnimation.
        /// </summary>
        private CardSummaryDto _beforeCardData = null;
        private CardSummaryDto _afterCardData = null;
        private List<ThumbnailDrawData> _consumedCardDataList = null;
        /// <summary>
        /// Built in RegisterDownloadInfo and read by DrawCardImages, so registration has to come
        /// before drawing.
        /// </summary>
        private CardFullLoadInfo _beforeCardFullLoadInfo;
        private CardFullLoadInfo _afterCardFullLoadInfo;
        /// <summary>
        /// Stays null when no limit-break voice matches the after card's character; both the
        /// register and play paths skip a null or empty name.
        /// </summary>
        private string _voiceFileName = null;
        
        #endregion
        #region public method

        public void Init(
            CardSummaryDto beforeCardData,
            CardSummaryDto afterCardData,
            List<ThumbnailDrawData> consumedCardDataList)
        {
            _beforeCardData = beforeCardData;
            _afterCardData = afterCardData;
            _consumedCardDataList = consumedCardDataList;
            
            _cardLargeBefore.Init(_beforeCardData, _beforeCardData.display_limit_break_flag, _beforeCardData.limit_break);
            _cardLargeAfter.Init(_afterCardData, _afterCardData.display_limit_break_flag, _afterCardData.limit_break);

            foreach (var cardThumb in _consumedCards)
            {
                cardThumb.Reset();
            }
            
            // Only effect slots from the consumed count onward are blanked; e.g. 2 consumed cards
            // and 5 effects clears indices 2 to 4 and leaves 0 and 1 untouched.
            for (var i = consumedCardDataList.Count; i < _consumeCardEffects.Length; i++)
            {
                _consumeCardEffects[i].sprite = null;
            }

            foreach (var plusMarkEffect in _plusMarkEffects)
            {
                plusMarkEffect.gameObject.SetActive(false);
            }
            
            _voiceFileName = null;
            // Takes the first client voice in the limit_break category whose character id matches
            // the after card; the reset above keeps a voice from an earlier Init from leaking
            // through.
            var voiceData =
                MasterDataRepository.clientVoice.FindAll().Where(d =>
                                                                     d.category_type == CategoryType.limit_break &&
                                                                     d.m_chara_id == _afterCardData.character_id)
                                    .FirstOrDefault();
            if (voiceData != null)
            {
                _voiceFileName = voiceData.voice_file_name;
            }
        }

        private void OnDestroy()
        {
            // Stops the main effect sound and every voice in case the animation is cut off
            // mid-play.
            SoundManager.SE.Stop("se_801");
            SoundManager.Voice.StopAll();
        }

        public void RegisterDownloadInfo()
        {
            _cardLargeBefore.RegisterDownloadInfo();
            _cardLargeAfter.RegisterDownloadInfo();

            _beforeCardFullLoadInfo =
                new CardFullLoadInfo(_beforeCardData.m_card_id, _beforeCardData.display_limit_break_flag, CardFullImageType.full_length);
            _afterCardFullLoadInfo =
                new CardFullLoadInfo(_afterCardData.m_card_id, _afterCardData.display_limit_break_flag, CardFullImageType.full_length);
            TextureLoader.CardFull.RegisterDownloadInfo(_beforeCardFullLoadInfo, queue: ResourceDownloader.QueueType.Default);
            TextureLoader.CardFull.RegisterDownloadInfo(_afterCardFullLoadInfo, queue: ResourceDownloader.QueueType.Default);

            AudioClipLoader.SE.RegisterDownloadInfo("se_801", queue: ResourceDownloader.QueueType.Default);
            AudioClipLoader.SE.RegisterDownloadInfo("se_801_kami", queue: ResourceDownloader.QueueType.Default);
            AudioClipLoader.SE.RegisterDownloadInfo("se_801_ki", queue: ResourceDownloader.QueueType.Default);

            if (!string.IsNullOrEmpty(_voiceFileName))
            {
                AudioClipLoader.Voice.RegisterDownloadInfo(_voiceFileName, queue: ResourceDownloader.QueueType.Default);
            }
        }

        public void DrawCardImages()
        {
            _cardLargeBefore.ShowFull();
            _cardLargeAfter.ShowFull();

            TextureLoader.CardFull.Load(_beforeCardFullLoadInfo, _charaBefore);
            TextureLoader.CardFull.Load(_afterCardFullLoadInfo, _charaAfter);

            // Clamped to the slot count, so extra consumed cards are not drawn, while
            // StartAnimation still passes the full list length as ConsumeCount.
            var count = Mathf.Min(_consumedCardDataList.Count, _consumedCards.Length);
            for (var i = 0; i < count; i++)
            {
                var data = _consumedCardDataList[i];
                _consumedCards[i].DrawData(data);
            }
        }

        public void StartAnimation()
        {
            _animator.SetTrigger("StartTrigger");
            _animator.SetInteger("ConsumeCount", _consumedCardDataList.Count);
        }

        private IEnumerator PlayPlusMarkAnimation()
        {
            // Both counts are clamped to the marks available and only the gained marks light up;
            // e.g. limit_break 1 before, 3 after and 5 marks activates indices 1 and 2, 0.25
            // seconds apart, each with its own sound.
            var beforePlusCount = Mathf.Min(_beforeCardData.limit_break, _plusMarkEffects.Length);
            var afterPlusCount = Mathf.Min(_afterCardData.limit_break, _plusMarkEffects.Length);
            for (var i = beforePlusCount; i < afterPlusCount; i++)
            {
                _plusMarkEffects[i].SetActive(true);
                SoundManager.SE.Play("se_801_ki");
                yield return new WaitForSeconds(.25f);
            }
        }
        
        #endregion

        #region animation events

        /// <summary>
        /// Invoked by animation events: index 1 plays se_801, index 2 plays se_801_kami, and any
        /// other index plays nothing.
        /// </summary>
        private void Anim_PlaySE(int index)
        {
            switch (index)
            {
                case 1:
                    SoundManager.SE.Play("se_801");
                    break;
                case 2:
                    SoundManager.SE.Play("se_801_kami");
                    break;
            }
        }

        private void Anim_PlayVoice()
        {
            if (!string.IsNullOrEmpty(_voiceFileName))
            {
                SoundManager.Voice.Play(_voiceFileName);
            }
        }
        
        /// <summary>
        /// Runs the plus-mark sequence as a coroutine so the animation event returns at once while
        /// marks appear over time.
        /// </summary>
        private void Anim_ShowPlusMark()
        {
            StartCoroutine(PlayPlusMarkAnimation());
        }
        
        #endregion
    }
}
