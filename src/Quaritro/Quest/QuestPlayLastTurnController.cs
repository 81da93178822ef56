/*
 * Plays the last-turn bonus cut-in. RegisterInfo must run first. It stores the bonus detail and,
 * except for the with type, derives two story image names from the effect file prefix and queues
 * them and the sound effects for download. Init, a coroutine, then loads the images, wires the
 * skip button and, when the last turn is starting, plays at once or after the given encounter
 * coroutine. Playback starts by setting the animator's LastBonusType integer. The skip button,
 * Skip and Anim_OnEnd all end in OnFinishPlay, which invokes the callback given to Init.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using Quaritro.Model;

namespace Quaritro.Quest
{
    public class QuestPlayLastTurnController : MonoBehaviour
    {
        [SerializeField] SpriteRenderer _bg;
        [SerializeField] SpriteRenderer _enemy;
        [SerializeField] SpriteRenderer _chara01;
        [SerializeField] SpriteRenderer _chara02;
        [SerializeField] TextMesh _comment;
        [SerializeField] Animator _animator;
        [SerializeField] Button _skipButton;
        [SerializeField] GameObject _blockCollider;
        [SerializeField] GameObject _camera2dMain;
        [SerializeField] Image _whiteOut;
        [SerializeField] UberUnlitUIAlphaMask _uberAlphaMask;

        Action _onFinish;
        readonly string[] _seFileList = {
            "se_307",
            "se_309",
            "se_311",
            "se_313",
            "se_314",
            "se_315",
            "se_315_onryoa",
            "se_315_onryob",
            "se_808"
        };
        LastBonusInfoDetail _info;
        LastBonusType _type; 
        bool _isLastTurnStart;

        string fileBefore = string.Empty;
        string fileAfter = string.Empty;

        public IEnumerator Init(MCard MCard, string bg_file_name, bool isLastTurnStart, Action onFinish, Func<IEnumerator> fesEncount)
        {
            _isLastTurnStart = isLastTurnStart;
            var id = 1;
            // Switches on the type stored by RegisterInfo, so that call must come first; the
            // special case reads _info directly.
            switch(_type)
            {
                case LastBonusType.normal:
                break;
                case LastBonusType.special:
                _comment.text = _info.effect_comment;
                break;
                case LastBonusType.with:
                id = MCard.m_chara_id;
                SetComment(_type, id);
                TextureLoader.CardFull.Load(new CardFullLoadInfo(MCard.m_card_id, false), _chara01);
                Card.CardFullLayoutUtil.SetLayout2DRoot(MCard.m_card_id, false, _chara01.transform, 
                    Card.CardFullLayoutUtil.LayoutType.Body, Card.CardFullLayoutUtil.FaceScaleType.Adjust);
                break;
            }
            // fileAfter is only set for the normal and special types. The before image goes on the
            // enemy for normal and on the first character for special, and the after image always
            // goes on the second character.
            if (!string.IsNullOrEmpty(fileAfter)) {
                var target = _type == LastBonusType.normal ?  _enemy : _chara01;
                TextureLoader.Story.Load(fileBefore, target);
                TextureLoader.Story.Load(fileAfter, _chara02);
            }
            TextureLoader.Bg.Load(bg_file_name, _bg);
            _onFinish = onFinish;
            // Clearing old listeners stops repeated Init calls from firing the finish callback
            // several times per click.
            _skipButton.onClick.RemoveAllListeners();
            _skipButton.onClick.AddListener (() => {
                OnFinishPlay();
            });
            // When the last turn is not starting, Init only loads and wires, and Play or
            // PlayImmedite must be called later. With an encounter coroutine, the cut-in is
            // prepared, the coroutine runs to completion, and only then does the animation start.
            if (_isLastTurnStart) {
                if (fesEncount != null) {
                    PreparePlay();
                    yield return fesEncount();
                    _animator.SetInteger ("LastBonusType", (int)_type);
                }else{
                    PlayImmedite();
                }
            }
        }

        void SetComment(LastBonusType type, int id) {
            // Example: type with and character id 12 give the key quest_last_turn_with_comment_12.
            _comment.text = ExternalTextController.Instance.GetText($"quest_last_turn_{type.ToString()}_comment_{id}");
        }

        public void RegisterInfo(LastBonusInfoDetail info)
        {
            _info = info;
            _type = info.type;
            if (_type == LastBonusType.with) {
                return;
            }

            // Example: prefix P gives Pzb.png and then Pab.png for normal, and Pab.png and then
            // Pcb.png for special.
            var format = info.effect_file_name + "{0}b.png";
            switch(_type)
            {
                case LastBonusType.normal:
                fileBefore = string.Format(format, "z");
                fileAfter = string.Format(format, "a");
                break;
                case LastBonusType.special:
                _comment.text = info.effect_comment;
                fileBefore = string.Format(format, "a");
                fileAfter =  string.Format(format, "c");
                break;
            }
            TextureLoader.Story.RegisterDownloadInfo(fileBefore, ResourceDownloader.QueueType.Default);
            TextureLoader.Story.RegisterDownloadInfo(fileAfter, ResourceDownloader.QueueType.Default);
            foreach(var file in _seFileList){
                AudioClipLoader.SE.RegisterDownloadInfo(file, ResourceDownloader.QueueType.Default);
            }
        }

        public void Play()
        {
            PreparePlay();
            // The mask threshold and the white fade run together over 0.7 seconds, and the
            // animator starts only once the sequence completes.
            DOTween.Sequence().Append(
                DOTween.To(() => _uberAlphaMask.alphaMaskThreshold, value => _uberAlphaMask.alphaMaskThreshold = value, 0f, 0.7f)
                    .SetEase(Ease.InQuart)
            ).Join(
                _whiteOut.DOFade(0.8f, 0.7f).SetEase(Ease.InCubic)
            ).OnComplete(() => {
                _animator.SetInteger ("LastBonusType", (int)_type);
            }).Play();
        }

        public void PlayImmedite()
        {            
            PreparePlay();
            _animator.SetInteger ("LastBonusType", (int)_type);
        }

        public void PreparePlay()
        {
            // Otherwise the current threshold is kept, which lets Play's tween animate it down to
            // zero.
            if (_isLastTurnStart) {
                _uberAlphaMask.alphaMaskThreshold = 0f;
            }
            _bg.gameObject.SetActive(true);
            _blockCollider.SetActive(true);
            _skipButton.gameObject.SetActive(true);
            _camera2dMain.SetActive(false);
        }

        public void OnFinishPlay()
        {
            if (_onFinish != null) {
                _onFinish();
            }
        }

        public void Skip()
        {
            OnFinishPlay();
        }

        public void Anim_OnEnd() {
            OnFinishPlay();
        }

        public void Anim_SkipButton_Off() {
            _skipButton.gameObject.SetActive(false);
        }

        void Anim_BGM(int bgmId)
        {
            // The id is zero-padded to two digits, so 5 plays bgm05.
            SoundManager.BGM.Play($"bgm{bgmId:D2}", 1f);
        }

        void Anim_SE(string soundId)
        {
            // The event string gets the se_ prefix, so 307 plays se_307, one of the files queued
            // in RegisterInfo.
            SoundManager.SE.Play($"se_{soundId}", 0f);
        }
    }
}
