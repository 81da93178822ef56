/*
 * Popup listing news in two tabs, events and updates, over one shared InformationDataLists.
 * Initialize stores the lists, registers itself as the static Main used by each row, and wires the
 * tab and close buttons. Refresh redraws the selected tab's rows, badges and tab buttons. It also
 * sends an information/read request the first time a tab holding new entries is shown. On close,
 * the is_new flags of the tabs that were shown are cleared, and the popup is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using RALDATOR.UpperView;
using Quaritro.Model;

namespace Quaritro.Home
{
    public class HomeNewsPopupController : PopupBase
    {
        private static readonly string CONTENT_PREFAB = "prefabs/Home/Home_NewsContent";

        private enum Tab
        {
            Invalid,
            Event,
            Update
        }

        [SerializeField]
        private Button _closeButton;

        [SerializeField] Button _updateButtonActive;
        [SerializeField] Button _eventButtonActive;
        [SerializeField] Button _updateButtonInactive;
        [SerializeField] Button _eventButtonInactive;

        [SerializeField] VerticalLayoutGroup _contentParent;
        [SerializeField] GameObject _updateBadge;
        [SerializeField] GameObject _eventBadge;
        [SerializeField] GameObject _infoArea;

        [SerializeField] Text _lbNoInfo;

        [SerializeField] ContentSizeFitter _contentSizeFitter;
        [SerializeField] ScrollRect _scrollRect;

        private Tab _tab;
        private Information.InformationDataLists _infomation;

        public static HomeNewsPopupController Main { get; private set; }

        /// <summary>
        /// The ContentSizeFitter is turned on one Update frame after Awake. The subscription is
        /// tied to this object's lifetime.
        /// </summary>
        void Awake()
        {
            Observable
                .NextFrame(FrameCountType.Update)
                .Subscribe(_ =>
                {
                    _contentSizeFitter.enabled = true;
                })
                .AddTo(gameObject);
        }

        public void Initialize(Information.InformationDataLists infomation_, UnityAction closeCallback_)
        {
            // Main is a static reference to the most recently initialized popup. Rows call it when
            // clicked.
            Main = this;
            _tab = Tab.Event;

            _infomation = infomation_;
            Refresh();

            // Existing listeners are removed first, so initializing again does not stack handlers.
            _closeButton.onClick.RemoveAllListeners();
            _closeButton.onClick.AddListener( () =>
            {
                // Only tabs whose read request was sent get their flags cleared. A tab never
                // opened keeps its new marks and its badge.
                if( _isShownEvents )
                {
                    _infomation.ResetEventInfomationNewAll();
                }
                if( _isShownUpdates )
                {
                    _infomation.ResetUpdateInfomationNewAll();
                }
                UpperViewManager.HideAndDestroy ( this.gameObject, ()=>
                    {
                        if ( closeCallback_ != null ) { closeCallback_(); }
                    }, true );
            } );

            _updateButtonInactive.onClick.RemoveAllListeners();
            _updateButtonInactive.onClick.AddListener( () =>
            {
                _tab = Tab.Update;
                Refresh();
            } );

            _eventButtonInactive.onClick.RemoveAllListeners();
            _eventButtonInactive.onClick.AddListener( () =>
            {
                _tab = Tab.Event;
                Refresh();
            });
        }

        /// <summary>
        /// Any value of _tab other than Event or Update throws. That includes Invalid, so
        /// Initialize must run before this. The read request runs as a coroutine and is not
        /// awaited.
        /// </summary>
        public void Refresh(bool isInitializePosition = true)
        {
            List<Information.InformationData> list = null;
            switch (_tab)
            {
                case Tab.Event:
                    list = _infomation.events_list;
                    _lbNoInfo.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("home_information_events_list_no_item");
                    break;
                case Tab.Update:
                    list = _infomation.operation_list;
                    _lbNoInfo.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("home_information_operation_list_no_item");
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (isInitializePosition)
            {
                _scrollRect.verticalNormalizedPosition = 1.0f;
            }
            InitializeContents(list);
            StartCoroutine(RequestInfomationReadApi());

            ApplyTabButtonActive();
            ApplyBadgeShow();
        }

        void ApplyBadgeShow()
        {
            _updateBadge.gameObject.SetActive(_infomation.GetUpdateInfomationNewCount() > 0);
            _eventBadge.gameObject.SetActive(_infomation.GetEventInfomationNewCount() > 0);
        }

        /// <summary>
        /// An empty or null list leaves the existing rows in place but hides the area that holds
        /// them. A non-empty list destroys the old rows and creates one prefab instance per entry,
        /// in list order.
        /// </summary>
        public void InitializeContents(List<Information.InformationData> lists)
        {
            if (lists == null || lists.Count == 0)
            {
                _infoArea.SetActive(false);
                _lbNoInfo.gameObject.SetActive(true);
                return;
            }
            _infoArea.SetActive(true);
            _lbNoInfo.gameObject.SetActive(false);

            foreach (Transform child in _contentParent.gameObject.transform)
            {
                GameObject.Destroy(child.gameObject);
            }

            var loadPrefab = (GameObject)Resources.Load(CONTENT_PREFAB);

            foreach (var info in lists)
            {
                var content = Instantiate(loadPrefab);
                content.transform.SetParent(_contentParent.transform, false);
                var script = content.GetComponent<HomeNewsPopupContent>();
                script.Initialize(info);
            }
        }

        /// <summary>
        /// Only the inactive buttons have listeners, so only the tab not currently shown can be
        /// clicked. For example, with the Update tab selected, the active update button and the
        /// inactive event button are visible.
        /// </summary>
        void ApplyTabButtonActive()
        {
            var isFront = _tab == Tab.Update;
            _updateButtonActive.gameObject.SetActive(isFront);
            _updateButtonInactive.gameObject.SetActive(!isFront);
            _eventButtonActive.gameObject.SetActive(!isFront);
            _eventButtonInactive.gameObject.SetActive(isFront);
        }

        /// <summary>
        /// Record, for each tab, whether its read request has been sent. They stay set for the
        /// popup's lifetime.
        /// </summary>
        bool _isShownEvents;
        bool _isShownUpdates;

        /// <summary>
        /// The request is skipped if it was already sent for this tab, or if no entry in the tab is
        /// new. The flag is set before the request goes out, so a failed request is not retried on
        /// a later Refresh.
        /// </summary>
        IEnumerator RequestInfomationReadApi()
        {
            var postParam = new InformationReadApi.Parameter();
            switch (_tab)
            {
                case Tab.Event:
                    if (_isShownEvents) yield break;
                    if (_infomation.events_list.All(info => !info.is_new)) yield break;
                    _isShownEvents = true;
                    postParam.category = "events";
                    break;
                case Tab.Update:
                    if (_isShownUpdates) yield break;
                    if (_infomation.operation_list.All(info => !info.is_new)) yield break;
                    _isShownUpdates = true;
                    postParam.category = "operation";
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            InformationReadDto Dto = null;
            bool succeeded = false;
            yield return new InformationReadApi( postParam ).ConnectAndWait<InformationReadDto>( ( suc, dto ) => { succeeded = suc; Dto = dto; } );
            if ( !succeeded )
            {
                yield break;
            }
        }

        /// <summary>
        /// The back key does the same as the close button, including the flag reset and the close
        /// callback.
        /// </summary>
        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            if( _closeButton != null )
            {
                _closeButton.onClick.Invoke();
            }
        }
    }
}
