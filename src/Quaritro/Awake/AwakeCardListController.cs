/*
 * Card list variant used to pick a card to awaken. Entering the scene runs the base list setup and
 * then a one-time tutorial popup. Before each repaint, every card is marked selectable only if
 * another copy could serve as material. Choosing a card opens the awake detail scene with that
 * card.
 */
using System.Collections;
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Card.CardList;
using Quaritro.Guide;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Awake
{
  public class AwakeCardListController : CardListController
  {
    [Header("Prefab")]
    [SerializeField]
    private Tutorial.TutorialPopup pfTutorialPopup;

    public override IEnumerator OnEnterScene()
    {
      yield return (object) base.OnEnterScene();
      // The tutorial runs only after the base list setup has finished.
      yield return (object) this.ShowTutorialPopupIfNeeded();
    }

    protected override void OnSelectCard(CardSummaryDto detail, bool isEnableEvolve)
    {
      // The selected card summary itself becomes the next scene's parameter.
      SceneTransitionManager.GotoScene(SceneType.AwakeDetail, (object) detail, new TransitionType?());
    }

    protected override void RepaintItems(bool resetSelection)
    {
      using (List<CardSummaryDto>.Enumerator enumerator = this.CardList.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          CardSummaryDto dto = enumerator.Current;
          // Copies that can serve as material share m_card_id and rarity but have a different
          // card_number. They must also not be in use (use_flag null or false), not be protected,
          // and not be at their max limit break.
          List<CardSummaryDto> cardSummaryDtoList2 = this.CardList.FindAll((System.Predicate<CardSummaryDto>) (c => (true != c.use_flag.GetValueOrDefault() || !c.use_flag.HasValue) && !c.protect_flag && c.limit_break != c.max_limit_break_count && c.m_card_id == dto.m_card_id && c.card_number != dto.card_number && c.rarity == dto.rarity));
          // A card is selectable when such a copy exists and its own limit_break is below 4. For
          // example, a card at limit_break 4 is never selectable, whatever copies exist.
          dto.IsSelectable = cardSummaryDtoList2.Count > 0 && dto.limit_break < 4;
        }
      }
      base.RepaintItems(resetSelection);
    }

    private IEnumerator ShowTutorialPopupIfNeeded()
    {
      // The popup shows only while the Awake guide step is exactly 9.
      if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.Awake) != 9)
        yield break;
      TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_Card_Awake_1.png", ResourceDownloader.QueueType.Default);
      yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
      Tutorial.TutorialPopup popup = UpperViewManager.CreateAndShow<Tutorial.TutorialPopup>(this.pfTutorialPopup, UpperViewMode.Popup, UpperViewLayer.Popup, (System.Action) null);
      List<Tutorial.TutorialPopupData> popupDataList = new List<Tutorial.TutorialPopupData>() { new Tutorial.TutorialPopupData("Img_Tutorial_Popup_Card_Awake_1.png") };
      popup.tutorialPopupListerView.SetItemList(popupDataList);
      // Closing the popup destroys it.
      popup.onTapCloseButton.AddListener((UnityAction) (() => UpperViewManager.HideAndDestroy(((Component) popup).gameObject)));
      // The guide step advances right after the popup is shown, without waiting for it to close.
      yield return SingletonBehaviour<ContentsDataManager>.Instance.UserData.ProceedGuideStep(GuideType.Awake);
    }
  }
}
