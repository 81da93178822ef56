/*
 * Drives the clickable layer of a map screen: talk buttons report a position id and move buttons
 * report a map type, through the callbacks given to Init. Both kinds share one 0.3-second lock, so
 * a quick burst of taps is acted on once. SetData shows only the talk buttons whose ids appear in
 * the position data, and SetInputEnabled hides or restores them. SetFocus zooms and pans the
 * parent transform onto one talk point and saves the parent's prior scale and position;
 * RewindFocus restores those, while ResetFocus returns to unit scale at the origin.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UI;
using RALDATOR.Sound;

namespace Quaritro.MilkHall
{
    [RequireComponent(typeof(RectTransform))]
    public class MapUIController : MonoBehaviour
    {
        /// <summary>
        /// Each entry ties a button to a talk position id and a focus point; SetData and
        /// SetInputEnabled act on these buttons, and SetFocus looks entries up by id.
        /// </summary>
        [SerializeField] private TalkInfo[] _talkInfos;
        [SerializeField] private MoveInfo[] _moveMapInfos;

        private bool _focused = false;
        private Vector3 _prevScale; //focus前のscale
        private Vector3 _prevPosition; //focus前のposition
        private Action<MapType> _onMoveMap;
        private Action<int> _onStartTalk;
        /// <summary>
        /// Shared by talk and move buttons: set on any accepted press and cleared 0.3 s later or by
        /// SetData, so a second press on any button inside that window is ignored.
        /// </summary>
        private bool _buttonPressedFlag;

        private void Awake()
        {
            // The listeners read the callback fields at click time, so Init may run after Awake;
            // before Init a talk press still plays its sound and sets the lock but calls nothing.
            foreach (var info in _talkInfos)
            {
                info.button.onClick.AddListener(() =>
                {
                    if (_buttonPressedFlag)
                    {
                        return;
                    }

                    SoundManager.SE.Play("se_501");
                    _onStartTalk?.Invoke(info.talkPositionId);
                    _buttonPressedFlag = true;
                    // AddTo disposes the timer along with this component, so the reset never runs
                    // against a destroyed object.
                    Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
                    {
                        _buttonPressedFlag = false;
                    }).AddTo(this);
                });
            }

            foreach (var info in _moveMapInfos)
            {
                info.button.onClick.AddListener(() =>
                {
                    // Unlike a talk button, a move press before Init is dropped entirely, with no
                    // sound and no lock.
                    if (_onMoveMap == null)
                    {
                        return;
                    }

                    if (_buttonPressedFlag)
                    {
                        return;
                    }

                    SoundManager.SE.Play("se_502");
                    _onMoveMap.Invoke(info.mapType);
                    _buttonPressedFlag = true;
                    Observable.Timer(TimeSpan.FromSeconds(0.3f)).Subscribe(_ =>
                    {
                        _buttonPressedFlag = false;
                    }).AddTo(this);
                });
            }
        }

        public void Init(Action<int> onStartTalk, Action<MapType> onMoveMap)
        {
            _onStartTalk = onStartTalk;
            _onMoveMap = onMoveMap;
        }

        public void SetData(CharaPositionData positionData)
        {
            // Clears a lock left over from a press made just before the new data arrived, so the
            // buttons respond at once.
            _buttonPressedFlag = false;
            var enableTalkPositionIds = new System.Collections.Generic.List<int>();
            if (positionData.talkPositionIdToPairTalkDataMap != null && positionData.talkPositionIdToPairTalkDataMap.Count > 0)
            {
                // Keys are strings; int.Parse throws FormatException on any key that is not a
                // plain integer.
                enableTalkPositionIds.AddRange(positionData.talkPositionIdToPairTalkDataMap.Keys.Select(int.Parse));
            }

            // Ids from both maps are merged, and a duplicate id costs nothing. Ids found only in
            // the single-talk list read by TalkController enable no button here.
            if (positionData.talkPositionIdToSpecificTalkDataMap != null && positionData.talkPositionIdToSpecificTalkDataMap.Count > 0)
            {
                enableTalkPositionIds.AddRange(positionData.talkPositionIdToSpecificTalkDataMap.Keys.Select(int.Parse));
            }

            foreach (var info in _talkInfos)
            {
                // A button whose id is in neither map is hidden by deactivating its GameObject.
                info.button.gameObject.SetActive(enableTalkPositionIds.Contains(info.talkPositionId));
            }
        }

        public void SetInputEnabled(bool enabled)
        {
            foreach (var info in _talkInfos)
            {
                // Scaling to zero hides the button while its GameObject stays active, so the
                // visibility chosen by SetData is left untouched.
                info.button.interactable = enabled;
                info.button.transform.localScale = enabled
                    ? Vector3.one
                    : Vector3.zero;
            }
        }

        public IEnumerator SetFocus(int positionId, float duration = 0.5f)
        {
            // Array.Find returns the first entry with this id, or null when there is none.
            var targetTalkInfo = System.Array.Find(_talkInfos, info => info.talkPositionId == positionId);
            if (targetTalkInfo == null)
            {
                Debug.LogError($"no position ID found : {positionId}");
                yield break;
            }

            //記憶
            _prevScale = transform.parent.localScale;
            // These values are saved on every call, so a second SetFocus before RewindFocus
            // replaces the pre-zoom values with already-zoomed ones.
            _prevPosition = transform.parent.localPosition;

            // Zoom factor; the clamps below divide the half-size by it so that the zoomed view
            // stays inside the rect.
            var focusScale = 2f;
            var targetPosition = targetTalkInfo.focusPoint.localPosition;
            var rect = GetComponent<RectTransform>().rect;
            // Example: a rect width of 1000 gives the range ±250, so a focus x of 400 becomes 250.
            // The parent then moves to -500, and the right edge (500, scaled to 1000) lands back
            // at 500, where it was before the zoom.
            var focusX = Mathf.Clamp(targetPosition.x, -0.5f * rect.width / focusScale, 0.5f * rect.width / focusScale);
            var focusY = Mathf.Clamp(targetPosition.y, -0.5f * rect.height / focusScale, 0.5f * rect.height / focusScale);

            // Scale and move start together with the same duration and ease; only the move is
            // awaited, and that wait covers both.
            transform.parent
                .DOScale(new Vector3(focusScale, focusScale, 1), duration)
                .SetEase(Ease.InSine);

            // Negating and scaling the clamped point brings it to the parent's origin (-2 × 250 =
            // -500 in the example); z is set to 1.
            yield return transform.parent
                .DOLocalMove(new Vector3(-1f * focusScale * focusX, -1f * focusScale * focusY, 1), duration)
                .SetEase(Ease.InSine).WaitForCompletion();

            yield return new WaitForSeconds(0.1f);
        }

        public IEnumerator RewindFocus(float duration = 0.3f)
        {
            // Restores the values saved by the latest SetFocus; before any SetFocus they are zero
            // vectors, so the parent would shrink to nothing.
            transform.parent
                .DOScale(_prevScale, duration)
                .SetEase(Ease.OutQuad);

            yield return transform.parent
                .DOLocalMove(_prevPosition, duration)
                .SetEase(Ease.OutQuad).WaitForCompletion();

            yield return new WaitForSeconds(0.1f);
        }

        public IEnumerator ResetFocus(float duration = 0.3f)
        {
            // Unlike RewindFocus, this goes to unit scale at the origin no matter where the parent
            // was before focusing.
            transform.parent
                .DOScale(Vector3.one, duration)
                .SetEase(Ease.OutQuad);

            yield return transform.parent
                .DOLocalMove(Vector3.zero, duration)
                .SetEase(Ease.OutQuad).WaitForCompletion();

            yield return new WaitForSeconds(0.1f);
        }

        [Serializable]
        public class TalkInfo
        {
            public Button button;
            public Transform focusPoint; //見せたい地点
            public int talkPositionId;
        }

        [Serializable]
        public class MoveInfo
        {
            public Button button;
            public MapType mapType;
        }
    }
}
