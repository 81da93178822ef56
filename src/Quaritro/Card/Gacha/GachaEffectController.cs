/*
 * Drives the gacha reveal animation and exposes its progress as an observable phase. Init pushes
 * the drop list into Animator parameters and ripple colours. After that, the public Play and Skip
 * methods and the Anim_ callbacks move the phase forward while firing Animator triggers. Cards are
 * revealed one at a time through _currentCharaIndex. Each reveal first waits for the detail view's
 * SetCardData coroutine, and only in its callback does the phase become Result and the Animator
 * trigger fire. The scene controller watches phase and turns screen taps into calls here, so Init
 * must run before any other method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using UniRx;
using UnityEngine;
using RALDATOR.Sound;

namespace Quaritro.Card.Gacha
{
    [RequireComponent(typeof(Animator))]
    public class GachaEffectController : MonoBehaviour
    {
        /// <summary>
        /// States the reveal passes through. Taps and Animator callbacks move forward one step at a
        /// time, and Exit tells the scene controller to leave.
        /// </summary>
        public enum Phase
        {
            None,
            Ready,
            Start,          // 演出開始
            Result,         // キャラ演出開始
            GetView,
            ResultWait,     // キャラ演出終了直後
            Finish,         // 全演出終了
            Exit,           // 次画面へ
        }

        [SerializeField]
        private GameObject _bellView;

        [SerializeField]
        private CharaDetailView _charaDetailView;

        [SerializeField]
        private GachaPlayPartsColorController[] _ripples;

        [SerializeField]
        private TextMesh _voiceText;

        private List<CardSummaryDto> _effectCardDataList;
        private List<MClientVoice> _charaVoiceList;
        private Animator _animator;
        /// <summary>
        /// Index of the card being shown. It is -1 after Init until the first reveal, so
        /// GetCurrentCharaData returns null in that window.
        /// </summary>
        private int _currentCharaIndex;
        /// <summary>
        /// Set only when the drop list holds an SSR. Otherwise it keeps its earlier value, which is
        /// false on a fresh component.
        /// </summary>
        private bool _isSSREffect;
        private string _voiceFileName;


        /// <summary>
        /// Observed by the scene controller, which reacts to Result, Finish and Exit. Setting the
        /// same value again does not notify subscribers.
        /// </summary>
        private readonly ReactiveProperty<Phase> _phase = new ReactiveProperty<Phase>(Phase.None);
        public ReactiveProperty<Phase> phase
        {
            get { return _phase; }
        }

        /// <summary>
        /// Returns null when no card is being shown yet or the index runs past the list. Callers
        /// check for this before reading rarity.
        /// </summary>
        public CardSummaryDto GetCurrentCharaData()
        {
            if(_currentCharaIndex < 0 || _currentCharaIndex >= _effectCardDataList.Count)
            {
                return null;
            }

            return _effectCardDataList[_currentCharaIndex];
        }

        /// <summary>
        /// Must run before any Play or Skip call, because _animator and _effectCardDataList are
        /// only assigned here. It ends in Ready, which enables the first tap.
        /// </summary>
        public void Init(GachaPlayApiDto dto, bool isTurorial = false)
        {
            _effectCardDataList = dto.drop_list;
            _animator = GetComponent<Animator>();
            _animator.SetInteger("CardCount", _effectCardDataList.Count);
            _animator.SetBool("isPoint", dto.gacha.cost_type == GachaCostType.point);
            _animator.SetBool("isTutorial", isTurorial);
            // -1 makes the first PlayNextResultOrFinish or SkipToSSROrFinish start searching at
            // index 0.
            _currentCharaIndex = -1;

            //　SSR演出のランダム決定
            if(_effectCardDataList.Exists(d => d.rarity == CardRarity.SSR))
            {
                _charaVoiceList = dto.charaVoiceList;
                // Random.Range with int bounds excludes the upper bound, so this returns 0 or 1,
                // giving the SSR effect a one-in-two chance.
                _isSSREffect = UnityEngine.Random.Range(0, 2) == 0;
            }
            _animator.SetBool("isSSREffect", _isSSREffect);



            // Each card's rarity colours the ripple at the same index, in drop order.
            CardRarity[] cards = _effectCardDataList.Select(d => d.rarity).ToArray();
            SetColor(cards);
            _phase.Value = Phase.Ready;
        }

        /// <summary>
        /// Uses one ripple per card, so _ripples must have at least as many entries as the drop
        /// list.
        /// </summary>
        private void SetColor(CardRarity[] rarity)
        {
            for (int i = 0; i < rarity.Length; i++)
            {
                _ripples[i].Init(rarity[i]);
            }
        }

        /// <summary>
        /// Moves from Ready to Start. isTap lets the Animator leave its waiting state.
        /// </summary>
        public void PlayStartAnimation()
        {
            _phase.Value = Phase.Start;
            _animator.SetBool("isTap", true);
        }

        public void PlayGetViewAnimation()
        {
            _phase.Value = Phase.GetView;
            _animator.SetTrigger("GetViewTrigger");
        }

        public void PlayResultAnimation()
        {
            PlayCharaDetailAnimation(0);
        }

        /// <summary>
        /// Used when the player taps during a non-SSR card. It jumps the Animator to the end of
        /// that card's detail and sets ResultWait, so the next tap moves to the transition.
        /// </summary>
        public void SkipToFinishCurrentChara()
        {
            _phase.Value = Phase.ResultWait;
            SoundManager.SE.Play("se_708");
            _animator.SetTrigger("CharaDetailFinishTrigger");
        }

        public void PlayDetailTransitionAnimation()
        {
            _animator.SetTrigger("CharaDetailTransition");
        }

        /// <summary>
        /// After the last card this goes straight to Exit instead of Finish. For example, with 3
        /// cards and index 2, 2 + 1 &gt;= 3 gives Exit.
        /// </summary>
        public void PlayNextResultOrFinish()
        {
            if (_currentCharaIndex + 1 >= _effectCardDataList.Count)
            {
                _phase.Value = Phase.Exit;
                return;
            }
            PlayCharaDetailAnimation(_currentCharaIndex + 1);
        }

        /// <summary>
        /// Searches forward from the card after the current one for the next card of SSR or higher.
        /// For rarities [N, SSR, R, SSR] with current index 1, the search starts at 2 and picks 3.
        /// If none is found, the phase becomes Exit.
        /// </summary>
        public void SkipToSSROrFinish()
        {
            var currentIndex = -1;
            for(var i = _currentCharaIndex +1;i < _effectCardDataList.Count; i++)
            {
                if (GachaPlaySceneUtil.IsSSROrHigher(_effectCardDataList[i].rarity))
                {
                    currentIndex = i;
                    break;
                }
            }

            if (currentIndex >= 0)
            {
                PlayCharaDetailAnimation(currentIndex);
            }
            else
            {
                phase.Value = Phase.Exit;
            }
        }
        
        /// <summary>
        /// Shared by every reveal path. An index at or past the end gives Finish, which happens for
        /// example when PlayResultAnimation runs on an empty list.
        /// </summary>
        private void PlayCharaDetailAnimation(int charaIndex)
        {
            if (charaIndex >= _effectCardDataList.Count)
            {
                phase.Value = Phase.Finish;
                return;
            }

            _currentCharaIndex = charaIndex;
            var cardData = _effectCardDataList[_currentCharaIndex];
            var rarityType = cardData.rarity;

            // Only exactly SSR gets a voice line here, whereas the skip and tap logic use
            // IsSSROrHigher.
            if (rarityType == CardRarity.SSR)
            {
                var voice = GetVoice(cardData.MCard.m_chara_id);
                _voiceText.text = voice.comment;
                _voiceFileName = voice.voice_file_name;
            }
            
            // The phase turns Result only after the detail view finishes loading the card. A tap
            // before then still sees the previous phase.
            StartCoroutine(_charaDetailView.SetCardData(cardData, () =>
            {
                _phase.Value = Phase.Result;
                _animator.SetInteger("Rarity", (int)rarityType);
                // isLast is true when the shown card is the final one in the list, for example
                // index 4 of 5 cards.
                _animator.SetBool("isLast", _effectCardDataList.Count == _currentCharaIndex + 1);
                _animator.SetTrigger("CharaDetailTrigger");
            }));
        }
        
        /// <summary>
        /// Returns the first gacha voice entry for the character, or null when there is none.
        /// </summary>
        private MClientVoice GetVoice(int m_chara_id)
        {
            var list = _charaVoiceList.Where(d => d.m_chara_id == m_chara_id);
            var voice = list.FirstOrDefault();
            if (voice != null)
            {
                return voice;
            }
            return null;
        }

        /// <summary>
        /// Waits first for the clip to be assigned, then for playback to stop, and only then fires
        /// VoiceEndTrigger so the Animator can continue after the line ends.
        /// </summary>
        private IEnumerator PlayVoice()
        {
            var audio = SoundManager.Voice.Play(_voiceFileName);
            while (audio.clip == null)
            {
                yield return null;
            }

            while (audio.isPlaying)
            {
                yield return null;
            }

            _animator.SetTrigger("VoiceEndTrigger");
        }
        #region アニメーション呼び出し

        /// <summary>
        /// Hides the bell and moves into GetView once the start clip ends, the same as tapping
        /// during Start.
        /// </summary>
        public void Anim_OnEndStart()
        {
            _bellView.SetActive(false);
            PlayGetViewAnimation();
        }

        /// <summary>
        /// Runs the first reveal once the get view clip ends, the same as tapping during GetView.
        /// </summary>
        private void Anim_OnEndGetView()
        {
            PlayResultAnimation();
        }

        /// <summary>
        /// Clears the rarity and any pending finish trigger left over from the previous card so the
        /// next card's detail state is not entered or skipped by stale values.
        /// </summary>
        public void Anim_OnEndDetailTransition()
        {
            _animator.SetInteger("Rarity", 0);
            _animator.ResetTrigger("CharaDetailFinishTrigger");
            
            PlayNextResultOrFinish();
        }

        /// <summary>
        /// Resetting CharaDetailTrigger stops a leftover trigger from replaying the detail.
        /// ResultWait then lets the next tap start the transition.
        /// </summary>
        private void Anim_OnEndCharaDetail()
        {
            _animator.ResetTrigger("CharaDetailTrigger");
            _phase.Value = Phase.ResultWait;
        }

        /// <summary>
        /// The clip passes only the suffix. For example, "703" plays se_703.
        /// </summary>
        private void Anim_SE(string soundId)
        {
            SoundManager.SE.Play(string.Format("se_{0}", soundId));
        }

        private void Anim_Voice()
        {
            StartCoroutine(PlayVoice());
        }

        #endregion
    }
}
