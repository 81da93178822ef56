/*
 * Plays character dialogue balloons over the current map in three ways: an automatic loop over
 * random single-talk positions, taps on free tap areas, and modal talks started by StartModalTalk.
 * All three run through PlayTalkCoroutine. It places one balloon per script line above the
 * character's spot on MapController's current 2D map, sets the face and plays the voice. It then
 * moves on after 3 seconds, or, for a modal talk, on one tap of the blocker button. The modal path
 * also hides the HUD, locks map input, zooms onto the position and then reports the finished
 * script. Init must run first, because every path reads the map controller and data holder it
 * stores.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using RALDATOR.UI;
using UniRx;
using RALDATOR.Sound;
using Random = UnityEngine.Random;

namespace Quaritro.MilkHall
{
    public class TalkController : MonoBehaviour
    {
        /// <summary>
        /// Parent of every balloon instance; its child count is the free-talk loop's test for
        /// whether anything is on screen, and DestroyBalloons empties it.
        /// </summary>
        [SerializeField] private Transform _balloonContainer;
        [SerializeField] private TalkBalloon _balloonLeft;
        [SerializeField] private TalkBalloon _balloonRight;
        [SerializeField] private TalkBalloon _balloonCenter;
        [SerializeField] private TalkBalloon _balloonBottomLeft;
        [SerializeField] private TalkBalloon _balloonBottomRight;
        [SerializeField] private TalkBalloon _balloonBottomCenter;
        /// <summary>
        /// Active only during StartModalTalk: its clicks advance modal lines, and the free-talk
        /// loop waits while it is active.
        /// </summary>
        [SerializeField] private Button _talkTapBlocker;
        [SerializeField] private CanvasGroup _headerGroup;
        [SerializeField] private CanvasGroup _navigationGroup;
        /// <summary>
        /// Each entry maps a collider to a talk position id; Awake wires a click handler onto each
        /// one.
        /// </summary>
        [SerializeField] private FreeTapAreaInfo[] _freeTapAreaInfoList;

        [Serializable]
        struct FreeTapAreaInfo
        {
            public GraphicCollider collider;
            public int talkPositionId;
        }

        private MapController _mapController;
        private CharaPositionDataHolder _charaPositionDataHolder;
        private Coroutine _playingFreeTalkCoroutine;
        /// <summary>
        /// -1 means no automatic talk is running; otherwise, taps on this position are ignored so
        /// that the same talk does not start twice.
        /// </summary>
        private int _currentAutoTalkPositionId = -1;
        /// <summary>
        /// Exposed through autoTalkEnabled; while it is false the loop pauses before its next pick,
        /// but a talk already playing runs to its end.
        /// </summary>
        private bool _autoTalkEnabled = true;
        /// <summary>
        /// Used only by modal talks: it holds at most one balloon per character id, so each balloon
        /// stays up until that character speaks again or the talk ends. Entries can point at
        /// balloons destroyed by DestroyBalloons, which is why readers test them for Unity null.
        /// </summary>
        private Dictionary<int, TalkBalloon> _charaIdToBalloonMap = new Dictionary<int, TalkBalloon>();

        public bool autoTalkEnabled
        {
            get => _autoTalkEnabled;
            set => _autoTalkEnabled = value;
        }
        
        //触れるやつ
        private void Awake()
        {
            // The lookup happens at tap time, so Init must have set the holder before any tap; a
            // position with no talk data gives no sound and no talk.
            foreach (var info in _freeTapAreaInfoList)
            {
                info.collider.AddEventListener(EventTriggerType.PointerClick, _ =>
                {
                    var talkData = _charaPositionDataHolder.GetTalkSequenceData(info.talkPositionId);
                    if (talkData == null)
                    {
                        return;
                    }

                    SoundManager.SE.Play("se_501");
                    // The sound still plays when the tap is then ignored because this position is
                    // already auto-talking.
                    if (info.talkPositionId == _currentAutoTalkPositionId)
                    {
                        return;
                    }

                    // The map is read at tap time, so the talk plays on the map shown at that
                    // moment.
                    var currentMap2D = _mapController.currentMap2D;
                    var currentMapUI = _mapController.currentMapUI;
                    StartCoroutine(PlayTapTalkCoroutine(currentMap2D, currentMapUI, talkData, info));
                });
            }
        }

        public void Init(MapController mapController, CharaPositionDataHolder charaPositionDataHolder, bool playFreeTalk)
        {
            _mapController = mapController;
            _charaPositionDataHolder = charaPositionDataHolder;
            DestroyBalloons();
            if (_playingFreeTalkCoroutine != null)
            {
                // Stopping the loop mid-talk would leave _currentAutoTalkPositionId set, hence the
                // reset to -1 so that taps on that position work again.
                StopCoroutine(_playingFreeTalkCoroutine);
                _playingFreeTalkCoroutine = null;
                _currentAutoTalkPositionId = -1;
            }

            if (playFreeTalk)
            {
                // The new loop begins with its own 3-second delay; passing false leaves no
                // automatic talk until the next Init.
                _playingFreeTalkCoroutine = StartCoroutine(PlayFreeTalk());
            }
        }

        public void DestroyBalloons()
        {
            // Destroys every child of the container, modal or not, but leaves the
            // _charaIdToBalloonMap entries in place; those then read as null, and the checks in
            // PlayTalkCoroutine rely on that.
            foreach (Transform child in _balloonContainer)
            {
                Destroy(child.gameObject);
            }
        }

        public IEnumerator StartModalTalk(int positionId)
        {
            // Clears free and tap balloons so that only the modal talk shows; a non-modal line
            // still waiting will find its balloon already destroyed.
            DestroyBalloons();

            var currentMap2D = _mapController.currentMap2D;
            var currentMapUI = _mapController.currentMapUI;

            //HUD退場
            _headerGroup.DOFade(0f, 0.25f);
            _navigationGroup.DOFade(0f, 0.25f);

            //入力ブロック
            _mapController.LockInput();
            // Activating the blocker also pauses the free-talk loop before its next round, and its
            // clicks become the modal advance signal.
            _talkTapBlocker.gameObject.SetActive(true);

            //演出
            yield return currentMapUI.SetFocus(positionId);
            // Runs modal: each line waits for one blocker click, and balloons persist per
            // character until the talk ends.
            yield return PlayTalkCoroutine(currentMap2D, currentMapUI, positionId, true);
            // Uses ResetFocus, not RewindFocus, so the map returns to unit scale at the origin
            // whatever its zoom was before.
            yield return currentMapUI.ResetFocus();

            //入力ブロック解除
            _talkTapBlocker.gameObject.SetActive(false);
            _mapController.UnlockInput();

            //hud戻り
            _headerGroup.DOFade(1f, 0.25f);
            _navigationGroup.DOFade(1f, 0.25f);

            // A zero id is treated as no script: the talk has played, but nothing is posted.
            var scriptId = _charaPositionDataHolder.GetScriptId(positionId);
            if (scriptId == 0)
            {
                yield break;
            }

            var api = new MilkHallFinishTalkApi();
            api.AddPostParameter(new { m_script_id = scriptId });
            // The coroutine ends only after the request completes, so callers yielding on
            // StartModalTalk also wait for it.
            yield return api.ConnectAndWait<MilkHallTopDto>(null);
        }

        private IEnumerator PlayFreeTalk()
        {
            // Initial delay before the first automatic talk after Init.
            yield return new WaitForSeconds(3f);
            while (true)
            {
                // Both waits are checked each round, so a modal talk or a false autoTalkEnabled
                // pauses the loop before the next pick.
                yield return new WaitWhile(() => _talkTapBlocker.gameObject.activeSelf);
                yield return new WaitUntil(() => _autoTalkEnabled);

                var talkDataMap = _charaPositionDataHolder.charaPositionData.talkPositionIdToSingleTalkDataList;
                // The map is re-read each round; with no single-talk data the loop ends for good,
                // and only another Init restarts it.
                if (talkDataMap == null || talkDataMap.Count == 0)
                {
                    yield break;
                }

                var currentMap2D = _mapController.currentMap2D;
                var currentMapUI = _mapController.currentMapUI;

                // Integer Random.Range excludes its upper bound, so with 3 entries rand is 0, 1 or
                // 2. ElementAt walks the dictionary in its enumeration order.
                var rand = Random.Range(0, talkDataMap.Count);
                var element = talkDataMap.ElementAt(rand);
                // Keys are strings; a non-integer key throws here, which stops the loop.
                int positionId = int.Parse(element.Key);

                // A position with no spot on the current map is retried after 0.3 s with a fresh
                // random pick, instead of the full 1 to 4 second pause.
                var index = System.Array.FindIndex(currentMap2D.spots, spot => spot.talkPositionId == positionId);
                if (index == -1) //画面内にいない
                {
                    yield return new WaitForSeconds(0.3f);
                    continue;
                }

                //しゃべってないと思われる時実行
                if (_balloonContainer.transform.childCount == 0)
                {
                    // Marks the position so that taps on it are ignored until this talk finishes.
                    _currentAutoTalkPositionId = positionId;
                    yield return PlayTalkCoroutine(currentMap2D, currentMapUI, positionId, false);
                    _currentAutoTalkPositionId = -1;
                }

                // Float Random.Range gives a pause of 1 to 4 seconds; the pause is also taken when
                // the talk was skipped because balloons were showing.
                yield return new WaitForSeconds(Random.Range(1f, 4f));
            }
        }

        private IEnumerator PlayTapTalkCoroutine(
            Map2DController currentMap2D, 
            MapUIController currentMapUI,
            List<TalkSequenceData> talkData, 
            FreeTapAreaInfo info)
        {
            // Disabling the tapped area blocks repeat taps on it while its talk plays; info is a
            // struct copy, but it holds the same collider reference.
            info.collider.gameObject.SetActive(false);
            yield return PlayTalkCoroutine(currentMap2D, currentMapUI, talkData, false);
            info.collider.gameObject.SetActive(true);
        }
        
        private IEnumerator PlayTalkCoroutine(Map2DController currentMap2D, MapUIController currentMapUI, List<TalkSequenceData> talkData, bool isModal)
        {
            // A modal talk starts by destroying balloons kept from an earlier modal talk; entries
            // that are already destroyed are skipped.
            if (isModal && _charaIdToBalloonMap.Count > 0)
            {
                foreach (var oldBalloon in _charaIdToBalloonMap.Values)
                {
                    if (oldBalloon != null)
                    {
                        Destroy(oldBalloon.gameObject);
                    }
                }

                _charaIdToBalloonMap.Clear();
            }

            foreach (var data in talkData)
            {
                // Lines whose character has no spot on the current map are skipped with no wait.
                CharaSpot targetSpot = System.Array.Find(currentMap2D.spots, spot => spot.charaId == data.m_chara_id);
                if (targetSpot == null)
                {
                    continue;
                }

                if (isModal)
                {
                    TalkBalloon prevBalloon;
                    // Only one modal balloon per character: the previous one is hidden, given 0.2
                    // s to match Hide's fade, and then destroyed before the new one appears.
                    _charaIdToBalloonMap.TryGetValue(data.m_chara_id, out prevBalloon);
                    if (prevBalloon != null)
                    {
                        _charaIdToBalloonMap.Remove(data.m_chara_id);
                        prevBalloon.Hide();
                        yield return new WaitForSeconds(0.2f);
                        Destroy(prevBalloon.gameObject);
                    }
                }

                var balloon = CreateBalloon(targetSpot);
                if (balloon == null)
                {
                    continue;
                }

                if (isModal)
                {
                    // Assigned through the indexer, so the newest balloon is the one that persists
                    // for this character.
                    _charaIdToBalloonMap[data.m_chara_id] = balloon;
                }

                // ScriptDataLoader splits scripts on newlines, so line breaks inside a message are
                // stored as a backslash followed by n and are turned back into newlines here.
                balloon.SetMessage(data.message.Replace("\\n", "\n"));
                balloon.Show();
                if (targetSpot.spotType != CharaSpotType.Specific) //特殊キャラ演出は固定なのでここではしない
                {
                    // face_id is cast directly to FaceType, so script values must match that
                    // enum's numbering.
                    targetSpot.PlayAnimation(CharaSDController.BodyType.None, (CharaSDController.FaceType)data.face_id);
                }

                //voice
                if (!string.IsNullOrEmpty(data.voice_file_name))
                {
                    // Stopping first keeps only the newest line's voice playing; a line without a
                    // voice leaves any earlier voice running.
                    SoundManager.Voice.StopAll();
                    SoundManager.Voice.Play(data.voice_file_name);
                }

                //wait
                if (isModal) //modal：タップで先送り
                {
                    // First() completes on the next click of the blocker, so each modal line needs
                    // exactly one tap; this only ends while the blocker is active, as
                    // StartModalTalk ensures.
                    yield return _talkTapBlocker.OnClickAsObservable().First().ToYieldInstruction();
                }
                else //非modal：自動先送り
                {
                    // Non-modal lines advance after a fixed 3 seconds.
                    yield return new WaitForSeconds(3f);
                }

                if (!isModal)
                {
                    // Non-modal balloons go line by line: the spot returns to its initial
                    // animation, and the balloon hides and is destroyed 0.3 s later.
                    targetSpot.PlayInitialAnimation();
                    // The null checks cover balloons destroyed during the wait by DestroyBalloons
                    // from Init or StartModalTalk.
                    if (balloon != null)
                    {
                        balloon.Hide();
                    }

                    yield return new WaitForSeconds(0.3f);
                    if (balloon != null)
                    {
                        Destroy(balloon.gameObject);
                    }
                }
            }

            // After the last modal line, characters that still have balloons reset their animation
            // and all those balloons hide together, then are destroyed 0.3 s later. The map keeps
            // these destroyed entries until the next modal talk clears them.
            if (isModal && _charaIdToBalloonMap.Count > 0)
            {
                // Every spot is checked against the map's keys, so a character with several spots
                // has each one reset.
                var spots = currentMap2D.spots.Where(spot => _charaIdToBalloonMap.Keys.Contains(spot.charaId));
                foreach (var spot in spots)
                {
                    spot.PlayInitialAnimation();
                }

                foreach (var remainingBalloon in _charaIdToBalloonMap.Values)
                {
                    if (remainingBalloon != null)
                    {
                        remainingBalloon.Hide();
                    }
                }

                yield return new WaitForSeconds(0.3f);
                foreach (var remainingBalloon in _charaIdToBalloonMap.Values)
                {
                    if (remainingBalloon != null)
                    {
                        Destroy(remainingBalloon.gameObject);
                    }
                }
            }
        }

        private IEnumerator PlayTalkCoroutine(Map2DController currentMap2D, MapUIController currentMapUI, int positionId, bool isModal)
        {
            // A missing sequence logs an error and plays nothing; in StartModalTalk the focus is
            // still reset and the finish may still be reported.
            var talkData = _charaPositionDataHolder.GetTalkSequenceData(positionId);
            if (talkData == null)
            {
                Debug.LogError($"TalkData not found : positionId:{positionId}");
                yield break;
            }
            yield return PlayTalkCoroutine(currentMap2D, currentMapUI, talkData, isModal);
        }

        private TalkBalloon CreateBalloon(CharaSpot targetSpot)
        {
            //準備
            var prefab = _balloonCenter;
            // These starting values mean that any balloonPosition the switch does not handle gets
            // the center balloon with no lift.
            var adjustmentHeight = 0f;
            // Sitting characters get their upper balloons 10 units lower than standing ones (120
            // against 130).
            var sitting = targetSpot.poseType == CharaSDController.PoseType.Sit;
            switch (targetSpot.balloonPosition)
            {
                case BalloonPositionType.Left:
                    prefab = _balloonLeft;
                    adjustmentHeight = sitting
                        ? 120f
                        : 130f;
                    break;
                case BalloonPositionType.Right:
                    prefab = _balloonRight;
                    adjustmentHeight = sitting
                        ? 120f
                        : 130f;
                    break;
                case BalloonPositionType.Center:
                    prefab = _balloonCenter;
                    adjustmentHeight = sitting
                        ? 120f
                        : 130f;
                    break;
                case BalloonPositionType.BottomLeft:
                    prefab = _balloonBottomLeft;
                    // Bottom balloons sit only 20 above the spot, whatever the pose.
                    adjustmentHeight = 20f;
                    break;
                case BalloonPositionType.BottomRight:
                    prefab = _balloonBottomRight;
                    adjustmentHeight = 20f;
                    break;
                case BalloonPositionType.BottomCenter:
                    prefab = _balloonBottomCenter;
                    adjustmentHeight = 20f;
                    break;
            }

            //生成
            var instance = Instantiate(prefab, _balloonContainer);
            // The spot's local coordinates are multiplied by 100 and then lifted by the chosen
            // height. Example: a standing Left spot at (1.5, -2, 0) gives (150, -70, 0).
            var position = targetSpot.transform.localPosition * 100f + new Vector3(0, adjustmentHeight, 0);
            instance.transform.localPosition = position;
            return instance;
        }
    }
}
