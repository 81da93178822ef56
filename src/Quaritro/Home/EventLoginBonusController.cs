/*
 * Builds the event (limited-period) login bonus panel on top of the shared character, background
 * and deadline setup in the base class. Initialize loads a header texture keyed by the bonus id
 * and stores login_count in PlayerPrefs under "LOGIN_COUNT", which each cell reads while drawing
 * to mark today's and already-received rewards. It then shows one of four layouts chosen by how
 * many items the bonus has. PlayEffect is meant to run after Initialize: it freezes the visible
 * lists, animates today's cells, and after two seconds enables a full-screen tap that reports true
 * through the static callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using RALDATOR.UI;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Home
{
    public class EventLoginBonusController : LoginBonusControllerBase
    {
        #region Field
        // ==================================================
        // Objects

        [Header("Objects")]
        [SerializeField]
        GameObject _7daysItemArea;
        [SerializeField]
        GameObject _10daysItemArea;
        [SerializeField]
        GameObject _15daysItemArea;

        // ==================================================
        // Images

        [Header("Images")]
        [SerializeField]
        RawImage _headerImage;

        // ==================================================
        // Labels

        [Header("Labels")]
        [SerializeField]
        GraphicCollider _tapScreenCollider;
        [SerializeField]
        GameObject _goTapScreen;
        [SerializeField]
        Text _discription;
        [SerializeField]
        GameObject _titleLabel;
        [SerializeField]
        EventLoginBonusItemListerView _itemLister1Day;
        [SerializeField]
        EventLoginBonusItemListerView ItemListView7dayUpper;
        [SerializeField]
        EventLoginBonusItemListerView ItemListView7dayLower;
        [SerializeField]
        EventLoginBonusItemListerView ItemListView10day;
        [SerializeField]
        EventLoginBonusItemListerView ItemListView15day;

        #endregion

        #region Event

        /// <summary>
        /// Static, so one callback is shared by every instance; SetTapScreenCallback assigns rather
        /// than adds, so each call replaces the previous handler.
        /// </summary>
        public static event System.Action<bool> _tapScreen;

        public void SetTapScreenCallback(System.Action<bool> tapScreen_)
        {
            _tapScreen = tapScreen_;
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(LoginBonus data)
        {
            base.Initialize(data);
            // For a bonus id of 12 the path is "login_bonus/header_login_bonus_12.png"; the scene
            // controller registers this same path for download before any panel is created.
            RALDATOR.ResourceLoader.TextureLoader.Default.Load("login_bonus/header_login_bonus_" + data.m_login_bonus_id + ".png", _headerImage);
            // Must be written before the lists below are filled, because
            // EventLoginBonusItemCell.DrawData compares each item's clear_login_count against this
            // value.
            PlayerPrefs.SetInt("LOGIN_COUNT", data.login_count);

            _discription.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("common_loginbonus_discription");

            // Every layout is hidden and the title is shown before one layout is chosen, so only
            // the chosen area is visible; only the 15-day layout hides the title again.
            _titleLabel.SetActive(true);
            _itemLister1Day.gameObject.SetActive(false);
            _7daysItemArea.SetActive(false);
            _10daysItemArea.SetActive(false);
            _15daysItemArea.SetActive(false);

            // 1 item uses the single layout, 2–7 the 7-day layout, 8–10 the 10-day layout, and
            // more than 10 the 15-day layout; an empty list also falls into the 7-day branch.
            if (data.item_list.Count == 1)
            {
                this.SetDataTo1DayLayout(data.item_list);
            }
            else if (data.item_list.Count <= 7)
            {
                this.SetDataTo7DaysLayout(data.item_list);
            }
            else if (data.item_list.Count <= 10)
            {
                this.SetDataTo10DaysLayout(data.item_list);
            }
            else
            {
                this.SetDataTo15DaysLayout(data.item_list);
            }
        }

        #endregion

        #region Private Method

        private void SetDataTo1DayLayout(List<LoginBonus.LoginGiveBonus> items)
        {
            _itemLister1Day.gameObject.SetActive(true);
            _itemLister1Day.SetItemList(items);
        }

        private void SetDataTo7DaysLayout(List<LoginBonus.LoginGiveBonus> items)
        {
            _7daysItemArea.SetActive(true);
            // 5 or 6 items put 3 in the upper row, any other count puts 4 there: 7 gives 4+3, 6
            // gives 3+3, 5 gives 3+2, 3 gives 3+0.
            var countPerLine = new[] { 5, 6 }.Contains(items.Count) ? 3 : 4;
            // Clamped at zero so lists shorter than the upper row give an empty lower row instead
            // of a negative count.
            var restCount = Mathf.Max(0, items.Count - countPerLine);
            var upperItems = items.Take(countPerLine).ToList();
            var lowerItems = items.Skip(countPerLine).Take(restCount).ToList();
            ItemListView7dayUpper.SetItemList(upperItems);
            ItemListView7dayLower.SetItemList(lowerItems);
        }

        private void SetDataTo10DaysLayout(List<LoginBonus.LoginGiveBonus> items)
        {
            _10daysItemArea.SetActive(true);
            // The first GridLayoutGroup under the newly activated area gets a constraint count of
            // 4 for 8 items and 5 for 9 or 10.
            _10daysItemArea.GetComponentInChildren<GridLayoutGroup>().constraintCount = items.Count < 9 ? 4 : 5;
            ItemListView10day.SetItemList(items);
        }

        private void SetDataTo15DaysLayout(List<LoginBonus.LoginGiveBonus> items)
        {
            _15daysItemArea.SetActive(true);
            ItemListView15day.SetItemList(items);
            _titleLabel.SetActive(false);
        }

        #endregion

        #region Public Method

        /// <summary>
        /// 演出を再生する
        /// </summary>
        public void PlayEffect()
        {
            // All five views are passed, but SetListViewEffect skips any that are inactive, so
            // only the layout chosen in Initialize plays.
            this.SetListViewEffect(_itemLister1Day);
            this.SetListViewEffect(ItemListView7dayUpper);
            this.SetListViewEffect(ItemListView7dayLower);
            this.SetListViewEffect(ItemListView10day);
            this.SetListViewEffect(ItemListView15day);

            StartCoroutine(CoActivateTapScreen());
        }

        private void SetListViewEffect(EventLoginBonusItemListerView listView)
        {
            // Views under hidden areas are inactive in the hierarchy and are left untouched.
            if (!listView.gameObject.activeInHierarchy)
            {
                return;
            }
            // Turns the layout group off before cells are moved to the last sibling, otherwise the
            // group would re-place the cells in their new sibling order.
            listView.FixLayout();

            // ToList is needed because ForEach is a List method, not a LINQ one.
            listView.GetCellList()
                .Where(cell => cell.isToday)
                .ToList()
                .ForEach(cell => cell.PlayLoginBonusEffect());
        }

        IEnumerator CoActivateTapScreen()
        {
            // For the first two seconds a tap does nothing, because the listener and the tap
            // object are only set up after the wait.
            yield return new WaitForSeconds(2f);
            // Each call to PlayEffect adds another listener to the same collider.
            _tapScreenCollider.AddEventListener(UnityEngine.EventSystems.EventTriggerType.PointerClick, _ =>
            {
                RALDATOR.Sound.SoundManager.SystemSE.Play(RALDATOR.Sound.SystemSEType.ButtonPositive);
                // The scene controller's handler destroys this panel and lets the next bonus show.
                _tapScreen(true);
            });
            _goTapScreen.SetActive(true);
        }
        #endregion
    }
}
