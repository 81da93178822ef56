/*
 * Runs the options popup, which has three volume sliders with mute buttons for BGM, SE and voice,
 * an on/off push-notification toggle pair, and Default, Cancel and OK buttons. Awake records the
 * starting volumes, wires every button and loads the saved push setting. After that, Update
 * redraws the percent labels, the mute button states and the Default button's availability every
 * frame from the slider values and the open panel. Cancel, which the back key also triggers, puts
 * the recorded volumes back before the popup destroys itself. OK fires the static BGM callback and
 * stores the push choice in PlayerPrefs. Pre-mute volumes are kept in PlayerPrefs so that unmuting
 * can restore them.
 */
namespace Quaritro.Menu
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using Quaritro.Model;
    using DG.Tweening;
    using RALDATOR.Sound;
    using RALDATOR.UpperView;

    public class OptionPopupController : PopupBase
    {
        [Header("Buttons")]
        [SerializeField]
        private Button _soundButton;
        [SerializeField]
        private Button _environmentButton;
        [SerializeField]
        private Button _otherButton;
        [SerializeField]
        private Button _bgmMuteButton;
        [SerializeField]
        private Button _seMuteButton;
        [SerializeField]
        private Button _voiceMuteButton;
        /// <summary>
        /// Each channel has a pair of buttons, and at most one of them is visible. The Inactive one
        /// mutes the channel and the Active one unmutes it, and Update picks which to show from
        /// whether the slider is at zero.
        /// </summary>
        [SerializeField]
        private Button _bgmMuteInactive;
        [SerializeField]
        private Button _bgmMuteActive;
        [SerializeField]
        private Button _seMuteInactive;
        [SerializeField]
        private Button _seMuteActive;
        [SerializeField]
        private Button _voiceMuteInactive;
        [SerializeField]
        private Button _voiceMuteActive;
        [SerializeField]
        private Button _defaultButton;
        [SerializeField]
        private Button _cancelButton;
        [SerializeField]
        private Button _okButton;
        [SerializeField]
        private Button _downloadButton;

        [SerializeField]
        private Toggle _pushOn;
        [SerializeField]
        private Toggle _pushOff;
        

        [Header("Objects")]
        [SerializeField]
        private GameObject _soundContentPanel;
        [SerializeField]
        private GameObject _downloadContentPanel;
        [SerializeField]
        private GameObject _otherContentPanel;

        [Header("Slider")]
        [SerializeField]
        private Slider _bgmSlider;
        [SerializeField]
        private Slider _seSlider;
        [SerializeField]
        private Slider _voiceSlider;

        [Header("Labels")]
        [SerializeField]
        private Text _bgmVolumeLabel;
        [SerializeField]
        private Text _seVolumeLabel;
        [SerializeField]
        private Text _voiceVolumeLabel;

        [SerializeField]
        private SoundGroupType _soundBGM;
        [SerializeField]
        private SoundGroupType _soundSE;
        [SerializeField]
        private SoundGroupType _soundVOICE;

        /// <summary>
        /// The event is static, so it outlives a single popup. Awake clears it, and
        /// UpdateBgmVolumeCallback replaces rather than adds a handler, so at most the last
        /// registered handler fires on OK.
        /// </summary>
        public static event Action<bool> _updateBgmVolume;

        private List<MTitleVoice> _titleVoice = new List<MTitleVoice>();

        private IList<MClientVoice> _mVoices = new List<MClientVoice>();

        /// <summary>
        /// The seed is fixed, so every new popup draws the same sequence of voice indexes.
        /// </summary>
        private System.Random r = new System.Random(1000);

        /// <summary>
        /// Nothing in the class assigns this field, so it stays false. Every SetActive(_active)
        /// therefore hides its object and every SetActive(!_active) shows it.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Holds the BGM volume as sampled in the last Update. It stays 0 until the first frame has
        /// run.
        /// </summary>
        float updateBgmVolume;

        private void Awake()
        {
            // These locals are captured by the Cancel lambda, so Cancel restores the volumes as
            // they were when the popup woke, not as they were at any later point.
            float bgmVolumeInit = RALDATOR.Sound.SoundManager.GetVolume(_soundBGM);
            float seVolumeInit = RALDATOR.Sound.SoundManager.GetVolume(_soundSE);
            float voiceVolumeInit = RALDATOR.Sound.SoundManager.GetVolume(_soundVOICE);
            
            OptionPopupController._updateBgmVolume = null;

            // Only voices in the title_call category can be played by PlayVoice.
            _mVoices = Quaritro.Model.MasterDataRepository.clientVoice.FindAll().Where(v => v.category_type == CategoryType.title_call).ToList<MClientVoice>();

            _cancelButton.onClick.AddListener(() =>
            {
                Reset(bgmVolumeInit, seVolumeInit, voiceVolumeInit);
                HideAndDestroySelf();
            });

            _defaultButton.onClick.AddListener(() =>
            {
                SetDefaultValue();
            });

            _okButton.onClick.AddListener(() =>
            {
                // The handler gets true whenever OK is pressed, whether or not any volume changed.
                if (OptionPopupController._updateBgmVolume != null)
                {
                    OptionPopupController._updateBgmVolume(true);
                }

                // The choice is saved before it is read back on the next line, so the read
                // reflects the toggle state at the moment OK was pressed.
                SavePushNotification();

                if(PlayerPrefs.GetInt("PushNotificationActive") == 0)
                {
                    LocalPushHelper.CancelAllLocalPush();
                }

                HideAndDestroySelf();
            });

            // SetPushButtonAction must run before LoadPushNotification so that its color listeners
            // are in place when loading sets isOn.
            MuteButtonAction();

            SetPushButtonAction();
            LoadPushNotification();
        }

        /// <summary>
        /// Writes the three values straight to SoundManager. The sliders are not touched, because
        /// the popup is destroyed right after this runs.
        /// </summary>
        private void Reset(float _bgmSliderValue, float _seSliderValue, float _voiceSliderValue)
        {
            RALDATOR.Sound.SoundManager.SetVolume(_soundBGM, _bgmSliderValue);
            RALDATOR.Sound.SoundManager.SetVolume(_soundSE, _seSliderValue);
            RALDATOR.Sound.SoundManager.SetVolume(_soundVOICE, _voiceSliderValue);
        }

        private void SetDefaultValue()
        {
            // Volumes are reset first and then read back, so the sliders show whatever defaults
            // SoundManager holds.
            RALDATOR.Sound.SoundManager.ResetVolume(_soundBGM);
            RALDATOR.Sound.SoundManager.ResetVolume(_soundSE);
            RALDATOR.Sound.SoundManager.ResetVolume(_soundVOICE);
            _bgmSlider.value = RALDATOR.Sound.SoundManager.GetVolume(_soundBGM);
            _seSlider.value = RALDATOR.Sound.SoundManager.GetVolume(_soundSE);
            _voiceSlider.value = RALDATOR.Sound.SoundManager.GetVolume(_soundVOICE);
        }

        private void Update()
        {
            // Labels show slider values as whole percents. See RoundOff.
            this._bgmVolumeLabel.text = RoundOff(this._bgmSlider.value);
            this._seVolumeLabel.text = RoundOff(this._seSlider.value);
            this._voiceVolumeLabel.text = RoundOff(this._voiceSlider.value);

            updateBgmVolume = RALDATOR.Sound.SoundManager.GetVolume(_soundBGM);

            // With _active false, a slider at zero shows the unmute button and hides the mute
            // button, and any other value does the reverse.
            if (this._bgmSlider.value == 0)
            {
                this._bgmMuteInactive.gameObject.SetActive(_active);
                this._bgmMuteActive.gameObject.SetActive(!_active);
            }
            else
            {
                this._bgmMuteActive.gameObject.SetActive(_active);
                this._bgmMuteInactive.gameObject.SetActive(!_active);
            }

            if (this._seSlider.value == 0)
            {
                this._seMuteInactive.gameObject.SetActive(_active);
                this._seMuteActive.gameObject.SetActive(!_active);
            }
            else
            {
                this._seMuteActive.gameObject.SetActive(_active);
                this._seMuteInactive.gameObject.SetActive(!_active);
            }

            if (this._voiceSlider.value == 0)
            {
                this._voiceMuteInactive.gameObject.SetActive(_active);
                this._voiceMuteActive.gameObject.SetActive(!_active);
            }
            else
            {
                this._voiceMuteActive.gameObject.SetActive(_active);
                this._voiceMuteInactive.gameObject.SetActive(!_active);
            }

            // The Default button starts out disabled and is enabled only while the sound panel is
            // active in the hierarchy, because activeInHierarchy == !_active means "== true" here.
            _defaultButton.interactable = _active;

            if (_soundContentPanel.gameObject.activeInHierarchy == !_active)
            {
                _defaultButton.interactable = !_active;
            }
        }

        /// <summary>
        /// Scales 0..1 to percent and formats it with no decimals, so 0.756 becomes 75.6 and then
        /// "76".
        /// </summary>
        private string RoundOff(float value)
        {
            return (value * 100).ToString("N0");
        }

        private void MuteButtonAction()
        {
            // BGM
            this._bgmMuteInactive.onClick.AddListener(() =>
            {
                // mute前の値を保存
                PlayerPrefs.SetFloat("beforeMuteBgmVolume", SoundManager.GetVolume(_soundBGM));
                // Only the slider is set to zero here. SoundManager.SetVolume is not called,
                // unlike on unmute.
                this._bgmSlider.value = 0;
                this._bgmMuteActive.gameObject.SetActive(!_active);
                this._bgmMuteInactive.gameObject.SetActive(_active);
            });

            this._bgmMuteActive.onClick.AddListener(() =>
            {
                // The volume comes back from the saved pre-mute value. If no value was ever saved,
                // it falls back to the current volume, so nothing changes. The slider is then read
                // back from SoundManager.
                SoundManager.SetVolume(_soundBGM, PlayerPrefs.GetFloat("beforeMuteBgmVolume",SoundManager.GetVolume(_soundBGM)));
                this._bgmSlider.value = SoundManager.GetVolume(_soundBGM);
                this._bgmMuteActive.gameObject.SetActive(_active);
                this._bgmMuteInactive.gameObject.SetActive(!_active);
            });

            // SE
            this._seMuteInactive.onClick.AddListener(() =>
            {
                // mute前の値を保存
                PlayerPrefs.SetFloat("beforeMuteSeVolume", SoundManager.GetVolume(_soundSE));
                this._seSlider.value = 0;
                this._seMuteActive.gameObject.SetActive(!_active);
                this._seMuteInactive.gameObject.SetActive(_active);
            });

            this._seMuteActive.onClick.AddListener(() =>
            {
                SoundManager.SetVolume(_soundSE, PlayerPrefs.GetFloat("beforeMuteSeVolume", SoundManager.GetVolume(_soundSE)));
                this._seSlider.value = SoundManager.GetVolume(_soundSE);
                this._seMuteActive.gameObject.SetActive(_active);
                this._seMuteInactive.gameObject.SetActive(!_active);
            });

            // VOICE
            this._voiceMuteInactive.onClick.AddListener(() =>
            {
                // mute前の値を保存
                PlayerPrefs.SetFloat("beforeMuteVoiceVolume", SoundManager.GetVolume(_soundVOICE));

                this._voiceSlider.value = 0;
                this._voiceMuteActive.gameObject.SetActive(!_active);
                this._voiceMuteInactive.gameObject.SetActive(_active);
            });

            this._voiceMuteActive.onClick.AddListener(() =>
            {
                SoundManager.SetVolume(_soundVOICE, PlayerPrefs.GetFloat("beforeMuteVoiceVolume",SoundManager.GetVolume(_soundVOICE)));
                this._voiceSlider.value = SoundManager.GetVolume(_soundVOICE);
                this._voiceMuteActive.gameObject.SetActive(_active);
                this._voiceMuteInactive.gameObject.SetActive(!_active);
            });
        }

        public void PlaySE()
        {
            SoundManager.SystemSE.Play(SystemSEType.ButtonPositive);
        }

        // ランダムで音声を返す
        public void PlayVoice()
        {
            // This expects at least one title-call voice. With an empty list, Next(0) returns 0
            // and indexing the list throws. Any voice already playing is stopped first, so clips
            // never overlap.
            int rNum = r.Next(_mVoices.Count);
            SoundManager.Voice.StopAll();
            SoundManager.Voice.Play(_mVoices[rNum].voice_file_name ,0, false);
        }

        public float SetBgmVolume()
        {
            // Despite its name this is a getter. It returns the BGM volume cached by Update.
            return updateBgmVolume;
        }

        public void UpdateBgmVolumeCallback(Action<bool> updatedBgmVolume_)
        {
            // Replaces any earlier handler instead of adding to it.
            OptionPopupController._updateBgmVolume = updatedBgmVolume_;
        }

        private void SetPushButtonAction()
        {
            // A label is white while its toggle is on and uses SiteConfig.TextMainColor otherwise.
            // The color is set once for the current state and then kept in sync by the listener.
            _pushOn.GetComponentInChildren<Text>().color = _pushOn.isOn ? Color.white : SiteConfig.TextMainColor;
            _pushOn.onValueChanged.AddListener((isOn) => {
                _pushOn.GetComponentInChildren<Text>().color = isOn ? Color.white : SiteConfig.TextMainColor;
            });
            _pushOff.GetComponentInChildren<Text>().color = _pushOff.isOn ? Color.white : SiteConfig.TextMainColor;
            _pushOff.onValueChanged.AddListener((isOn) => {
                _pushOff.GetComponentInChildren<Text>().color = isOn ? Color.white : SiteConfig.TextMainColor;
            });
        }

        private void SavePushNotification()
        {
            // Stored as 1 when the On toggle is on, and 0 otherwise.
            PlayerPrefs.SetInt("PushNotificationActive", _pushOn.isOn ? 1 : 0);
        }

        private void LoadPushNotification()
        {
            // If nothing is saved yet, the default is the On toggle's current state, so that state
            // is kept. Any stored value above 0 counts as on. Setting isOn fires onValueChanged,
            // which recolors the labels.
            var pushActiveSetting = PlayerPrefs.GetInt("PushNotificationActive", _pushOn.isOn ? 1 : 0) > 0;
            _pushOn.isOn = pushActiveSetting;
            _pushOff.isOn = !pushActiveSetting;
        }

        /// <summary>
        /// ＯＫでもキャンセルでもどっちでも良い。だって設定画面だから。
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (_cancelButton != null)
            {
                // The back key runs the same handler as Cancel, so volumes are restored and the
                // popup is destroyed.
                _cancelButton.onClick.Invoke();
            }
        }
    }
}
