/*
 * Button that tells a click from a long press. OnPointerDown with the left button starts timing.
 * Update raises onLongTap once the press has lasted _longTapInterval, and cancels the check if the
 * button itself moves more than _resetLongTapDistance. OnPointerClick raises onClick only for a
 * press released before the interval. Both firing and cancelling reset _pointerDownTime to 0,
 * which suppresses the click that follows the press.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    public class LongTapButton : UnityEngine.UI.Button
    {
        [SerializeField]
        private float _longTapInterval = 0.5f;
        
        /// <summary>
        /// Measured as movement of this button's transform in world units, not of the pointer, so
        /// the button being moved under a held pointer cancels the long tap.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float _resetLongTapDistance = 0.05f;
        
        [SerializeField]
        private UnityEngine.Events.UnityEvent _onLongTap = new UnityEngine.Events.UnityEvent();

        private float _pointerDownTime;
        private bool _checkingLongTap;
        private Vector3 _pressedPosition;

        public UnityEngine.Events.UnityEvent onLongTap
        {
            get { return _onLongTap; }
        }

        private void Update()
        {
            // Becoming inactive or non-interactable during a press drops both the long tap and the
            // pending click.
            if (!IsActiveAndInteractable())
            {
                _pointerDownTime = 0f;
                _checkingLongTap = false;
                return;
            }
            if (_checkingLongTap)
            {
                float distance = Vector3.Distance(_pressedPosition, transform.position);
                if (distance > _resetLongTapDistance)
                {
                    _pointerDownTime = 0f;
                    _checkingLongTap = false;
                    return;
                }

                if (Time.realtimeSinceStartup - _pointerDownTime >= _longTapInterval)
                {
                    _onLongTap.Invoke();
                    _pointerDownTime = 0f;
                    _checkingLongTap = false;
                }
            }
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if (!IsActiveAndInteractable())
            {
                return;
            }

            _pointerDownTime = Time.realtimeSinceStartup;
            _pressedPosition = transform.position;
            _checkingLongTap = true;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            // Stops the long-tap check but keeps _pointerDownTime, which OnPointerClick still
            // needs to time the click.
            _checkingLongTap = false;
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            // The base Button's click handling is not called; onClick is invoked here only under
            // the timing check below.
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }

            if(!IsActiveAndInteractable())
            {
                return;
            }

            // _pointerDownTime is 0 after a long tap fired or was cancelled, so no click follows;
            // e.g. with 0.5 s, a release after 0.3 s clicks and one after 0.6 s does not.
            if(_pointerDownTime > 0f && Time.realtimeSinceStartup - _pointerDownTime < _longTapInterval)
            {
                onClick.Invoke();
            }
            _pointerDownTime = 0f;
        }

        private bool IsActiveAndInteractable()
        {
            return IsActive() && IsInteractable();
        }
    }
}
