/*
 * Follows moving touches with trail effects, one per touch slot up to _maxEffectNum; a held left
 * mouse button is used in the editor or without touch support. Each slot's trail is created on
 * first use and kept. _enabledFlags mirrors each slot's state, so SetTrailEnabled reaches the
 * TrailEffect only on a real change. Turning emissionEnabled off disables every slot and blocks
 * later enabling until it is turned back on.
 */
using UnityEngine;

namespace RALDATOR.UpperView
{
    public class TrailEffectController : MonoBehaviour
    {
        [SerializeField] int _maxEffectNum = 1;

        [SerializeField] Camera _targetCamera;

        [SerializeField] TrailEffect _effectPrototype;
        [SerializeField] Transform _effectRoot;

        bool _emissionEnabled;
        public bool emissionEnabled
        {
            get { return _emissionEnabled; }
            set
            {
                // Only false walks the slots. Awake assigns true before allocating the arrays, so
                // that assignment must stay a true one.
                if (value == false)
                {
                    for (int i = 0; i < _maxEffectNum; i++)
                    {
                        SetTrailEnabled(i, false);
                    }
                }

                _emissionEnabled = value;
            }
        }

        TrailEffect[] _trailEffects;
        bool[] _enabledFlags;
        float _defaultPosZ;
        Vector3 _prevMousePosition;


        #region UnityMessages

        void Awake()
        {
            if (_maxEffectNum <= 0)
            {
                return;
            }

            emissionEnabled = true;
            _trailEffects = new TrailEffect[_maxEffectNum];
            _enabledFlags = new bool[_maxEffectNum];

            // マウス位置のワールド座標化に使うため
            _defaultPosZ = -1 * _effectRoot.position.z;
        }

        void Update()
        {
            if (_maxEffectNum <= 0)
            {
                return;
            }

            if (Input.touchSupported && !Application.isEditor)
            {
                if (Input.touchCount == 0)
                {
                    return;
                }

                // Touches beyond the slot count are ignored; with one slot only the first touch
                // leaves a trail. Slots follow the touch index, not the finger id.
                int touchCount = Mathf.Min(Input.touchCount, _maxEffectNum);
                for (int i = 0; i < touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.phase == TouchPhase.Moved)
                    {
                        // Moving the trail before enabling it means TrailEffect's particle reset
                        // happens at the new touch point.
                        GetTrailEffect(i).transform.position = _targetCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, _defaultPosZ));
                        SetTrailEnabled(i, true);
                    }
                    else if (touch.phase == TouchPhase.Ended)
                    {
                        SetTrailEnabled(i, false);
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    // The press frame only records the start position; the trail turns on in a
                    // later frame once the mouse has moved.
                    _prevMousePosition = Input.mousePosition;
                }
                else if (Input.GetMouseButton(0))
                {
                    Vector3 mousePosition = Input.mousePosition;
                    if (!_enabledFlags[0])
                    {
                        // Any nonzero movement since the previous frame turns the trail on; a held
                        // but still mouse leaves it off.
                        if ((mousePosition - _prevMousePosition).sqrMagnitude > 0)
                        {
                            SetTrailEnabled(0, true);
                        }
                    }
                    GetTrailEffect(0).transform.position = _targetCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, _defaultPosZ));
                    _prevMousePosition = mousePosition;
                }
                else
                {
                    SetTrailEnabled(0, false);
                }
            }

        }

        #endregion


        #region Effect

        void SetTrailEnabled(int index, bool enabled)
        {
            if (!emissionEnabled && enabled)
            {
                return;
            }

            if (_enabledFlags[index] == enabled)
            {
                return; // 無駄にSetActiveを呼ばないように
            }

            _enabledFlags[index] = enabled;

            if (enabled)
            {
                GetTrailEffect(index).SetEnabled(true);
            }
            else
            {
                // Disabling a slot whose trail was never created only updates the flag; no
                // instance is made just to turn it off.
                if (_trailEffects[index] != null)
                {
                    _trailEffects[index].SetEnabled(false);
                }
            }
        }


        TrailEffect GetTrailEffect(int index)
        {
            TrailEffect effect = _trailEffects[index];
            if (effect == null)
            {
                effect = Object.Instantiate(_effectPrototype, _effectRoot.transform);
                effect.transform.localScale = Vector3.one;
                _trailEffects[index] = effect;

                effect.gameObject.SetActive(true);
                // A new instance has emission stopped and its deactivation scheduled; a following
                // SetEnabled(true) from SetTrailEnabled cancels that.
                effect.SetEnabled(false);
            }

            return effect;
        }
        #endregion
    }
}
