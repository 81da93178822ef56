/*
 * Displays talk experience as an animated number and a filled gauge, and shows reward icons at the
 * fixed thresholds 10, 50 and 100. Values are percentages: each setter passes the raw value to the
 * text and value / 100 to the gauge. Init picks a gauge skin from how many thresholds the quest
 * uses, shows only those icons and lights the ones already reached. ActiveTalkIcon later lights
 * one icon, optionally with a spin-in effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using RALDATOR.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;


namespace Quaritro.Quest
{
    public class QuestPlayTalkGaugeController : MonoBehaviour
    {
        [Serializable]
        public class TalkIcon
        {
            public GameObject root;
            public GameObject activeIcon;
        }
        [Serializable]
        public class TalkGaugeImage
        {
            public Sprite fill;
            public Sprite frame;
        }

        [SerializeField]
        private CountAnimationText _talkRateTextAnimation;

        [SerializeField]
        private FilledGauge _talkExpGauge;
        [SerializeField]
        private List<Image> _talkGaugeBases;
        [SerializeField]
        private Image _talkGugeFrame;

        [SerializeField]
        private List<TalkIcon> _talkIconList;

        [SerializeField]
        private List<TalkGaugeImage> _talkGaugeImageList;

        private Dictionary<int, TalkIcon> _dicTalkIcon;
        private Dictionary<int, TalkGaugeImage> _dicTalkGaugeImage;

        private Action<float> _onGaugeValueChanged;

        public Action<float> onGaugeValueChanged { set { _onGaugeValueChanged = value; } }

        private void Awake()
        {
            // The first three entries of _talkIconList are required and are mapped, in list order,
            // to 10, 50 and 100.
            _dicTalkIcon = new Dictionary<int, TalkIcon>
            {
                { 10 , _talkIconList[0] },
                { 50 , _talkIconList[1] },
                { 100, _talkIconList[2] }
            };
            // The key is how many thresholds a quest has, 1 to 3, and picks the matching fill and
            // frame sprites.
            _dicTalkGaugeImage = new Dictionary<int, TalkGaugeImage>
            {
                {1, _talkGaugeImageList[0]},
                {2, _talkGaugeImageList[1]},
                {3, _talkGaugeImageList[2]},
            };
        }

        /// <summary>
        /// 会話ゲージ初期化
        /// </summary>
        /// <param name="talkExp"></param>
        /// <param name="talkExpList"></param>
        public void Init(int talkExp, List<int> talkExpList)
        {
            SetValueImmediate(talkExp);
            // A list with 0 or more than 3 entries leaves the current sprites in place.
            if (_dicTalkGaugeImage.ContainsKey(talkExpList.Count))
            {
                TalkGaugeImage talkGaugeImage = _dicTalkGaugeImage[talkExpList.Count];
                foreach (Image talkGaugeBase in _talkGaugeBases)
                {
                    talkGaugeBase.sprite = talkGaugeImage.fill;
                }
                _talkGugeFrame.sprite = talkGaugeImage.frame;
            }

            foreach (KeyValuePair<int, TalkIcon> pair in _dicTalkIcon)
            {
                // Example: talkExp 60 with list [10, 50] shows the 10 and 50 icons, both lit, and
                // hides the 100 icon; a hidden icon's activeIcon is left as it was.
                bool activeFlag = talkExpList.Any(d => d == pair.Key);
                pair.Value.root.SetActive(activeFlag);
                if (activeFlag)
                    pair.Value.activeIcon.SetActive(talkExp >= pair.Key);
            }
        }

        /// <summary>
        /// 会話ゲージ値変更
        /// </summary>
        /// <param name="value"></param>
        public void SetValue(int value)
        {
            _talkRateTextAnimation.SetValue(value);
            // A value of 75 sets the gauge to 0.75, while the text gets the unscaled 75.
            _talkExpGauge.SetValue(value / 100f);
        }

        /// <summary>
        /// 会話ゲージ値即時変更
        /// </summary>
        /// <param name="value"></param>
        public void SetValueImmediate(int value)
        {
            _talkRateTextAnimation.SetValueImmediate(value);
            _talkExpGauge.SetValueImmediate(value / 100f);
        }


        /// <summary>
        /// ゲージ変更完了まで待つ
        /// </summary>
        /// <param name="value"></param>
        public IEnumerator SetValueAndWait(int value)
        {
            _talkRateTextAnimation.SetValue(value);
            // Only the gauge is waited on; the text animation started above runs on its own.
            yield return _talkExpGauge.SetValueAndWait(value / 100f);
        }

        /// <summary>
        /// 会話ゲージのごほうびのアイコンを獲得状態にする
        /// </summary>
        /// <param name="talkExpHardle"></param>
        /// <param name="useEffect"></param>
        public void ActiveTalkIcon(int talkExpHardle, bool useEffect = false)
        {
            // Thresholds other than 10, 50 and 100 are ignored.
            if (_dicTalkIcon.ContainsKey(talkExpHardle))
            {
                GameObject icon = _dicTalkIcon[talkExpHardle].activeIcon;
                if (useEffect)
                {
                    DOTween.Sequence()
                        .OnStart(() =>
                        {
                            // This runs in OnStart so the icon stays hidden at scale zero until
                            // the sequence begins; Rotate adds -130 degrees to the current
                            // rotation, then the tween turns the icon to -40 and grows it to full
                            // size within 0.2 s.
                            icon.transform.localScale = Vector3.zero;
                            icon.transform.Rotate(new Vector3(0f, 0f, -130f));
                            icon.SetActive(true);
                        })
                        .Append(icon.transform.DOLocalRotate(new Vector3(0, 0, -40f), 0.2f, RotateMode.Fast))
                        .Join(icon.transform.DOScale(Vector3.one, 0.2f))
                        .Play();
                }
                else
                {
                    icon.SetActive(true);
                }
            }
        }
    }
}
