/*
 * Builds one character's voice album scene on entry. It takes the character's album data from the
 * ContentsDataManager cache, or fetches and caches it when it belongs to another character or a
 * refresh is asked for. Every displayable voice in master data is merged with the server's
 * released list to make the display entries. Released voice files are downloaded, and the home
 * character is set up with the voices that have motions for the used costume. The list view then
 * gets the entries, and a filter button can narrow them to playable ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.CharaDetail;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Album.Voice
{
  public class AlbumVoiceListController : SceneControllerBase
  {
    [SerializeField]
    private AlbumVoiceItemListerView _listerView;

    [Header("Button")]
    [SerializeField]
    private Button _filterButton;

    [Header("Label")]
    [SerializeField]
    private Text _charaNameText;

    [Header("Image")]
    [SerializeField]
    private RawImage _charaImage;

    [SerializeField]
    private Image _filterActiveImage;

    /// <summary>
    /// Album data for the current character, either taken from the cache or just fetched.
    /// </summary>
    [Header("Objects")]
    private AlbumListDto Dto;

    private List<AlbumVoiceDto> _voiceList;

    private bool _isFilterActive;

    public override IEnumerator OnEnterScene()
    {
      yield return base.OnEnterScene();
      // A missing scene parameter shows an error alert whose close returns to the character list.
      AlbumVoiceSceneParams p = (AlbumVoiceSceneParams) SceneTransitionManager.currentSceneParam;
      if (p == null)
      {
        AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("不正なIDです"), (Action) (() => SceneTransitionManager.GotoScene(SceneType.CharaList, (object) null, new TransitionType?())));
      }
      else
      {
        int charaId = p.m_chara_id;
        this.Dto = (AlbumListDto) SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto;
        // A refetch happens when there is no cached data, the cache belongs to another character,
        // or the caller set is_update_cache.
        if (this.Dto == null || this.Dto.m_chara_id != charaId || p.is_update_cache)
        {
          bool succeeded = false;
          yield return (object) new AlbumListApi(charaId).ConnectAndWait<AlbumListDto>((Action<bool, AlbumListDto>) ((suc, dto) =>
          {
            succeeded = suc;
            this.Dto = dto;
          }));
          // If the request fails, the coroutine ends here and the list is never filled.
          if (!succeeded)
            yield break;
          // The fetched data replaces the shared cache for later scenes.
          SingletonBehaviour<ContentsDataManager>.Instance.CharaDetailDto = this.Dto;
        }
        this._voiceList = this.Dto.album.chara_album.voice;
        CharaDetailDto.CharaIntimacy charaIntimacy = this.Dto.chara_intimacy;
        CharaDto charaDto = new CharaDto(charaId);
        this._charaNameText.text = charaDto.chara_name;
        // The id is stamped onto the data so that the cache check above matches on a later entry
        // for this character.
        this.Dto.m_chara_id = charaId;
#pragma warning disable CS0618 // Type or member is obsolete
        SingletonMonoBehaviourWithCreator<Common.NavigationController, Common.NavigationController.Factory>.Instance.SetCharaName(this.Dto.MCharaDetail.FullName);
        SingletonMonoBehaviourWithCreator<Common.NavigationController, Common.NavigationController.Factory>.Instance.SetBackButtonCallback((UnityAction) (() => SceneTransitionManager.GotoBackScene(SceneType.CharaDetail, (object) new CharaDetailSceneParams(charaId), new TransitionType?(TransitionType.FadeBlack))));
#pragma warning restore CS0618 // Type or member is obsolete
        // Reads every displayable, not-deleted master voice for this character, one query
        // placeholder per parameter.
        MVoiceDataGetDao dao = new MVoiceDataGetDao();
        dao.AddParameter((object) charaId);
        IList<MVoiceData> mCharaVoiceDataList = dao.Read<MVoiceData>();
        List<AlbumVoiceDto> displayVoiceList = new List<AlbumVoiceDto>();
        using (IEnumerator<MVoiceData> enumerator = mCharaVoiceDataList.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            MVoiceData voiceData = enumerator.Current;
            // A voice counts as released when the server's voice list contains its id; only then
            // does its read_flag carry over, and otherwise it is unread and locked.
            if (this._voiceList.Where<AlbumVoiceDto>((Func<AlbumVoiceDto, bool>) (v => v.m_voice_id == voiceData.m_voice_id)).Any<AlbumVoiceDto>())
            {
              AlbumVoiceDto albumVoiceDto = this._voiceList.Where<AlbumVoiceDto>((Func<AlbumVoiceDto, bool>) (v => v.m_voice_id == voiceData.m_voice_id)).First<AlbumVoiceDto>();
              displayVoiceList.Add(new AlbumVoiceDto()
              {
                m_voice_id = voiceData.m_voice_id,
                m_chara_id = charaId,
                chara_intimacy = charaIntimacy,
                read_flag = albumVoiceDto.read_flag,
                is_released = true,
                title = voiceData.title,
                comment = voiceData.comment,
                voice_file_name = voiceData.voice_file_name,
                condition_type = voiceData.condition_type,
                condition_value = voiceData.condition_value
              });
            }
            else
              displayVoiceList.Add(new AlbumVoiceDto()
              {
                m_voice_id = voiceData.m_voice_id,
                m_chara_id = charaId,
                chara_intimacy = charaIntimacy,
                read_flag = false,
                is_released = false,
                title = voiceData.title,
                comment = voiceData.comment,
                voice_file_name = voiceData.voice_file_name,
                condition_type = voiceData.condition_type,
                condition_value = voiceData.condition_value
              });
          }
        }
        // Only released voices have their audio queued, then all queued files are downloaded
        // before the character is set up.
        foreach (AlbumVoiceDto albumVoiceDto in displayVoiceList.Where<AlbumVoiceDto>((Func<AlbumVoiceDto, bool>) (v => v.is_released)))
          AudioClipLoader.Voice.RegisterDownloadInfo(albumVoiceDto.voice_file_name);
        yield return (object) ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.Default);
        Home.HomeCharacter homeCharacter = Home.HomeCharacter.Instance;
        // Voice ids that have a motion for the costume in Dto.used.
        List<int> activeVoiceIdList = ((IEnumerable<Model.MVoiceMotion>) Model.MasterDataRepository.voiceMotion.Find(this.Dto.used.m_costume_id)).Select<Model.MVoiceMotion, int>((Func<Model.MVoiceMotion, int>) (x => x.m_voice_id)).ToList<int>();
        // The home character gets only the display entries that have a motion for that costume,
        // locked ones included.
        List<AlbumVoiceDto> playVoiceList = displayVoiceList.Where<AlbumVoiceDto>((Func<AlbumVoiceDto, bool>) (voice => activeVoiceIdList.Any<int>((Func<int, bool>) (id => id == voice.m_voice_id)))).ToList<AlbumVoiceDto>();
        yield return (object) homeCharacter.Initialize(this.Dto.home_chara, playVoiceList);
        // The list starts unfiltered.
        this._listerView.SetItemList(displayVoiceList);
        // The filter state is held by the active image itself. Turning it on keeps voices that are
        // released or of type Default, and turning it off restores the full list.
        this._filterButton.onClick.AddListener((UnityAction) (() =>
        {
          bool flag = !((Component) this._filterActiveImage).gameObject.activeSelf;
          ((Component) this._filterActiveImage).gameObject.SetActive(flag);
          this._listerView.SetItemList(!flag ? displayVoiceList : displayVoiceList.Where<AlbumVoiceDto>((Func<AlbumVoiceDto, bool>) (v => v.is_released || v.condition_type == VoiceConditionType.Default)).ToList<AlbumVoiceDto>());
        }));
      }
    }
  }
}
