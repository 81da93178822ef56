/*
 * Album screens for illustrations, movies and voices are built here from server data combined with
 * local master data. The illustration scene takes a character id, reuses cached detail data or
 * calls the album API, and hands the illustration list to a recycling list view. Each cell loads a
 * thumbnail and, on tap, loads the full image and opens an expanding popup. The movie scene
 * fetches movie ids, resolves them in master data, downloads every thumbnail, then builds one
 * content row per movie; a row may download its movie after asking the user. The voice DTO looks
 * up costume and source card data on first access and keeps the results.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;

namespace Quaritro.Album.Card
{
	/// <summary>
	/// Carries a single settable character id and has no other state or checks.
	/// </summary>
	public class AlbumCardSceneParams
	{
        public int m_chara_id
        {
            get; set;
        }
	}
}
namespace Quaritro.Album.Illust
{
	/// <summary>
	/// Server-side illustration state (id and read flag) joined with text that is looked up from
	/// master data only when it is first needed.
	/// </summary>
	public class AlbumIllustDto
	{
        /// <summary>
        /// Holds the master row once MIllust has found it; it stays null until then.
        /// </summary>
        private Quaritro.Model.MIllust _mIllust;
        /// <summary>
        /// 絵ID
        /// </summary>
        public int m_illust_id
        {
            get; set;
        }
        /// <summary>
        /// 説明文
        /// </summary>
        public string description
        {
            // Reading description goes through MIllust, so the first read runs the master lookup.
            get
            {
                return MIllust.description;
            }
        }
        /// <summary>
        /// 既読フラグ
        /// </summary>
        public bool read_flag
        {
            get; set;
        }
        /// <summary>
        /// Queries master data by m_illust_id on first access and returns the stored row after
        /// that. A null result is not stored, so the next access queries again. Changing
        /// m_illust_id after a row has been stored does not refresh it.
        /// </summary>
        public Quaritro.Model.MIllust MIllust
        {
            get
            {
                if(_mIllust != null)
                {
                    return _mIllust;
                }
                _mIllust = Quaritro.Model.MasterDataRepository.illust.FindOne(m_illust_id);
                return _mIllust;
            }
        }
	}

    /// <summary>
    /// Popup that shows one full-size illustration; a click on the image or the back key hides and
    /// destroys it.
    /// </summary>
    public class AlbumIllustExpandPopup : PopupBase
    {
        [SerializeField] private RawImage ClickImage;

        private void Start()
        {
            // The image object must already have an EventTrigger component; a PointerClick entry
            // is appended to its list at startup.
            var trigger = ClickImage.GetComponent<EventTrigger>();
            var entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerClick;
            entry.callback.AddListener((eventData) => {
                HideAndDestroySelf(null); });
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// A null texture leaves whatever texture the image already shows.
        /// </summary>
        public void Refresh(Texture t)
        {
            if(t != null)
            {
                ClickImage.texture = t;
            }
        }

        private void Clicked(BaseEventData eventData)
        {
            HideAndDestroySelf(null); }

        /// <summary>
        /// Base back-key handling runs first, then the popup removes itself.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            HideAndDestroySelf(null);
        }
    }
}
namespace Quaritro.Album.Illust
{
	/// <summary>
	/// List cell for one illustration: it shows a thumbnail, the description and a NEW icon, and
	/// opens the expanded view on tap.
	/// </summary>
	public class AlbumIllustItemController : ItemListerCell<AlbumIllustDto>
    {
        [SerializeField] private GameObject _newReleaseIcon;

        /// <summary>名前</summary>
        [SerializeField] private Text _nameLabel;

        /// <summary>画像</summary>
        [SerializeField] private RawImage _thumbnailImage;

        /// <summary>拡大表示プレハブ</summary>
        [SerializeField] private AlbumIllustExpandPopup _expandedIllustPrefab;

        private Texture _illust;

        private AlbumIllustDto _data;

        /// <summary>
        /// Guards the tap coroutine so that repeated taps during the full-image load do not start a
        /// second load or open a second popup.
        /// </summary>
        private bool isTouching = false;

        /// <summary>
        /// Stores the DTO for the tap handler, starts the thumbnail load, and fills the label and
        /// icon. The thumbnail appears only when the loader callback runs, which may happen after
        /// this coroutine has finished.
        /// </summary>
        protected override IEnumerator DrawData(AlbumIllustDto data)
        {
            _data = data;

            // サムネイル画像を読み込み
            TextureLoader.Default.LoadOrDownload("illust/thumb/illust_thumb_" + data.m_illust_id + ".png", (texture) =>
            {
                _illust = texture;
                _thumbnailImage.texture = texture;
            });

            _nameLabel.text = data.description;
            // The NEW icon is visible only while read_flag is false.
            _newReleaseIcon.SetActive(!data.read_flag);

            var button = gameObject.GetComponent<Button>();
            // Clearing the listeners first keeps exactly one tap listener, even if DrawData runs
            // again on this cell with other data.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() =>
            {
                StartCoroutine(OnThumbTouch());
            });
            // Ends immediately because nothing here has to be awaited, not even the thumbnail.
            yield break;
        }

        /// <summary>
        /// Marks the illustration as read on the DTO, loads the full image named in master data
        /// through the Bg loader, and opens the popup once a texture has arrived.
        /// </summary>
        private IEnumerator OnThumbTouch()
        {
            if (!isTouching)
            {
                isTouching = true;
                // Hiding the icon and setting read_flag before the load means a redraw of this DTO
                // already shows it as read. Nothing is sent to the server here.
                _newReleaseIcon.SetActive(false);
                _data.read_flag = true;

                Texture body = null;
                bool loaded = false;
                // Reading MIllust here runs the master lookup if description has not already done
                // it.
                RALDATOR.ResourceLoader.TextureLoader.Bg.LoadOrDownload(_data.MIllust.illust_file_name, texture =>
                {
                    body = texture;
                    loaded = true;
                });

                // Waits a frame at a time until the loader callback has run; if it hands over no
                // texture, isTouching is cleared so a later tap can try again, and no popup opens.
                while (!loaded)
                    yield return null;
                if (body == null)
                {
                    isTouching = false;
                    yield break;
                }

                var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow<AlbumIllustExpandPopup>(_expandedIllustPrefab, UpperViewMode.Popup, UpperViewLayer.Popup, null, true);
                // The popup gets its texture only after it has been created and shown.
                popup.Refresh(body);

                // The guard covers only the loading period and is cleared once the popup is up.
                isTouching = false;
            }
            yield break;
        }
    }
}
namespace Quaritro.Album.Illust
{
	/// <summary>
	/// Recycling list of illustration cells, extended with an empty-state label.
	/// </summary>
	public class AlbumIllustItemListerView : RecycleScrollItemLister<AlbumIllustItemController, Quaritro.Album.Illust.AlbumIllustDto>
	{
        /// <summary>
        /// Cells need no setup at creation; all per-item work happens in the cell's DrawData.
        /// </summary>
        protected override void OnCreateCell(AlbumIllustItemController cell)
        {
        }

        [SerializeField]
        private Text _noItemText;

        /// <summary>
        /// Shows the "no items" text exactly when isNoItem is true.
        /// </summary>
        public void DisplayForNoItem(bool isNoItem)
        {
            if(isNoItem)
            {
                _noItemText.gameObject.SetActive(true);
            }
            else
            {
                _noItemText.gameObject.SetActive(false);
            }
        }
	}
}
namespace Quaritro.Album.Illust
{
    using System.Linq;
    using AnimationOrTween;
    using Quaritro.CharaDressUp;
    using Quaritro.CharaDetail;
    using Quaritro.Common;
    using Quaritro.Model;
    using RALDATOR;

	/// <summary>
	/// Entry controller for the illustration album. It checks the scene parameters, gets album data
	/// from the cache or the API, sets up navigation, and then fills the list or shows the empty
	/// state.
	/// </summary>
	public class AlbumIllustListController : SceneControllerBase
	{
        [SerializeField] private AlbumIllustItemListerView _listerView;

        /// <summary>
        /// キャラ名
        /// </summary>
        [Header("Button")]
        [Header("Label")]
        [SerializeField] private Text _charaNameText;

        // データの受け渡し
        [Header("Objects")]
        private AlbumListDto Dto;
        private List<AlbumIllustDto> _illustList;

        /// <summary>
        /// The order matters: base entry runs first, and an invalid parameter stops with an alert
        /// before any data is read. The back button is set before the empty check, so it works even
        /// when the list is empty.
        /// </summary>
        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();
            // An explicit cast throws if the parameter is some other type, so only a null
            // parameter reaches the alert below.
            var p = (AlbumIllustSceneParams)SceneTransitionManager.currentSceneParam;
            if (p == null)
            {
                // Confirming the alert sends the user to the character list scene.
                AlertManager.ShowConfirmAlert(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"),
                    "不正なIDです", () =>
                    {
                        SceneTransitionManager.GotoScene(SceneType.CharaList);
                    },
                    UpperViewLayer.Alert,
                    AlertManager.SizeType.Small
                );
                yield break;
            }

            var charaId = p.m_chara_id;

            //キャッシュされてたらそこから取る
            Dto = (AlbumListDto)ContentsDataManager.Instance.CharaDetailDto;
            if (Dto == null)
            {
                //キャッシュされてないのでとってくる
                var succeeded = false;
                // On a failed call the coroutine stops before navigation or the list are touched.
                yield return new AlbumListApi(charaId).ConnectAndWait<AlbumListDto>((suc, dto) =>
                {
                    succeeded = suc;
                    Dto = dto;
                });
                if (!succeeded)
                {
                    yield break;
                }
            }

            _illustList = Dto.album.chara_album.illust;
            // ナビゲーション情報更新
            NavigationController.Instance.SetCharaName(Dto.MCharaDetail.FullName);
            // Going back returns to the character detail scene for the same character id, with a
            // black fade.
            NavigationController.Instance.SetBackButtonCallback(() =>
                                                                {
                                                                    SceneTransitionManager.GotoBackScene(SceneType.CharaDetail, new CharaDetailSceneParams(charaId), TransitionType.FadeBlack);
                                                                });

            // 該当する絵の一覧が０の時
            if (_illustList == null || _illustList.Count == 0)
            {
                _listerView.DisplayForNoItem(true);
                yield break;
            }
            _listerView.DisplayForNoItem(false);
            // リスト設定
            _listerView.SetItemList(_illustList);
            yield break;
        }
	}
	/// <summary>
	/// Scene parameter carrying the character id; OnEnterScene reads it.
	/// </summary>
	public class AlbumIllustSceneParams
	{
        public int m_chara_id
        {
            get; set;
        }
	}
}
namespace Quaritro.Model
{
	/// <summary>
	/// Master row for an illustration; Name exposes description through IBonusData.
	/// </summary>
	public class MIllust : IBonusData
    {
        public int m_illust_id;

        public string illust_file_name;

        public string description;

        public string Name
        {
            get { return description; }
        }
    }
}
namespace Quaritro.Album.Illust
{
    using Quaritro.Common;
    using Quaritro.Model;

	/// <summary>
	/// Builds an IN query with one placeholder per parameter. For example, three parameters give
	/// "IN ( ?, ?, ? )". The opening string already holds the first "?", so the loop starts at 1.
	/// With zero parameters one "?" is still emitted.
	/// </summary>
	public class MIllustDataGetDao : MasterDBSqliteDao
	{
        protected override string Query
        {
            get
            {
                StringBuilder sb = new StringBuilder("SELECT * FROM `m_illust` WHERE `m_illust_id` IN ( ?");
                for (int i = 1; i < Parameter.Count; ++i)
                {
                    sb.Append(", ?");
                }
                // Rows with del_flag set to 1 are left out.
                sb.Append(" ) AND `del_flag` != 1;");
                return sb.ToString();
            }
        }
	}
}
namespace Quaritro.Album.Illust
{
    using Quaritro.Model;

	/// <summary>
	/// Illustration data without an id; Name returns description, as in MIllust.
	/// </summary>
	public class MIllustData : IBonusData
    {
        public string illust_file_name;
        public string description;

        public string Name
        {
            get { return description; }
        }
    }
}
namespace Quaritro.Album.Movie
{
    using Quaritro.Common;

	/// <summary>
	/// Defines only the endpoint path for fetching the movie list.
	/// </summary>
	public class AlbumMovieListApi : AbstractApi
	{
        public override string ApiName { get { return "/movie/list"; } }
	}
}
namespace Quaritro.Album.Movie
{
    using AnimationOrTween;
    using Quaritro.Common;
    using Quaritro.Model;
    using RALDATOR;

	/// <summary>
	/// Rebuilds the movie list UI: it clears old rows and adds one prefab instance per movie.
	/// </summary>
	public class AlbumMovieListController : MonoBehaviour 
	{
        private const string CONTENT_PREFAB = "Prefabs/Album/Movie/AlbumMovieContent"; // 動画のコンテンツプレファブ

        [SerializeField] private Transform         _contentParent;                     // コンテンツの親
		
		/// <summary>
		/// Wraps the synchronous setup so the scene controller can yield on it.
		/// </summary>
		public IEnumerator Initialize(IList<MMovieDto> movieList_)
		{
            InitializeContents(movieList_);
            yield break;
		}

		public void InitializeContents(IList<MMovieDto> movieList_)
		{
			// Destroy is deferred to the end of the frame, so old rows stay in the hierarchy until
			// then.
			foreach (Transform t in _contentParent.gameObject.transform)
			{
				Destroy(t.gameObject);
			}
			
			// The prefab is loaded once and instantiated once per movie, in list order.
			GameObject prefab = (GameObject)Resources.Load (CONTENT_PREFAB);
			// パラメータ分追加
			for (int i = 0; i < movieList_.Count; i++)
			{
				GameObject create = Instantiate(prefab);
				// Passing false keeps the prefab's local layout instead of its world position.
				create.transform.SetParent(_contentParent.transform, false);
				// The prefab root must carry AlubmMovieListContent for this call to find it.
				var comp = create.GetComponent<AlubmMovieListContent> ();
				comp.Initialize (movieList_ [i]);
			}
		}
	}
}
namespace Quaritro.Album.Movie
{
    using System.Linq;
    using Quaritro.Model;
    using Quaritro.Common;

	/// <summary>
	/// Server response listing only movie ids; titles and file names come from master data.
	/// </summary>
	public class AlbumMovieListDto : BaseDto
	{
        public List<UMovie> movie_list;
		
		public class UMovie
        {
            public int m_movie_id;
        }
	}
}
namespace Quaritro.Album.Movie
{
    using Quaritro.Common;
    using Quaritro.Model;
    using RALDATOR;

	/// <summary>
	/// Movie album entry. It fetches ids, resolves them in master data, downloads all thumbnails,
	/// and then builds the list.
	/// </summary>
	public class AlbumMovieSceneController : SceneControllerBase
	{
        [SerializeField] private AlbumMovieListController _movieList; // 動画リスト
        
		public override IEnumerator OnEnterScene()
		{
            yield return base.OnEnterScene();
            // The back button is set before the fetch, so it still works if the request fails.
            NavigationController.Instance.SetBackButtonCallback(() => //さかのぼる
            {
                SceneTransitionManager.BackScene(TransitionType.FadeBlack);
            });

			// 動画リスト取得
            AlbumMovieListDto uMovieList = null;
            {
                bool succeeded = false;
                yield return new AlbumMovieListApi().ConnectAndWait<AlbumMovieListDto>((suc, dto) =>
                {
                    succeeded = suc;
                    uMovieList = dto;
                });
                // On failure the list is never built.
                if (!succeeded)
                {
                    yield break;
                }
            }
			
            List<int> idList = new List<int>();
            
            foreach (var item in uMovieList.movie_list)
            {
                idList.Add(item.m_movie_id);
            }

            // Only the movies found in master data get thumbnails and rows.
            IList<MMovieDto> mMovieDto = MasterDataRepository.movie.FindMany(idList);

            foreach (var item in mMovieDto)
            {
                // For example, movie 5 registers "movie/thumb/movie_thumb_5.png". Every thumbnail
                // is downloaded before any row calls TextureLoader.Load.
                TextureLoader.Default.RegisterDownloadInfo("movie/thumb/movie_thumb_" + item.m_movie_id + ".png", ResourceDownloader.QueueType.Default);
            }

            // Blocks list creation until the queued thumbnail downloads finish, with the default
            // loading view.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            yield return _movieList.Initialize( mMovieDto );
		}
	}
}
namespace Quaritro.Album.Movie
{
    using System.IO;
    using Quaritro.Model;
    using UnityEngine.Networking;
    using SolteDor;

	/// <summary>
	/// One movie row that shows a title and thumbnail and, on tap, plays the movie, downloading it
	/// first if needed.
	/// </summary>
	public class AlubmMovieListContent : MonoBehaviour
	{
        [SerializeField] private Text      _title;   // 表示テキスト
        [SerializeField] private Button    _button;  // ボタン
        [SerializeField] private RawImage  _image;   // サムネ画像

        private MMovieDto _param;                    // 登録情報
        /// <summary>
        /// Set to true only by a "yes" answer in CheckMovieSize. PlayMovie uses it and resets it.
        /// </summary>
        private bool      _isDownload = false;

		public void Initialize(MMovieDto param)
		{
			_param = param;
            _title.text = _param.title;

            TextureLoader.Default.Load ("movie/thumb/movie_thumb_" + _param.m_movie_id + ".png", _image);
            // Each tap starts a PlayMovie coroutine on this component.
            _button.onClick.AddListener (() => this.StartCoroutine(PlayMovie()));
		}

        /// <summary>
        /// Handles three cases. A movie with local_file_flag plays by its file name directly. A
        /// file already saved under the persistent path plays from there. Otherwise the user is
        /// asked about the download size, and only a "yes" leads to a download and playback. A "no"
        /// or an error plays nothing.
        /// </summary>
        public IEnumerator PlayMovie()
        {
            bool isFileExsits = false;
            string playPath   = string.Empty;

            if (_param.local_file_flag)
            {
                playPath = _param.movie_file_name;
                isFileExsits = true;
            }
            else
            {
                // For example, a file name "a.mp4" is saved at the persistent data path followed
                // by "/movie/a.mp4".
                var localDir = VCPlugin.GetPersistentDataPath() + "/movie/";
                var savePath = localDir + _param.movie_file_name;
                var url      = ResourcePathResolver.GetDownloadURL("/appli/movie/{0}", _param.movie_file_name);
                
                isFileExsits = File.Exists(savePath);
                if (!isFileExsits)
                {
                    yield return CheckMovieSize(url);
                }
                
                // When the file already exists, CheckMovieSize is skipped and this flag stays
                // false, so playback goes straight to the saved path.
                if (_isDownload)
                {
                    ResourceDownloader.RegisterDownloadInfo(url, savePath, false, ResourceDownloader.QueueType.Default, false);
                    yield return ResourceDownloader.StartDownloadAndWait(false, ResourceDownloader.LoadingResourceViewType.CharaSD);
                    // Resetting the flag means a later download needs a new confirmation.
                    _isDownload  = false;
                    isFileExsits = true;
                }
                playPath = savePath;
            }
            if (isFileExsits)
            {
                // Plays full screen on a black background with full controls, then sets the
                // lighting flag on and turns it off again after one end-of-frame wait.
                Handheld.PlayFullScreenMovie(playPath, Color.black, FullScreenMovieControlMode.Full);
                SolteDor.VCPlugin.SetLightingUp(true);
                yield return new WaitForEndOfFrame();
                SolteDor.VCPlugin.SetLightingUp(false);
            }
        }

		/// <summary>
		/// Sends a HEAD request to learn the size without downloading the body. A network error
		/// shows an alert and leaves _isDownload false. A missing Content-Length returns silently,
		/// so nothing is downloaded.
		/// </summary>
		public IEnumerator CheckMovieSize (string url)
		{
			// 動画データのサイズ取得
			var request = UnityWebRequest.Head (url);
			yield return request.Send();

			var etc = SingletonBehaviour<ExternalTextController>.Instance;
			if (request.isError) 
			{
				AlertManager.ShowConfirmAlert(etc.GetText("connection_error_title"),
				                              etc.GetText("network_error_message"),
				                              null,
				                              UpperViewLayer.Alert,
				                              AlertManager.SizeType.Small);
				yield break;
			}

			string length = request.GetResponseHeader ("Content-Length");
			if (string.IsNullOrEmpty (length)) 
			{
				yield break;
			}
			long size = Convert.ToInt64 (length);
			// The byte count is formatted for the confirmation message.
			string sizeText = StringUtil.FormatBytes(size);

			// Waits for the user's answer; only "yes" sets the download flag.
			yield return AlertManager.ShowYesNoAlertAndWait(etc.GetText("confirm_popup_title"),
			                                                string.Format(etc.GetText("confirm_download_resource_message"), sizeText),
			                                                etc.GetText("common_button_yes"),
			                                                etc.GetText("common_button_no"),
			                                                (isPositive) =>
			                                                {
			                                                    if (isPositive) 
			                                                    {
			                                                        _isDownload = true;
			                                                    }
			                                                },
			                                                UpperViewLayer.Alert,
			                                                AlertManager.SizeType.Small,
			                                                true
			                                               );
		}
	}
}
namespace Quaritro.Album.Movie
{
    using Quaritro.Common;
    using Quaritro.Model;

	/// <summary>
	/// Builds the same placeholder-per-parameter IN query as MIllustDataGetDao, for the movie
	/// table, and logs the text.
	/// </summary>
	public class MMovieDao : MasterDBSqliteDao
	{
        protected override string Query
        {
            get
            {
                StringBuilder sb = new StringBuilder ("SELECT * FROM `m_movie` WHERE `m_movie_id` IN ( ?");

                for (int i = 1; i < Parameter.Count; i++)
                {
                    sb.Append(", ?");
                }
                sb.Append(" ) AND `del_flag` != 1;");
                Debug.Log ("sb.ToString() = " + sb.ToString ());
                return sb.ToString ();
            }
        }
	}
}
namespace Quaritro.Model
{

	/// <summary>
	/// Master movie row. local_file_flag selects direct playback by file name instead of a
	/// download; free_flag is not read in this code.
	/// </summary>
	public class MMovieDto : IBonusData
    {
        public int    m_movie_id;
        public string title;
        public string movie_file_name;
        public bool   local_file_flag;
        public bool   free_flag;
        public string Name
        {
            get { return title;	}
        }
    }
}
namespace Quaritro.Album.Voice
{
    using System.Linq;
    using Quaritro.Model;
    using Quaritro.CharaDressUp;
    using Quaritro.CharaDetail;

	/// <summary>
	/// Voice entry for the voice list. Costume and source card data are looked up on first access
	/// and then kept.
	/// </summary>
	public class AlbumVoiceDto
	{
        private MCostume  _MCostume;
        private MCard     _sourceCardData;

		/// <summary>ボイスID</summary>
		public int m_voice_id
        {
            get; set;
        }

		/// <summary>キャラクターID</summary>
		public int m_chara_id
        {
            get; set;
        }

		/// <summary>キャラクター親密度段階</summary>
		public CharaDetailDto.CharaIntimacy chara_intimacy
        {
            get; set;
        }

        /// <summary>既読</summary>
        public bool read_flag
        {
            get; set;
        }

        /// <summary>公開可能なのかどうか</summary>
        public bool is_released
        {
            get; set;
        }

		/// <summary>タイトル</summary>
		public string title
        {
            get; set;
        }

		/// <summary>コメント</summary>
		public string comment
        {
            get; set;
        }

		/// <summary>音声ファイル名</summary>
		public string voice_file_name
        {
            get; set;
        }

		/// <summary>入手条件タイプ</summary>
		public VoiceConditionType condition_type
        {
            get; set;
        }

		/// <summary>入手条件値</summary>
		public int? condition_value
        {
            get; set;
        }

		/// <summary>コスチュームマスタ</summary>
		public MCostume MCostume
        {
            // Returns null for any condition other than costume. For a costume condition the
            // lookup uses condition_value; when that value is missing, the result stays null. A
            // null lookup result is not stored, so the next access tries again.
            get
            {
                // ボイスリストで呼ばれることを想定している為、毎回新規取得を避けるようにとっておきます
                if (condition_type != VoiceConditionType.costume)
                {
                    return null;
                }
                if(_MCostume != null)
                {
                    return _MCostume;
                }
                if(condition_value.HasValue)
                {
                    _MCostume = MasterDataRepository.costume.FindOne(condition_value.Value);
                }
                return _MCostume;
            }
        }

        /// <summary>由来のカードデータ</summary>
        public MCard SourceCardData
        {
            // Queries cards linked to this voice with the parameters "voice" and the voice id, and
            // keeps the first match. An empty result is stored as a blank MCard, so the getter
            // never returns null and does not query again.
            get
            {
                // ボイスリストで呼ばれることを想定している為、毎回新規取得を避けるようにとっておきます
                if(_sourceCardData != null)
                {
                    return _sourceCardData;
                }
                var dao = new GetCardDataByTreeBonusDao();
                dao.AddParameter("voice");
                dao.AddParameter(m_voice_id);
                var list = dao.Read<MCard>();

                if (list.Count == 0)
                {
                    _sourceCardData = new MCard();
                }
                else
                {
                    _sourceCardData = list.First();
                }
                return _sourceCardData;
            }
        }

        /// <summary>モーションファイル名を返す</summary>
        /// <returns>モーションファイル名 </returns>
        /// <param name="mCostumeId">衣装ID</param>
        public string GetMotionFileName(int mCostumeId)
        {
            // Takes the motion rows for the costume and returns the file name of the first row
            // whose voice id matches. First throws when no row matches.
            return MasterDataRepository.voiceMotion.Find (mCostumeId).First( mvm => mvm.m_voice_id == m_voice_id).motion_file_name;
        }
	}
}
