/*
 * Draws one voice entry in a character's voice album and decides what a tap on it does. DrawData
 * stores the entry in _data, tints the button and icon white or gray by IsPlayable, sets the lock
 * and new badges, and rebinds the click handler. Tapping a playable voice plays it on the shared
 * Home.HomeCharacter, or opens an explanation popup if the voice is full-screen only. Tapping a
 * locked voice shows an alert chosen by condition_type. That alert can lead to the kizuna popup,
 * the shop, the dress-up scene or the card list. IsPlayable reads _data, so it reflects whatever
 * DrawData last stored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Chara;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Album.Voice
{
  public class AlbumVoiceItemController : ItemListerCell<AlbumVoiceDto>
  {
    /// <summary>
    /// Prefab created when the player accepts the intimacy release alert.
    /// </summary>
    [SerializeField]
    private KizunaRankReleaseConditionPopup pfKizunaRankReleaseConditionPopup;

    [SerializeField]
    private Image _voiceIconImage;

    [SerializeField]
    private GameObject _lockIcon;

    [SerializeField]
    private GameObject _newReleaseIcon;

    [SerializeField]
    private Text _nameLabel;

    [SerializeField]
    private Button _voiceButton;

    /// <summary>
    /// Prefab created by ShowIsFullScreenAlert for voices that only play in full-screen mode.
    /// </summary>
    [SerializeField]
    private Common.ExplanImagePopup _explanFullScreenPopup;

    /// <summary>
    /// Image path handed to the full-screen explanation popup.
    /// </summary>
    private const string EXPLAN_FULLSCREEN_IMAGE_PATH = "tutorial/body/tutorial_home_fullscreenmode_01.png";

    private Home.HomeCharacter _live2DChara;

    private bool IsGrayOut;

    /// <summary>
    /// Entry from the latest DrawData call; IsPlayable reads it, including when a tap is handled.
    /// </summary>
    private AlbumVoiceDto _data;

    /// <summary>
    /// Default voices are always playable, costume voices need both release and a costume match,
    /// and every other type follows is_released. For example, a released costume voice with
    /// condition_value 12 plays only while home_chara.m_costume_id is 12.
    /// </summary>
    private bool IsPlayable
    {
      get
      {
        VoiceConditionType conditionType = this._data.condition_type;
        int? condition_value;
        switch (conditionType)
        {
          case VoiceConditionType.Default:
            return true;
          case VoiceConditionType.costume:
            int? home_costume_id;
            int num;
            if (this._data.is_released)
            {
              condition_value = this._data.condition_value;
              home_costume_id = SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto.home_chara.m_costume_id;
              // num is 1 only when condition_value has a value equal to the home costume id; a
              // null home costume id compares as 0 through GetValueOrDefault.
              num = condition_value.GetValueOrDefault() == home_costume_id.GetValueOrDefault() & condition_value.HasValue ? 1 : 0;
            }
            else
              num = 0;
            return num != 0;
          default:
            return this._data.is_released;
        }
      }
    }

    protected override IEnumerator DrawData(AlbumVoiceDto data)
    {
      AlbumVoiceItemController voiceItemController = this;
      voiceItemController._data = data;
      voiceItemController._nameLabel.text = data.title;
      Image component1 = ((Component) voiceItemController._voiceButton).GetComponent<Image>();
      CommonButtonAction component2 = ((Component) voiceItemController._voiceButton).GetComponent<CommonButtonAction>();
      // Marks Default voices, which never get a lock or a new badge.
      bool flag = data.condition_type == VoiceConditionType.Default;
      if (voiceItemController.IsPlayable)
      {
        // The new badge shows only for unread, non-Default voices that can be played now.
        voiceItemController._newReleaseIcon.SetActive(!data.read_flag && !flag);
        ((Graphic) component1).color = Color.white;
        ((Graphic) voiceItemController._voiceIconImage).color = Color.white;
        component2.soundTiming = CommonButtonAction.SoundTiming.None;
      }
      else
      {
        // Locked entries never show the new badge, even if unread.
        voiceItemController._newReleaseIcon.SetActive(false);
        ((Graphic) component1).color = Color.gray;
        ((Graphic) voiceItemController._voiceIconImage).color = Color.gray;
        component2.soundTiming = CommonButtonAction.SoundTiming.Default;
        component2.soundType = CommonButtonAction.SoundType.Default;
      }
      // The lock follows is_released rather than IsPlayable, so a released costume voice is grayed
      // out while another costume is worn but shows no lock.
      voiceItemController._lockIcon.SetActive(!data.is_released && !flag);
      VoiceConditionType conditionType = data.condition_type;
      // The condition is captured for the handler below. Listeners are cleared first so that a
      // cell drawn again keeps only the handler for its current entry.
      int? conditionValue = data.condition_value;
      ((UnityEventBase) voiceItemController._voiceButton.onClick).RemoveAllListeners();
      ((UnityEvent) voiceItemController._voiceButton.onClick).AddListener((UnityAction) (() =>
      {
        // Playability is checked again at tap time, so a costume change after drawing is taken
        // into account.
        if (this.IsPlayable)
        {
          if (this.IsFullScreen(data.m_voice_id))
          {
            this.ShowIsFullScreenAlert();
          }
          else
          {
            Home.HomeCharacter.Instance.PlayAction(data);
          }
        }
        else
        {
          // A locked entry without a condition value ignores the tap. Default voices also have a
          // null value, but they never reach this branch because they are always playable.
          if (!conditionValue.HasValue)
            return;
          // Master data maps the voice to its chara voice id and then to a condition description;
          // the exchange and none cases show that description.
          int charaVoiceId = Model.MasterDataRepository.charaVoice.FindAll().FirstOrDefault(x => x.m_voice_id == data.m_voice_id).m_chara_voice_id;
          string description = Model.MasterDataRepository.charaVoiceCondition.FindAll().FirstOrDefault(x => x.m_chara_voice_id == charaVoiceId).description;
          string text = SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title");
          switch (conditionType)
          {
            case VoiceConditionType.intimacy:
              // The intimacy message is formatted with condition_value; accepting opens the kizuna
              // popup with the character id and the current intimacy.
              AlertManager.ShowYesNoAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_release_alert_title"), string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_release_alert_message_intimacy"), (object) conditionValue.Value), SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_release_alert_positive_button"), SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"), (Action<bool>) (isPositive =>
              {
                if (!isPositive)
                  return;
                UpperViewManager.CreateAndShow<KizunaRankReleaseConditionPopup>(this.pfKizunaRankReleaseConditionPopup, UpperViewMode.Popup, UpperViewLayer.Popup, (Action) null).Init(data.m_chara_id, data.chara_intimacy.intimacy.current);
              }));
              break;
            case VoiceConditionType.costume:
              this.ShowNoAcquireAlert(data);
              break;
            case VoiceConditionType.exchange:
              // Accepting opens the shop's medal-exchange display on its Voice tab.
              AlertManager.ShowYesNoAlert(text, description, SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_shop"), SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"), (Action<bool>) (agreed =>
              {
                if (!agreed)
                  return;
                SceneTransitionManager.GotoScene(SceneType.ShopList, (object) new Shop.ShopListSceneParams(Shop.ShopDisplayType.exchange_medal, new Shop.ShopUseMedal.TabType?(Shop.ShopUseMedal.TabType.Voice)), new TransitionType?());
              }));
              break;
            case VoiceConditionType.none:
              // No path to unlock is offered, only the description.
              AlertManager.ShowConfirmAlert(text, description);
              break;
            // Default voices are playable, so this case is not reached from a locked tap.
            case VoiceConditionType.Default:
              break;
            default:
              // Any other condition type throws from inside the click handler.
              throw new ArgumentOutOfRangeException("Invalid condition_type: " + (object) conditionType);
          }
        }
      }));
      yield break;
    }

    /// <summary>
    /// A released costume voice that is locked only because another costume is worn offers the
    /// dress-up costume tab. An unreleased one names the source card and the costume, and it offers
    /// the card list only if the user owns that card.
    /// </summary>
    private void ShowNoAcquireAlert(AlbumVoiceDto data)
    {
      ExternalTextController instance = SingletonBehaviour<ExternalTextController>.Instance;
      if (data.is_released)
      {
        AlertManager.ShowYesNoAlert(instance.GetText("confirm_popup_title"), string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_confirm_alert_message_costume"), (object) data.MCostume.description), instance.GetText("album_voice_goto_costume"), instance.GetText("common_button_close"), (Action<bool>) (yes =>
        {
          if (!yes)
            return;
          SceneTransitionManager.GotoScene(SceneType.CharaDressUp, (object) new CharaDressUp.CharaDressUpSceneParams(data.m_chara_id, CharaDressUp.TabType.Costume), new TransitionType?(TransitionType.FadeBlack));
        }), UpperViewLayer.Alert, AlertManager.SizeType.Small);
      }
      else
      {
        string message = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_release_alert_message_costume"), (object) data.SourceCardData.card_name, (object) data.MCostume.description);
        // Ownership means some entry in CardManager.UCardList has the source card's m_card_id.
        if (((IEnumerable<CardSummaryDto>) CardManager.UCardList).Any<CardSummaryDto>((Func<CardSummaryDto, bool>) (c => c.m_card_id == data.SourceCardData.m_card_id)))
          AlertManager.ShowYesNoAlert(instance.GetText("album_voice_release_alert_title"), message, instance.GetText("goto_card_list"), instance.GetText("common_button_close"), (Action<bool>) (yes =>
          {
            if (!yes)
              return;
            SceneTransitionManager.GotoScene(SceneType.CardList, (object) null, new TransitionType?(TransitionType.FadeBlack));
          }), UpperViewLayer.Alert, AlertManager.SizeType.Small);
        else
          AlertManager.ShowConfirmAlertClose(SingletonBehaviour<ExternalTextController>.Instance.GetText("album_voice_release_alert_title"), message);
      }
    }

    /// <summary>
    /// Checks the home character's voice list; a voice that is not listed counts as not full-screen
    /// only.
    /// </summary>
    private bool IsFullScreen(int m_voice_id)
    {
      Home.HomeCharaDto.HomeVoiceDto homeVoiceDto = SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto.home_chara.home_voice_list.FirstOrDefault<Home.HomeCharaDto.HomeVoiceDto>((Func<Home.HomeCharaDto.HomeVoiceDto, bool>) (d => d.m_voice_id == m_voice_id));
      return homeVoiceDto != null && homeVoiceDto.fullscreen_only_flag;
    }

    /// <summary>
    /// The popup's button moves to the Home scene with a black fade.
    /// </summary>
    private void ShowIsFullScreenAlert()
    {
      Common.ExplanImagePopup explanImagePopup = UpperViewManager.CreateAndShow<Common.ExplanImagePopup>(this._explanFullScreenPopup, UpperViewMode.Popup, UpperViewLayer.Popup, (Action) null);
      explanImagePopup.Initialize(EXPLAN_FULLSCREEN_IMAGE_PATH, SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"), (Action) (() => SceneTransitionManager.GotoScene(SceneType.Home, (object) null, new TransitionType?(TransitionType.FadeBlack))), SingletonBehaviour<ExternalTextController>.Instance.GetText("goto_home"));
    }
  }
}
