/*
 * Each frame, turns every new touch, or a left mouse press in the editor or without touch support,
 * into a world position and plays a tap effect there. Effects come from a fixed-size ring of
 * copies of a prototype, each created on first use, so at most _maxEffectNum exist and the oldest
 * slot is reused once all have played.
 */
using UnityEngine;

namespace RALDATOR.UpperView
{
	public class TapEffectController : MonoBehaviour
	{
		[SerializeField] int _maxEffectNum = 5;

		[SerializeField] Camera _targetCamera;

		[SerializeField] TapEffect _tapEffectPrototype;
		[SerializeField] Transform _effectRoot;

		public bool emissionEnabled
		{
			get;
			set;
		}

		TapEffect[] tapEffects;
		int currentIndex;
		float defaultPosZ;


		#region UnityMessages

		void Awake()
		{
			// A non-positive size disables everything: the array stays unallocated and Update
			// returns early as well.
			if (_maxEffectNum <= 0)
			{
				return;
			}

			emissionEnabled = true;
			tapEffects = new TapEffect[_maxEffectNum];
			currentIndex = 0;

			// マウス位置のワールド座標化に使うため
			defaultPosZ = -1 * _effectRoot.transform.position.z;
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
				for (int i = 0; i < Input.touchCount; i++)
				{
					Touch touch = Input.GetTouch(i);
					if (touch.phase == TouchPhase.Began)
					{
						var worldPosition = _targetCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, defaultPosZ));
						ShowTapEffect(worldPosition);
					}
				}
			}
			else
			{
				if (Input.GetMouseButtonDown(0))
				{
					var worldPosition = _targetCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, defaultPosZ));
					ShowTapEffect(worldPosition);
				}
			}

		}

		#endregion


		#region Effect

		void ShowTapEffect(Vector3 showPosition)
		{
			if (!emissionEnabled)
			{
				return;
			}

			TapEffect effect = tapEffects[currentIndex];
			if (effect == null)
			{
				effect = Object.Instantiate(_tapEffectPrototype, _effectRoot.transform);
				effect.transform.localScale = Vector3.one;

				tapEffects[currentIndex] = effect;
				effect.gameObject.SetActive(true);
			}

			effect.transform.position = showPosition;
			effect.Play();

			// Wraps the slot index; with 5 slots, the sixth tap reuses slot 0 and restarts its
			// effect.
			currentIndex = (currentIndex + 1) % _maxEffectNum;
		}

		#endregion
	}
}
