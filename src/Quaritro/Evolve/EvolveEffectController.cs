/*
 * Plays the evolve effect for one card. Init stores the before and after cards and keeps the
 * non-point cost ids as material items. It then sets up the base and the two frames, looks up a
 * limit break voice for the evolved character, downloads what is needed and draws the images.
 * StartAnimation must follow Init. The Anim_ methods play the change sound and the voice and
 * report the end to the callback given to Init, and destroying the object stops the sound.
 */
using Quaritro.Card;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;

namespace Quaritro.Evolve
{
    /// <summary>
    /// 進化演出に関係するコントローラ.
    /// </summary>
    public class EvolveEffectController : MonoBehaviour
    {
        [SerializeField]
        private Animator _animator;

        [SerializeField]
        private CardImage2DController _cardBase;
        [SerializeField]
        private CardImage2DController _frameBefore;
        [SerializeField]
        private CardImage2DController _frameAfter;
        /// <summary>
        /// Holds one sprite per material slot; materials beyond the slot count are not drawn.
        /// </summary>
        [SerializeField]
        private SpriteRenderer[] _materialItems;

        private CardSummaryDto _beforeCardData;
        private CardSummaryDto _afterCardData;
        private List<int> _materialItemList;
        private RALDATOR.ResourceLoader.CardFullLoadInfo _beforeCardFullLoadInfo;
        private RALDATOR.ResourceLoader.CardFullLoadInfo _afterCardFullLoadInfo;
        private string _voiceFileName;
        /// <summary>
        /// Callback given to Init and run by Anim_End; it may be null.
        /// </summary>
        private Action _onAnimEnd;

        /// <summary>
        /// 初期化＆ダウンロード
        /// </summary>
        public IEnumerator Init(EvolveDetailDto dto, Action onAnimEnd = null)
        {
            _onAnimEnd = onAnimEnd;
            _beforeCardData = dto.card_info;
            _afterCardData = dto.evolved_card_info;

            //素材アイテムのリストを生成
            _materialItemList = dto.cost_info.Where(d => Model.MasterDataRepository.item.FindOne(d.cost_id).item_type != ItemType.point).
                Select(d => d.cost_id).ToList();

            // The base and the before frame show the card before evolving, and the after frame
            // shows the evolved card.
            _cardBase.Init(_beforeCardData, _beforeCardData.display_limit_break_flag, _beforeCardData.limit_break);
            _frameBefore.Init(_beforeCardData, _beforeCardData.display_limit_break_flag, _beforeCardData.limit_break);
            _frameAfter.Init(_afterCardData, _afterCardData.display_limit_break_flag, _afterCardData.limit_break);

            _voiceFileName = null;
            // Takes the first limit break voice of the evolved character, if any; without one, no
            // voice is downloaded or played.
            var voiceData = Model.MasterDataRepository.clientVoice.FindAll()
                .Where(d => d.category_type == Model.CategoryType.limit_break && d.m_chara_id == _afterCardData.character_id)
                .FirstOrDefault();

            if (voiceData != null)
            {
                _voiceFileName = voiceData.voice_file_name;
            }

            // Downloads must be registered before the download starts, and images are drawn only
            // once it finishes.
            RegisterDownloadInfo();
            yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(false, RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);

            DrawImages();
        }

        /// <summary>
        /// 破棄
        /// </summary>
        private void OnDestroy()
        {
            // Stops se_801 and every voice when the object is destroyed, so they do not carry on
            // past the effect.
            SoundManager.SE.Stop("se_801");
            SoundManager.Voice.StopAll();
        }

        /// <summary>
        /// ダウンロードデータの登録
        /// </summary>
        private void RegisterDownloadInfo()
        {
            _cardBase.RegisterDownloadInfo();
            _frameAfter.RegisterDownloadInfo();

            // The frame part of the after card is queued by its rarity.
            RALDATOR.ResourceLoader.TextureLoader.CardParts.RegisterDownloadInfo(new CardPartsLoadInfo()
            {
                rarity = _afterCardData.rarity.ToString(),
                imageType = RALDATOR.ResourceLoader.CardPartsImageType.frame
            }, RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);

            //進化演出-変化時の音
            RALDATOR.ResourceLoader.AudioClipLoader.SE.RegisterDownloadInfo("se_810");

            // The voice is queued only when Init found one.
            if (!string.IsNullOrEmpty(_voiceFileName))
            {
                RALDATOR.ResourceLoader.AudioClipLoader.Voice.RegisterDownloadInfo(_voiceFileName);
            }
        }

        /// <summary>
        /// 画像描画.
        /// </summary>
        private void DrawImages()
        {
            _cardBase.ShowBase();
            _frameBefore.ShowFrame();
            _frameAfter.ShowFrame();

            // Example: three materials with two sprite slots draws two, and the third is skipped.
            var itemCount = Mathf.Min(_materialItemList.Count, _materialItems.Length);
            for (int i = 0; i < itemCount; i++)
            {
                var item_id = _materialItemList[i];

                RALDATOR.ResourceLoader.TextureLoader.Item.LoadOrDownload(item_id, _materialItems[i]);
            }
        }

        /// <summary>
        /// アニメーション開始
        /// </summary>
        public void StartAnimation()
        {
            _animator.SetTrigger("StartTrigger");
            // The animator gets the full material count, not the number of slots drawn.
            _animator.SetInteger("ConsumeCount", _materialItemList.Count);
        }

        /// <summary>
        /// SEを再生
        /// </summary>
        private void Anim_PlaySE(int index)
        {
            // Only index 1 plays a sound, se_810; any other index does nothing.
            switch (index)
            {
                case 1:
                    SoundManager.SE.Play("se_810");
                    break;
            }
        }

        /// <summary>
        /// ボイスを再生
        /// </summary>
        private void Anim_PlayVoice()
        {
            // Stays silent when Init found no voice for the character.
            if (!string.IsNullOrEmpty(_voiceFileName))
            {
                SoundManager.Voice.Play(_voiceFileName);
            }
        }

        private void Anim_End()
        {
            _onAnimEnd?.Invoke();
        }
    }
}
