/*
 * Binds one slider to one sound group's volume. The slider starts at the stored volume, and every
 * change is written straight back to SoundManager.
 */
namespace Quaritro.Menu
{
    using RALDATOR.Sound;
    using UnityEngine;
    using UnityEngine.UI;

    public class VolumeController : MonoBehaviour
    {
        [SerializeField]
        private SoundGroupType _soundGroup;

        [SerializeField]
        private Slider _volumeSlider;

        private void Awake()
        {
            // The value is set before the listener is added, so the initial load does not call
            // SetVolume.
            this._volumeSlider.value = RALDATOR.Sound.SoundManager.GetVolume(this._soundGroup);
            this._volumeSlider.onValueChanged.AddListener((float value) =>
            {
                RALDATOR.Sound.SoundManager.SetVolume(this._soundGroup, value);
            });
       }
    }
}
