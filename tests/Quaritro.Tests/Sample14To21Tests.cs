// Samples 14 to 21 (12 and 20 need a server): item listers and selectors, the card selector, carousels, banners and the numeric inputs.
using System.Collections.Generic;
using System.Linq;
using CyviRen.Sample16;
using CyviRen.Sample18;
using CyviRen.Sample19;
using RALDATOR.UI;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class Sample14To21Tests
    {
        static string Name(Component cell)
        {
            return Game.Child(cell, "nameText").GetComponent<Text>().text;
        }

        static void Flick(GameObject target, float dx)
        {
            // A press, then a release dx away 0.1 s later. Negative dx goes to the next item.
            var data = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left, position = new Vector2(500, 300) };
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            Game.Wait(0.1f);
            data.position = new Vector2(500 + dx, 300);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            // Leaves time for the carousel to settle before its index is read.
            Game.Wait(0.5f);
        }

        [Fact]
        public void Sample14_BothListersShowTheSameNumberedItems()
        {
            Game.Goto(SceneType.Sample14_ItemLister);
            var layout = Game.Find<CyviRen.Sample14.ItemListerView1>();
            Assert.Equal(Enumerable.Range(1, 30).Select(i => "アイテム" + i), layout.GetCellList().Select(Name));

            var recycle = Game.Find<CyviRen.Sample14.ItemListerView2>();
            Assert.Equal(30, recycle.currentDataList.Count);
            Assert.Equal("アイテム1", Name(recycle.GetCellByIndex(0)));
            Assert.Equal("アイテム3", Name(recycle.GetCellByIndex(2)));
        }

        [Fact]
        public void Sample15_SingleSelectionReplacesAndMultiSelectionAdds()
        {
            Game.Goto(SceneType.Sample15_ItemSelector);
            var single = Game.Find<CyviRen.Sample15.ItemSelectorView1>();
            var multi = Game.Find<CyviRen.Sample15.ItemSelectorView2>();
            Game.Logs.Clear();
            bool Marked(Component cell) => Game.Child(cell, "selectedMark").activeSelf;

            Game.Click(Game.Child(single.GetCellByIndex(0), "button"));
            // In the single selector the second tap replaces the first.
            Game.Click(Game.Child(single.GetCellByIndex(3), "button"));
            Assert.Equal(new[] { "アイテム4" }, single.selectedDataList.Select(d => d.name));
            Assert.False(Marked(single.GetCellByIndex(0)));
            Assert.True(Marked(single.GetCellByIndex(3)));
            Assert.True(Game.Logged("ItemSelectorView1 Tapped:アイテム1") && Game.Logged("ItemSelectorView1 Tapped:アイテム4"));

            Game.Click(Game.Child(multi.GetCellByIndex(1), "button"));
            Game.Click(Game.Child(multi.GetCellByIndex(4), "button"));
            Assert.Equal(new[] { "アイテム2", "アイテム5" }, multi.selectedDataList.Select(d => d.name));
            Assert.True(Marked(multi.GetCellByIndex(1)) && Marked(multi.GetCellByIndex(4)));
            Assert.True(Game.Logged("ItemSelectorView2 Selected Count:2"));
        }

        [Fact]
        public void Sample16_CardSelectorFiltersSortsSelectsUpToItsMaximumAndDiscards()
        {
            Game.Goto(SceneType.Sample16_CardSelector);
            var selector = Game.Find<CharaSelectorView>();
            Assert.Equal("0/3", Game.TextOf("selectionCountText"));
            Assert.Equal(200, selector.currentDataList.Count);

            // The even-id filter halves the 200 to 100.
            Game.Tap("showEvenIdToggle");
            Assert.True(selector.currentDataList.All(d => d.possess_id % 2 == 0));
            Assert.Equal(100, selector.currentDataList.Count);
            // Both filters apply together.
            Game.Tap("showOneCharIdToggle");
            Assert.Equal(new[] { 4, 14, 24 }, selector.currentDataList.Take(3).Select(d => d.possess_id));
            Game.Tap("showEvenIdToggle");
            Game.Tap("showOneCharIdToggle");
            Game.Tap("sortByPossessIdToggle");
            Game.Tap("sortByCharaIdToggle");
            Assert.Equal(new[] { 1, 6, 11 }, selector.currentDataList.Take(3).Select(d => d.possess_id));
            // A second tap of the sort toggle goes back to possess id order.
            Game.Tap("sortByCharaIdToggle");
            Assert.Equal(new[] { 1, 2, 3 }, selector.currentDataList.Take(3).Select(d => d.possess_id));

            void Press(int index) => Game.Click(Game.Child(selector.GetCellByIndex(index), "longTapButton"));
            Press(4);
            Assert.Empty(selector.selectedDataList);
            // The fourth press is over the maximum of 3: ignored, and the rest of the cells are
            // masked.
            foreach (var i in new[] { 0, 1, 2, 3 }) Press(i);
            Assert.Equal(new[] { 1, 2, 3 }, selector.selectedDataList.Select(d => d.possess_id));
            Assert.Equal("3/3", Game.TextOf("selectionCountText"));
            Assert.True(Game.Child(selector.GetCellByIndex(3), "unselectableMask").activeSelf);

            Game.Tap("discardButton");
            // 200 - 3 discarded = 197, starting at the first unselected one, 4.
            Assert.Equal(197, selector.currentDataList.Count);
            Assert.Equal(4, selector.currentDataList[0].possess_id);
            Assert.Empty(selector.selectedDataList);
            Assert.Equal("0/3", Game.TextOf("selectionCountText"));
        }

        [Fact]
        public void Sample17_CarouselStartsAtItsThirdItemAndTheListerCarouselShowsTheItems()
        {
            Game.Goto(SceneType.Sample17_Carousel);
            var carousel = Game.GetField<Carousel>(Game.Find<CyviRen.Sample17.Sample17Controller>(), "_carousel");
            // Index 2 is its third item.
            Assert.Equal(2, carousel.currentIndex);

            var lister = Game.Find<CyviRen.Sample17.ItemListerView>();
            Assert.Equal(Enumerable.Range(1, 5).Select(i => "アイテム" + i), lister.GetCellList().Select(Name));
            Assert.Equal("アイテム1", lister.GetCenteredData().name);
            lister.ScrollTo(3);
            Assert.Equal("アイテム4", lister.GetCenteredData().name);
        }

        [Fact]
        public void Sample18_BannersMoveOnFlicksAndReportTheirActionWhenTapped()
        {
            Game.Goto(SceneType.Sample18_FlickBanner);
            var banner = Player.PlayerHost.Find("scrollBanner2").GetComponent<ScrollBannerView>();
            Assert.Equal(5, banner.GetCellList().Count);
            Assert.Equal(0, banner.carousel.currentIndex);

            Flick(banner.GetCellByIndex(0).gameObject, -250);
            Assert.Equal(1, banner.carousel.currentIndex);
            Flick(banner.GetCellByIndex(1).gameObject, 250);
            // From index 0 a flick back wraps to the last banner, 4.
            Flick(banner.GetCellByIndex(0).gameObject, 250);
            Assert.Equal(4, banner.carousel.currentIndex);
            // The other banner doesn't move with this one.
            Assert.Equal(0, Player.PlayerHost.Find("scrollBanner1").GetComponent<ScrollBannerView>().carousel.currentIndex);

            Game.Logs.Clear();
            Game.Click(Game.Child(banner.GetCenteredCell(), "button"));
            // The centred cell is index 4, whose action is Action5.
            Assert.True(Game.Logged("Banner clicked. Action : Action5"));
        }

        [Fact]
        public void Sample19_ExpandCarouselEnlargesTheCentredItem()
        {
            Game.Goto(SceneType.Sample19_CustomCarousel);
            var carousel = Game.Find<ExpandCarousel>();
            var items = carousel.items;
            // The centred item is drawn at 1.25 and the others at 1.
            Assert.Equal(1.25f, items[0].localScale.x, 2);

            Flick(items[0].gameObject, -250);
            Assert.Equal(1, carousel.currentIndex);
            Assert.Equal(1.25f, items[1].localScale.x, 2);
            Assert.Equal(1f, items[0].localScale.x, 2);
            // The centred item is moved to the last sibling, which Unity UI draws on top.
            Assert.Equal(items[1], items[1].parent.GetChild(items[1].parent.childCount - 1));
        }

        [Fact]
        public void Sample21_StepperStaysWithinItsRangeAndTheDateFollowsTheWheels()
        {
            Game.Goto(SceneType.Sample21_InputComponents);
            var stepper = Game.Find<NumericStepper>();
            var changes = new List<int>();
            stepper.onChangeValue.AddListener(changes.Add);
            Assert.Equal("50", Game.Child(stepper, "text").GetComponent<Text>().text);
            Game.Tap("plusButton");
            Game.Tap("minusButton");
            Game.Tap("minusButton");
            Assert.Equal("49", Game.Child(stepper, "text").GetComponent<Text>().text);
            stepper.currentValue = 150;
            Assert.Equal(100, stepper.currentValue);
            Assert.Equal("100", Game.Child(stepper, "text").GetComponent<Text>().text);
            // 50 + 1 = 51, then 50 and 49. 150 is clamped to the maximum of 100, and the listener
            // gets the clamped value.
            Assert.Equal(new[] { 51, 50, 49, 100 }, changes);

            Assert.Equal("2000/01/01", Game.TextOf("currentDateText"));
            var date = Game.Find<DrumRollDateInput>();
            ScrollSnapper Wheel(string name) => Game.Child(date, name).GetComponentInChildren<ScrollSnapper>();
            // Day index 30 is the 31st.
            Wheel("dayInput").UpdateSnapIndex(0, 30, true);
            Game.Wait(0.1f);
            Assert.Equal("2000/01/31", Game.TextOf("currentDateText"));
            Wheel("yearInput").UpdateSnapIndex(0, 5, true);
            Wheel("monthInput").UpdateSnapIndex(0, 1, true);
            Game.Wait(0.1f);
            // Month index 1 is February, where day 31 is clamped to 28 in 1985, not a leap year.
            Assert.Equal("1985/02/28", Game.TextOf("currentDateText"));
            Assert.Equal(new System.DateTime(1985, 2, 28), date.currentDate);
        }
    }
}
