/*
 * Shows the milk hall result reward: one of two characters with a matching message, the reward
 * item with its count, and the rank. Show starts a coroutine that downloads the images, fills the
 * views and fires the appear animation. Show also locks map input and turns auto talk off, and
 * Hide plays the disappear animation and restores both. A screen tap only invokes onExit, so the
 * caller must call Hide. The chosen character index is kept for the voice that an animation event
 * plays.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.MilkHall
{
    public class ResultRewardView : MonoBehaviour
    {
        [SerializeField] private Button _screenButton;
        [SerializeField] private Animator _animator;
        [SerializeField] private ColoredRankText _rankText;
        [SerializeField] private RawImage _charaImage;
        [SerializeField] private Text _message;
        [SerializeField] private RawImage _itemImage;
        [SerializeField] private Text _itemNumText;

        public Action onExit { private get; set; }
        /// <summary>
        /// Set by ShowCoroutine and read by Anim_PlayVoice; both settings arrays are indexed with
        /// it, so each needs at least two entries.
        /// </summary>
        private int _showCharaIndex;

        private void Awake()
        {
            _screenButton.onClick.AddListener(() =>
            {
                onExit?.Invoke();
            });
        }

        /// <summary>
        /// The input lock and auto-talk change happen right away, while the view fills only after
        /// the downloads finish.
        /// </summary>
        public void Show(MilkHallRankBonusMasterData bonusData)
        {
            StartCoroutine(ShowCoroutine(bonusData));
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.LockInput();
            }

            var talkController = FindObjectOfType<TalkController>();

            if (talkController != null)
            {
                talkController.autoTalkEnabled = false;
            }
        }

        public void Hide()
        {
            _animator.SetTrigger("DisappearTrigger");

            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.UnlockInput();
            }

            var talkController = FindObjectOfType<TalkController>();

            if (talkController != null)
            {
                talkController.autoTalkEnabled = true;
            }
        }

        IEnumerator ShowCoroutine(MilkHallRankBonusMasterData bonusData)
        {
            // The int overload of Range excludes its max, so the index is 0 or 1; the text keys
            // are numbered from 1, so index 1 reads message 2.
            _showCharaIndex = UnityEngine.Random.Range(0, 2);
            var charaMessage = ExternalTextController.Instance.GetText($"milkhall_result_message_{_showCharaIndex + 1}");
            var charaImagePath = MilkHallSettings.RESULT_CHARA_IMAGES[_showCharaIndex];

            // Both textures are registered before a single download pass and loaded only after it.
            RALDATOR.ResourceLoader.TextureLoader.Default.RegisterDownloadInfo(charaImagePath);
            RALDATOR.ResourceLoader.TextureLoader.Item.RegisterDownloadInfo(bonusData.give_id);
            yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(true, RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default);

            RALDATOR.ResourceLoader.TextureLoader.Default.Load(charaImagePath, _charaImage);
            _message.text = charaMessage;
            RALDATOR.ResourceLoader.TextureLoader.Item.Load(bonusData.give_id, _itemImage);
            _itemNumText.text = $"×{bonusData.give_count}";
            _rankText.SetRank(bonusData.rank);
            _animator.SetTrigger("AppearTrigger");

            // The wait after the trigger only delays the end of the coroutine.
            yield return new WaitForSeconds(0.3f);
        }

        //アニメーションイベント
        void Anim_PlaySE()
        {
            // Called from the animator as an animation event to play a fixed sound effect.
            RALDATOR.Sound.SoundManager.SE.Play("se_808");
        }

        /// <summary>
        /// Stops any playing voice first so voices do not overlap, then plays the voice for the
        /// chosen character.
        /// </summary>
        void Anim_PlayVoice()
        {
            RALDATOR.Sound.SoundManager.Voice.StopAll();
            RALDATOR.Sound.SoundManager.Voice.Play(MilkHallSettings.RESULT_VOICES[_showCharaIndex]);
        }
    }
}
