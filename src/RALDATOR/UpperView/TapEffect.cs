/*
 * Plays a particle effect, then deactivates its object after a set duration; replaying restarts
 * that timer.
 */
using UnityEngine;

namespace RALDATOR.UpperView
{
	public class TapEffect : MonoBehaviour
	{
		[SerializeField] float _duration = 1f;
		[SerializeField] ParticleSystem _particle;

		Coroutine _playingCoroutine;

		public void Play()
		{
			gameObject.SetActive(true);
			if (_playingCoroutine != null)
			{
				// Stopping the old coroutine keeps an earlier timer from hiding a replayed effect
				// early.
				StopCoroutine(_playingCoroutine);
			}
			_playingCoroutine = StartCoroutine(PlayCoroutine());
		}

		System.Collections.IEnumerator PlayCoroutine()
		{
			_particle.Play();
			yield return new WaitForSeconds(_duration);

			gameObject.SetActive(false);
			_playingCoroutine = null;
		}
	}
}
