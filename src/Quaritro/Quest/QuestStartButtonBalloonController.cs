/*
 * Fills the balloon over the quest start button from an ActivateItemInfo. The balloon can show an
 * item icon, a message, an optional description and a countdown. GetDescriptionType picks a
 * DescriptionType, and the ItemDescriptionBalloonSetting with that type gives the colors, width
 * and text key. A switch then fills the texts and may start the timer through SetDateTimerText.
 * The timeout callback given to SetInfo is kept in a field. It is called with 0 when the end time
 * has already passed, and with 1 when the running countdown, wired in Awake, reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UI;

namespace Quaritro.Quest {
    public class QuestStartButtonBalloonController : MonoBehaviour {

        #region Variables

        [SerializeField]
        private Image _base;
        [SerializeField]
        private OutlineEx _outline;
        [SerializeField]
        private RawImage _itemIcon;
        [SerializeField]
        private Text _itemDescription;
        [SerializeField]
        private OutlineEx _outlineItemDescription;
        [SerializeField]
        private Text _messageText;
        [SerializeField]
        private CountdownTimerText _timerText;
        [SerializeField]
        private List<ItemDescriptionBalloonSetting> _balloonSettings;

        #endregion

        #region Private Variables

        /// <summary>
        /// Replaced on every SetInfo call that gets a non-null item; read by the Awake listener and
        /// by SetDateTimerText.
        /// </summary>
        private Action<float> _onTimeOut;

        #endregion

        #region Public Methods

        public void SetInfo(ActivateItemInfo itemInfo, Action<float> onTimeOut = null){
            // On null input nothing changes, so the previous texts, colors and callback stay in
            // place.
            if (itemInfo == null)
            {
                return;
            }
            _onTimeOut = onTimeOut;
            string messageKey = string.Empty;
            // The icon stays hidden until the texture load finishes. The callback checks _itemIcon
            // because it may run after this object has been destroyed.
            _itemIcon.gameObject.SetActive(false);
            if (itemInfo.m_item_id > 0)
            {
                var itemId = itemInfo.m_item_id;
                RALDATOR.ResourceLoader.TextureLoader.Item.LoadOrDownload(itemId, _itemIcon, () => {
                    if (_itemIcon == null)
                    {
                        return;
                    }
                    _itemIcon.gameObject.SetActive(true);
                });
            }

            var descriptionType = GetDescriptionType(itemInfo);
            // The balloon is styled from the first setting whose type matches the chosen
            // description type.
            var setting = _balloonSettings.FirstOrDefault(d => d.type == descriptionType);

            _base.color = setting.baseColor;
            _outline.color = setting.outlineColor;
            _itemDescription.gameObject.SetActive(setting.isUseDescription);
            // Only the width comes from the setting; the current height is kept.
            var bY = _base.rectTransform.sizeDelta.y;
            _base.rectTransform.sizeDelta = new Vector2(setting.baseWidth, bY);
            // Despite its name, messageKey holds the resolved text. It stays empty when the
            // setting has no key.
            if (!string.IsNullOrEmpty(setting.externalTextKey)){
                messageKey = SingletonBehaviour<ExternalTextController>.Instance.GetText(setting.externalTextKey);
            }

            // For DescriptionType.None no case matches, so the message and timer keep their
            // earlier state.
            switch (descriptionType)
            {
                case DescriptionType.Notice:
                    _timerText.gameObject.SetActive(false);
                    _messageText.text = messageKey;
                    break;
                case DescriptionType.ItemCount:
                    _timerText.gameObject.SetActive(false);
                    // The resolved text is used as a format string, with the owned count of this
                    // item passed as argument {0}.
                    _messageText.text = string.Format(messageKey, ItemManager.CountOwnItems(new int[] { itemInfo.m_item_id }));
                    break;
                case DescriptionType.DailyLimitEnd:
                case DescriptionType.TermLimitEnd:
                    _timerText.gameObject.SetActive(false);
                    _messageText.text = messageKey;
                    // The description shows the description text of the limitType enum value, with
                    // the outline color from the setting.
                    _itemDescription.text = StringUtil.GetEnumDescription(itemInfo.limitType);
                    _outlineItemDescription.color = setting.itemDescriptionOutlineColor;
                    // With no end date, the timer stays hidden and only the message is shown.
                    if (itemInfo.limit_end_date.HasValue)
                    {
                        this.SetDateTimerText(itemInfo.limit_end_date.Value);
                    }
                    break;
                case DescriptionType.PlayEnd:
                    _timerText.gameObject.SetActive(false);
                    _messageText.text =  messageKey;
                    if (itemInfo.play_end_date.HasValue)
                    {
                        this.SetDateTimerText(itemInfo.play_end_date.Value);
                    }
                    break;
            }
        }

        #endregion

        #region Lifecycle

        private void Awake()
        {
            // A countdown that reaches zero passes 1 to the stored callback; an already expired
            // date in SetDateTimerText passes 0.
            _timerText.onTimeOut.AddListener(() =>
            {
                if(_onTimeOut != null){
                    _onTimeOut(1f);
                }
            });
            // Once the remaining time is one hour or less, the format switches to minutes and
            // seconds. For example, 3600 s gives TotalHours 1, which selects MM_SS.
            _timerText.reactRestSecond
                      .Where(sec => TimeSpan.FromSeconds(sec).TotalHours <= 1d)
                      .Subscribe(_ => _timerText.timerType = CountdownTimerText.CountdownTimerType.MM_SS)
                      .AddTo(this);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Checks run in order of priority. An active item gives PlayEnd. Otherwise an item id
        /// above zero gives Notice, which becomes DailyLimitEnd or TermLimitEnd if the item is
        /// owned and its limitType is daily or limited. Anything else gives None.
        /// </summary>
        DescriptionType GetDescriptionType(ActivateItemInfo itemInfo){
            var descriptionType = DescriptionType.None;
            if (itemInfo.is_active)
            {
                descriptionType = DescriptionType.PlayEnd;
            }
            else if (itemInfo.m_item_id > 0)
            {
                descriptionType = DescriptionType.Notice;
                if (ItemManager.CountOwnItems(new int[] { itemInfo.m_item_id }) > 0)
                {
                    if (itemInfo.limitType == LimitType.daily)
                    {
                        descriptionType = DescriptionType.DailyLimitEnd;
                    }
                    else if (itemInfo.limitType == LimitType.limited)
                    {
                        descriptionType = DescriptionType.TermLimitEnd;
                    }
                }
            }
            return descriptionType;
        }

        void SetDateTimerText(DateTime dateTime){
            _timerText.gameObject.SetActive(true);
            // The remaining seconds are measured against the server-side real_now_date, not the
            // device clock.
            var limitEndTime = (float)(dateTime - SingletonBehaviour<ContentsDataManager>.Instance.commonData.real_now_date).TotalSeconds;
            // An end time that has passed calls the callback with 0 and leaves the timer without a
            // rest time, though the timer object is already active.
            if (limitEndTime <= 0f){
                if (_onTimeOut != null)
                {
                    _onTimeOut(0f);
                }
                return;
            }
            // For example, an end 90 minutes ahead gives 5400 s, TotalHours 1.5 and the HH_MM
            // format. An end 30 minutes ahead keeps MM_SS.
            var ts = TimeSpan.FromSeconds((double) limitEndTime);
            _timerText.timerType = CountdownTimerText.CountdownTimerType.MM_SS;
            if (ts.TotalHours >= 1){
                _timerText.timerType = CountdownTimerText.CountdownTimerType.HH_MM;
            }
            // The difference is computed again here instead of reusing limitEndTime; the second
            // argument is passed as true.
            _timerText.SetRestSecond((float)(dateTime - SingletonBehaviour<ContentsDataManager>.Instance.commonData.real_now_date).TotalSeconds, true);
        }

        #endregion
    }
}
