/*
 * Confirmation popup for spending one story key. It shows the owned count before and after, loads
 * the key icon into both images, and runs the release callback on OK only when a key is owned.
 * Categories other than main and sub close it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Story
{
  public class StoryUseKeyConfirmPopup : PopupBase
  {
    [SerializeField]
    private Text _itemCountBefore;
    [SerializeField]
    private Text _itemCountAfter;
    [SerializeField]
    private RawImage _itemIconBefore;
    [SerializeField]
    private RawImage _itemIconAfter;
    [SerializeField]
    private Button _okButton;
    [SerializeField]
    private Button _cancelButton;

    public Button YesButton
    {
      get
      {
        return this._okButton;
      }
    }

    /// <summary>
    /// With 3 keys, the before label reads 3 and the after label reads 2. OK is disabled below one
    /// key, and both buttons close the popup after acting.
    /// </summary>
    public void Initialize(StoryPartCategory part, UnityEngine.Events.UnityAction releaseStory)
    {
      if (part != StoryPartCategory.main && part != StoryPartCategory.sub)
      {
        this.gameObject.SetActive(false);
        this.HideAndDestroySelf((System.Action) null);
      }
      else
      {
        int keyItemId = this.GetKeyItemId(part);
        this._itemCountBefore.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(keyItemId));
        this._itemCountAfter.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(keyItemId) - 1);
        TextureLoader.Item.LoadOrDownload(keyItemId, (System.Action<Texture2D>) (texture =>
        {
          this._itemIconBefore.texture = (Texture) texture;
          this._itemIconAfter.texture = (Texture) texture;
        }));
        this._cancelButton.onClick.AddListener((UnityEngine.Events.UnityAction) (() => this.HideAndDestroySelf((System.Action) null)));
        // The key count is read once here, so hasEnough does not change while the popup stays
        // open.
        bool hasEnough = ItemManager.CountOwnItems(keyItemId) >= 1;
        this._okButton.interactable = hasEnough;
        this._okButton.onClick.AddListener((UnityEngine.Events.UnityAction) (() =>
        {
          if (releaseStory != null && hasEnough)
            releaseStory();
          this.HideAndDestroySelf((System.Action) null);
        }));
      }
    }

    /// <summary>
    /// Any category other than main or sub throws; Initialize filters those out before calling
    /// this.
    /// </summary>
    private int GetKeyItemId(StoryPartCategory part)
    {
      switch (part)
      {
        case StoryPartCategory.main:
          return MItemData.ItemIdStoryKeyMain;
        case StoryPartCategory.sub:
          return MItemData.ItemIdStoryKeySub;
        default:
          throw new System.SystemException("Unexpected StoryPartCategory: " + (object) part);
      }
    }

    /// <summary>
    /// The back key runs the cancel button's listeners, so it closes the popup the same way Cancel
    /// does.
    /// </summary>
    public override void OnClickBackKey()
    {
      base.OnClickBackKey();
      if (!((UnityEngine.Object) this._cancelButton != (UnityEngine.Object) null))
        return;
      this._cancelButton.onClick.Invoke();
    }
  }
}
