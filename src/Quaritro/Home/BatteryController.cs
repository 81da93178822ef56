/*
 * Drives a status bar showing the clock time as hours and minutes and a battery icon made of three
 * level bars plus a separate charging image. Start and Update run the same logic, so the display
 * is set once at start and then recomputed every frame. Charging status takes priority over the
 * level; otherwise the level decides how many bars show. In every branch the charging image and
 * the bars are never on together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Home
{
    public class BatteryController : MonoBehaviour
    {
        // textコンポーネント格納
        [SerializeField]
        Text TimeLabel;
        // imageコンポーネント1つ目～3つ目格納
        [SerializeField]
        Image Battery1;
        [SerializeField]
        Image Battery2;
        [SerializeField]
        Image Battery3;
        // imageコンポーネント充電中格納
        [SerializeField]
        Image BatteryCharging;
        /// <summary>
        /// Same body as Update; when changing thresholds or images, both methods must be kept in
        /// step.
        /// </summary>
        void Start()
        {
            // ステータスバーに時刻表示
            TimeLabel.text = DateTime.Now.ToString("HH:mm");
            // batteryStatus:Charging 充電中状態
            if (SystemInfo.batteryStatus == BatteryStatus.Charging)
            {
                // 充電中見た目(充電中が1つの画像で完成しているため、1～3除外)
                BatteryCharging.enabled = true;
                // The charging image is a complete icon on its own, so all bars are hidden while
                // charging, whatever the level.
                Battery1.enabled = false;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
            // ここから未接続状態
            // Battery Level range is 0.0 - 1.0. If it cannot be determined (for example on desktop computers), -1.0 is returned.
            // 電池残量[0.0-1.0] 取れない場合は[-1.0]
            else if (SystemInfo.batteryLevel >= 0.7f || SystemInfo.batteryLevel == -1.0f)
            {
                // 充電済みディスプレイなので1～3見た目設定
                BatteryCharging.enabled = false;
                // A level of 0.7 or more shows three bars; -1, meaning the level could not be
                // read, also shows a full icon rather than an empty one.
                Battery1.enabled = true;
                Battery2.enabled = true;
                Battery3.enabled = true;
            }
            else if (SystemInfo.batteryLevel >= 0.4f)
            {
                // 充電ディスプレイなので1～2見た目設定
                BatteryCharging.enabled = false;
                // Reached for 0.4 up to below 0.7: for example 0.55 fails the 0.7 test and passes
                // this one, giving two bars.
                Battery1.enabled = true;
                Battery2.enabled = true;
                Battery3.enabled = false;
            }
            else if (SystemInfo.batteryLevel >= 0.1f)
            {
                // 充電ディスプレイなので1見た目設定
                BatteryCharging.enabled = false;
                // Reached for 0.1 up to below 0.4, for example 0.25, giving one bar.
                Battery1.enabled = true;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
            else
            {
                // 電池が無くなったら全ての画像をオフ
                BatteryCharging.enabled = false;
                // Reached only for levels below 0.1, such as 0.05; the -1 case never gets here
                // because the first level test already caught it.
                Battery1.enabled = false;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
        }
        /// <summary>
        /// Repeats the Start logic every frame, so the time text and icon follow charger plugging
        /// and level changes without any event.
        /// </summary>
        void Update()
        {
            // ステータスバーに時刻表示
            TimeLabel.text = DateTime.Now.ToString("HH:mm");
            // batteryStatus:Charging 充電中状態
            if (SystemInfo.batteryStatus == BatteryStatus.Charging)
            {
                // 充電中見た目(充電中が1つの画像で完成しているため、1～3除外)
                BatteryCharging.enabled = true;
                Battery1.enabled = false;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
            // ここから未接続状態
            // Battery Level range is 0.0 - 1.0. If it cannot be determined (for example on desktop computers), -1.0 is returned.
            // 電池残量[0.0-1.0] 取れない場合は[-1.0]
            else if (SystemInfo.batteryLevel >= 0.7f || SystemInfo.batteryLevel == -1.0f)
            {
                // 充電済みディスプレイなので1～3見た目設定
                BatteryCharging.enabled = false;
                Battery1.enabled = true;
                Battery2.enabled = true;
                Battery3.enabled = true;
            }
            else if (SystemInfo.batteryLevel >= 0.4f)
            {
                // 充電ディスプレイなので1～2見た目設定
                BatteryCharging.enabled = false;
                Battery1.enabled = true;
                Battery2.enabled = true;
                Battery3.enabled = false;
            }
            else if (SystemInfo.batteryLevel >= 0.1f)
            {
                // 充電ディスプレイなので1見た目設定
                BatteryCharging.enabled = false;
                Battery1.enabled = true;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
            else
            {
                // 電池が無くなったら全ての画像をオフ
                BatteryCharging.enabled = false;
                Battery1.enabled = false;
                Battery2.enabled = false;
                Battery3.enabled = false;
            }
        }
    }
}
