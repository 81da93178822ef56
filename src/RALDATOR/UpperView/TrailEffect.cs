/*
 * Switches a trail's particle emission on or off. Enabling activates the object, cancels any
 * pending shutdown and toggles the particle child off and on. Disabling stops emission and
 * deactivates the whole object after _duration seconds.
 */
using UnityEngine;

namespace RALDATOR.UpperView
{
    public class TrailEffect : MonoBehaviour
    {
        [SerializeField] float _duration = 1f;
        [SerializeField] ParticleSystem _particle;

        Coroutine _playingCoroutine;

        public void SetEnabled(bool enabled)
        {
            ParticleSystem.EmissionModule emission = _particle.emission;
            // EmissionModule is a struct handle, yet setting enabled on this copy still changes
            // the particle system.
            emission.enabled = enabled;
            if (enabled)
            {
                gameObject.SetActive(true); // trail自体はfalseにしたくないので、particleに対してSetActive
                if (_playingCoroutine != null)
                {
                    StopCoroutine(_playingCoroutine);
                    _playingCoroutine = null;
                }
                // 有効化時にパーティクルの連携リセット
                _particle.gameObject.SetActive(false);
                _particle.gameObject.SetActive(true);
            }
            else
            {
                _playingCoroutine = StartCoroutine(WaitAndDisable());
            }
        }

        System.Collections.IEnumerator WaitAndDisable()
        {
            yield return new WaitForSeconds(_duration);

            gameObject.SetActive(false);
            _playingCoroutine = null;
        }
    }
}
