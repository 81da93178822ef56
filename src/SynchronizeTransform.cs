using System.Collections;
using UnityEngine;
using System;

public class SynchronizeTransform : MonoBehaviour
{
	[SerializeField]
	private Transform _target = null;

	[SerializeField]
	private bool _isSyncScale = false;

	private Action _onDisable;
	public Action onDisable { set { _onDisable = value; } }
	private Vector3 _lastTargetScale = Vector3.zero;

	private void Start()
	{
		_target.gameObject.SetActive(true);
		StartCoroutine(CheckEnable());
	}

	private void Update()
	{
		// Scale is copied only while _isSyncScale is true.
		if (!_isSyncScale) { return; }

		// _lastTargetScale starts at zero, so the first nonzero target scale is always copied.
		if (_target.localScale != _lastTargetScale)
		{
			transform.localScale = _target.localScale;
			_lastTargetScale = _target.localScale;
		}
	}

	private IEnumerator CheckEnable()
	{
		// _onDisable runs once, on the first time the target goes inactive.
		yield return new WaitWhile(() => _target.gameObject.activeSelf);
		if (_onDisable != null)
		{
			_onDisable();
		}
	}
}
