/*
 * Shows a card as 2D sprites: the frameless card art, frame, type icon, character name and
 * limit-break mark. Init copies the card ids, rarity and type from a CardSummaryDto, and the other
 * methods build texture load infos from those cached values, so Init must run first.
 * RegisterDownloadInfo queues the same textures that ShowBase and ShowFrame later load into the
 * sprite renderers. The limit-break mark is shown partially through a shader alpha-mask threshold.
 */
using RALDATOR.ResourceLoader;
using UnityEngine;

namespace Quaritro.Card
{
    public class CardImage2DController : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _still;
        [SerializeField]
        private SpriteRenderer _frame;
        [SerializeField]
        private SpriteRenderer _cardType;
        [SerializeField]
        private SpriteRenderer _charaName;

        [SerializeField]
        private SpriteRenderer _limitBreak;

        private int _mCardId;
        private int _mCharaId;

        private string _rarity;
        private string _color;

        private bool _limitBreakFlag;
        private int _limitBreakCount;

        private int _alphaMaskThresholdID;

        void Awake()
        {
            // Cached property id so threshold updates avoid a string lookup.
            _alphaMaskThresholdID = Shader.PropertyToID("_AlphaMaskThreshold");
        }

        void OnEnable()
        {
            // Reapplies the threshold on reactivation; a count of zero is skipped.
            if (_limitBreakCount > 0)
            {
                UpdateLimitBreakCount(_limitBreakCount);
            }
        }

        public void Init(CardSummaryDto cardData, bool limitBreakFlag, int limitBreakCount)
        {
            _mCardId = cardData.m_card_id;
            _mCharaId = cardData.MCard.m_chara_id;
            _rarity = cardData.rarity.ToString();
            _color = cardData.card_type.ToString();
            _limitBreakFlag = limitBreakFlag;
            _limitBreakCount = limitBreakCount;
        }

        /// <summary>
        /// Uses the same load infos as ShowBase and ShowFrame, so the queued downloads match what
        /// they later load.
        /// </summary>
        public void RegisterDownloadInfo()
        {
            // カード（枠なし）
            TextureLoader.CardFull.RegisterDownloadInfo(new CardFullLoadInfo(_mCardId, _limitBreakFlag, CardFullImageType.card_no_frame), ResourceDownloader.QueueType.Default);
            // カード枠
            TextureLoader.CardParts.RegisterDownloadInfo(new CardPartsLoadInfo(_rarity, CardPartsImageType.frame), ResourceDownloader.QueueType.Default);
            // カードノ種類アイコン
            TextureLoader.CardParts.RegisterDownloadInfo(new CardPartsLoadInfo(_rarity, CardPartsImageType.icon, _color), ResourceDownloader.QueueType.Default);
            // キャラ名
            TextureLoader.CardParts.RegisterDownloadInfo(new CardPartsLoadInfo(_rarity, CardPartsImageType.chara_name, _color, _mCharaId), ResourceDownloader.QueueType.Default);
            // 限界突破マーク
            TextureLoader.CardParts.RegisterDownloadInfo(new CardPartsLoadInfo(_rarity, CardPartsImageType.awake_mark), ResourceDownloader.QueueType.Default);
        }

        /// <summary>
        /// ShowFull is the base images followed by the frame parts.
        /// </summary>
        public void ShowFull()
        {
            ShowBase();
            ShowFrame();
        }

        public void ShowBase()
        {
            TextureLoader.CardFull.Load(new CardFullLoadInfo(_mCardId, _limitBreakFlag, CardFullImageType.card_no_frame), _still);
            TextureLoader.CardParts.Load(new CardPartsLoadInfo(_rarity, CardPartsImageType.chara_name, _color, _mCharaId), _charaName);
        }

        public void ShowFrame()
        {

            TextureLoader.CardParts.Load(new CardPartsLoadInfo(_rarity, CardPartsImageType.frame), _frame);
            TextureLoader.CardParts.Load(new CardPartsLoadInfo(_rarity, CardPartsImageType.icon, _color), _cardType);
            TextureLoader.CardParts.Load(new CardPartsLoadInfo(_rarity, CardPartsImageType.awake_mark), _limitBreak);
            // The limit-break renderer may be unassigned, so the threshold is applied only when it
            // exists.
            if (_limitBreak != null)
            {
                UpdateLimitBreakCount(_limitBreakCount);
            }
        }

        public void UpdateLimitBreakCount(int limitBreakCount)
        {
            // Drops 0.2 per count: 0 gives 0.85, 1 gives 0.65, 3 gives 0.25.
            var threshold = 0.85f - limitBreakCount * 0.2f;
            // Renderer.material gives this renderer its own material instance, so other cards are
            // unaffected.
            _limitBreak.material.SetFloat(_alphaMaskThresholdID, threshold);
        }
    }
}
