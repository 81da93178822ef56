/*
 * Binds one slider and one mute toggle to a single sound group chosen in the Inspector. It loads
 * the current SoundManager values first and writes every later change back.
 */
using UnityEngine;
using RALDATOR.Sound;

namespace CyviRen.Sample20
{
    public class VolumeController : MonoBehaviour
    {
        [SerializeField] private SoundGroupType _soundGroup = default;
        [SerializeField] private UnityEngine.UI.Slider _volumeSlider = null;
        [SerializeField] private UnityEngine.UI.Toggle _muteToggle = null;

        private void Awake()
        {
            // Values are set before the listeners are added, so this initial load does not echo
            // back into SoundManager.
            _volumeSlider.value = SoundManager.GetVolume(_soundGroup);
            _muteToggle.isOn = SoundManager.GetMute(_soundGroup);

            _volumeSlider.onValueChanged.AddListener(delegate (float value)
            {
                SoundManager.SetVolume(_soundGroup, value);
            });

            _muteToggle.onValueChanged.AddListener(delegate (bool value)
            {
                SoundManager.SetMute(_soundGroup, value);
            });
        }
    }
}
