/*
 * Detects a quick swipe over this UI element and raises onFlick with its direction. OnPointerDown
 * records the pointer position and time. OnPointerUp runs CheckFlick at once, or, if the touch or
 * mouse is still reported as held, waits for the first frame where it is not. CheckFlick fires
 * only while _flicking is set, within _maxFlickInterval seconds, and past a pixel threshold
 * computed in Awake from the screen's shorter side. Turning interactable off cancels a pending
 * flick.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using UniRx.Triggers;

namespace RALDATOR.UI
{
    public class FlickInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		[SerializeField]
        bool _interactable = true;
		
		/// <summary>
		/// _flickDistance is a fraction of half the screen's shorter side, not a pixel count.
		/// </summary>
		[SerializeField, Range(0f, 1f)]
        float _flickDistance = 0.02f;
		
		[SerializeField]
        float _maxFlickInterval = 0.3f;
		
		[SerializeField]
        FlickEvent _onFlick = new FlickEvent();


        [System.Serializable]
        public class FlickEvent : UnityEngine.Events.UnityEvent<Direction>
        {
        }

        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        bool _flicking = false;
        Vector3 _touchStartPos = Vector3.zero;
        float _beginDragTime = 0f;
        float _minFlickDistancePixel;

        void Awake()
        {
            // 画面の短辺基準で計算する
            int baseReferenceLength = Mathf.Min(Screen.width, Screen.height);
            // E.g. on a 1920x1080 screen with the default 0.02: 0.02 * 1080 * 0.5 = 10.8 pixels of
            // movement are needed. The value is computed once here, so a later resolution change
            // does not alter it.
            _minFlickDistancePixel = _flickDistance * baseReferenceLength * 0.5f;
        }

        public FlickEvent onFlick
        {
            get { return _onFlick; }
        }

        //インタラクト可能かどうか
        public bool interactable
        {
            get
            {
                return _interactable;
            }
            set
            {
                _interactable = value;
                if (!value)
                {
                    // Clearing _flicking makes a CheckFlick that is still waiting for a later
                    // frame return without raising an event.
                    CancelFlick();
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (!_interactable) return;

            _flicking = true;
            // The start is read from Input.mousePosition, the same source CheckFlick reads at the
            // end, so both ends of the swipe use one coordinate space.
            _touchStartPos = Input.mousePosition;
            _beginDragTime = Time.realtimeSinceStartup;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (!_interactable) return;

            TouchOrMousePhase pointerPhase = TouchOrMouseInput.GetPhase();
            if (pointerPhase == TouchOrMousePhase.Moved || pointerPhase == TouchOrMousePhase.Stationary)
            {
                // First ends the subscription after its first matching frame, and AddTo ties it to
                // this component so it is disposed if the object is destroyed before then.
                this.UpdateAsObservable()
                .First(_ =>
                {
                    TouchOrMousePhase phase = TouchOrMouseInput.GetPhase();
                    return phase != TouchOrMousePhase.Moved && phase != TouchOrMousePhase.Stationary;
                })
                .Subscribe(_ => {
                    CheckFlick();
                })
                .AddTo(this);
            }
            else
            {
                CheckFlick();
            }
        }

        void CheckFlick()
        {
            if (!_interactable) return;

            if (!IsFlicking()) return;

            //フリック秒
            if (Time.realtimeSinceStartup - _beginDragTime > _maxFlickInterval)
            {
                return;
            }

            //フリック軌道
            Vector3 end = Input.mousePosition;
            var xDiff = end.x - _touchStartPos.x;
            var yDiff = end.y - _touchStartPos.y;

            // The dominant axis decides the direction; when both differences have the same
            // magnitude neither branch runs and no event is raised, but the flick still ends.
            if (Mathf.Abs(yDiff) < Mathf.Abs(xDiff))
            {
                if (xDiff > _minFlickDistancePixel)
                {
                    _onFlick.Invoke(Direction.Right);
                }
                else if (xDiff < -1f * _minFlickDistancePixel)
                {
                    _onFlick.Invoke(Direction.Left);
                }
            }
            else if (Mathf.Abs(xDiff) < Mathf.Abs(yDiff))
            {
                if (yDiff > _minFlickDistancePixel)
               {
                    _onFlick.Invoke(Direction.Up);
                }
                else if (yDiff < -1f * _minFlickDistancePixel)
               {
                    _onFlick.Invoke(Direction.Down);
                }
            }
            // Reached after either axis check, whether or not an event fired, so one press yields
            // at most one flick.
            _flicking = false;
        }

        public void CancelFlick()
        {
            _flicking = false;
        }

        public bool IsFlicking()
        {
            return _flicking;
        }
    }
}
