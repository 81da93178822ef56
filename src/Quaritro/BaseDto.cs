/*
 * Base response object whose property setters push server data into the shared ContentsDataManager
 * instead of storing it. Deserializing a response into any subclass runs these setters. As a side
 * effect, player and common data update globally and local notifications are scheduled or
 * cancelled. The getters read back from the same shared store.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro
{
    public class BaseDto
    {
        public PlayerData player
        {
            get
            {
                return ContentsDataManager.Instance.playerData;
            }
            set
            {
                // A null player leaves existing data untouched. The first non-null value is stored
                // as the object itself, and later ones are copied field by field, so holders of
                // the existing object see the update.
                if (value == null) { return; }

                if (ContentsDataManager.Instance.playerData == null)
                {
                    ContentsDataManager.Instance.playerData = value;
                    return;
                }

                ContentsDataManager.Instance.playerData.first_name = value.first_name;
                ContentsDataManager.Instance.playerData.last_name = value.last_name;
                ContentsDataManager.Instance.playerData.nickname = value.nickname;
                ContentsDataManager.Instance.playerData.lp = value.lp;
                ContentsDataManager.Instance.playerData.sp = value.sp;
                ContentsDataManager.Instance.playerData.need_exp = value.need_exp;
                ContentsDataManager.Instance.playerData.current_exp = value.current_exp;
                // A card_limit of 0 or less is treated as absent and keeps the previous limit.
                if (value.card_limit > 0)
                {
                    ContentsDataManager.Instance.playerData.card_limit = value.card_limit;
                }
                ContentsDataManager.Instance.playerData.rank = value.rank;
            }
        }

        public CommonData common
        {
            get
            {
                return ContentsDataManager.Instance.commonData;
            }
            set
            {
                if (value == null)
                {
                    return;
                }
                // Rejects a whole common update that would move the tutorial step backwards.
                // Example: with step 5 stored, an incoming 3 is ignored, but an incoming 0 is
                // accepted.
                if (ContentsDataManager.Instance.commonData != null &&
                        ContentsDataManager.Instance.commonData.tutorial != null &&
                        value.tutorial != null &&
                        ContentsDataManager.Instance.commonData.tutorial.step > value.tutorial.step &&
                        value.tutorial.step != 0)
                {
                    return;
                }
                ContentsDataManager.Instance.commonData = value;
            }
        }

        public List<LocalNotification> local_notification_list
        {
            set
            {
                if (value == null || value.Count == 0) { return; }

                foreach (var notification in value)
                {

                    switch (notification.action)
                    {
                        case LocalNotification.ActionType.set:
                            // Reservations happen only when the stored PushNotificationActive
                            // preference is 1, while cancellations run regardless.
                            if (PlayerPrefs.GetInt("PushNotificationActive") == 1)
                            {
                                LocalPushHelper.ReserveLocalPush(notification.message, notification.delay, notification.type);
                            }

                            break;
                        case LocalNotification.ActionType.cancel:
                            LocalPushHelper.CancelLocalPush(notification.type);
                            break;
                    }
                }

            }
        }
        public PlayerDataUpdate player_update;
    }
}
