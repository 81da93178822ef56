/*
 * Holds shared client state: tutorial and guide progress, and a clock that moves server supplied
 * time forward by the real time elapsed on the device. Assigning guide writes its step into the
 * user data's guide_status array rather than storing the value. Setting now_date records the
 * moment it was set, so real_now_date can add the seconds that have passed since then.
 */
using System;
using UnityEngine;
using Quaritro.Tutorial;

namespace Quaritro
{

    public class CommonData
    {
        #region チュートリアル管理
        public bool is_tutorial { get; set; } = false;
        public bool is_guide { get; set; } = false;

        public CommonData.TutorialDto tutorial { get; set; }

        public class TutorialDto
        {
            public int step { get; set; }

            public TutorialStep Step
            {
                get
                {
                    // Casts the raw step number to TutorialStep with no range check, so unknown
                    // numbers pass through as they are.
                    return (TutorialStep)this.step;
                }
            }
        }

        /// <summary>
        /// Write-only property: a guide number of 0, or a null value, is ignored.
        /// </summary>
        public CommonData.GuideDto guide
        {
            set
            {
                if (value == null || value.number == 0)
                {
                    return;
                }

                if (ContentsDataManager.Instance.UserData != null)
                {
                    // Guide numbers start at 1, so number 1 writes index 0 of guide_status.
                    ContentsDataManager.Instance.UserData.guide_status[value.number - 1] = value.step;
                }
            }
        }

        public class GuideDto
        {
            public int number { get; set; }

            public int step { get; set; }
        }
        #endregion

        #region 日付関連
        private DateTime _now_date = new DateTime();
        private float _diffTime = 0;

        // 現在の必要な日付情報
        public DateTime now_date
        {
            get
            {
                return _now_date;
            }
            set
            {
                _now_date = value;
                // Captures the device's real time at the moment the server date is set, as the
                // reference point for real_now_date.
                _diffTime = Time.realtimeSinceStartup;
            }
        }

        // サーバとの日付のズレを補正して返す日付情報
        public DateTime real_now_date
        {
            get
            {
                // For example, if now_date was set at 100 s of real time and is read at 160 s, 60
                // seconds are added to the stored date.
                TimeSpan ts = TimeSpan.FromSeconds(Time.realtimeSinceStartup - _diffTime);
                return _now_date.Add(ts);
            }
        }
        #endregion
    }
}
