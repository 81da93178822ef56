/*
 * Contract for an upper view whose show and hide animations are returned as IEnumerator, so a
 * caller can yield on them.
 */
using RALDATOR.UI;

using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace RALDATOR.UpperView
{
	public interface IUpperView {
		System.Collections.IEnumerator PlayShowAnimation();

		System.Collections.IEnumerator PlayHideAnimation();
	}
}
