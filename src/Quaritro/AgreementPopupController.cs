/*
 * Shows a popup where the user must tick both a rules toggle and a privacy toggle before the agree
 * button can be pressed. Awake wires each control. The two link buttons open webview pages, and
 * each toggle stores its flag and re-evaluates the agree button. The agree button starts a
 * coroutine that sends the agreement to the server and then hides and destroys the popup. onAgree
 * runs only after a successful call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using SolteDor;

namespace Quaritro
{
    public class AgreementPopupController : PopupBase
    {
        [Header("Contens Rule")]
        [SerializeField] private Button _ruleButton;
        [SerializeField] private Toggle _ruleToggle;

        [Header("Privacy Policy")]
        [SerializeField] private Button _policyButton;
        [SerializeField] private Toggle _policyToggle;

        [Header("Agree Button")]
        [SerializeField] private Button _agreeButton;

        private bool _ruleState = false;
        private bool _policyState = false;

        /// <summary>
        /// -1 means no version was assigned, and the request is then sent without a version
        /// parameter.
        /// </summary>
        private int _agreementVersion = -1;

        /// <summary>
        /// 同意したときに呼ばれるコールバック
        /// </summary>
        public System.Action onAgree { private get; set; }
        public int agreementVersion { set { _agreementVersion = value; } }

        public void Awake()
        {
            // Runs before any toggle fires, so the button starts disabled because both flags start
            // false.
            _InteractAgreeButton();

            _ruleButton.onClick.AddListener(() =>
            {
                WebviewPopupManager.Show("/webview/agreement/rule", SingletonBehaviour<ExternalTextController>.Instance.GetText("user_agreement"));
            });

            _policyButton.onClick.AddListener(() =>
            {
                WebviewPopupManager.Show("/webview/agreement/policy", SingletonBehaviour<ExternalTextController>.Instance.GetText("privacy_policy_popup_title"));
            });

            _agreeButton.onClick.AddListener(() =>
            {
                StartCoroutine(_OnAgreeButton());
            });

            _ruleToggle.onValueChanged.AddListener((state) =>
            {
                _ruleState = state;
                _InteractAgreeButton();
            });

            _policyToggle.onValueChanged.AddListener((state) =>
            {
                _policyState = state;
                _InteractAgreeButton();
            });
        }

        private void _InteractAgreeButton()
        {
            _agreeButton.interactable = _ruleState && _policyState;
        }

        private IEnumerator _OnAgreeButton()
        {
            // With no stored UID the popup closes without calling the server, and onAgree is not
            // invoked.
            if(string.Empty == VCPermanentData.GetData(VCPermanentData.KEY.UID))
            {
                HideAndDestroySelf(() =>
                {
                });
                yield break;
            }

            var agreeApi = new AgreementAgreeApi();

            if (_agreementVersion != -1)
            {
                agreeApi.AddPostParameter(new Param<int>(_agreementVersion));
            }

            var succeeded = false;
            yield return agreeApi.ConnectAndWait<BaseDto>((suc, dto) =>
            {
                succeeded = suc;
            });

            // On failure the popup stays open and the agree button stays enabled, so the user can
            // press it again.
            if (!succeeded)
            {
                yield break;
            }

            HideAndDestroySelf(() =>
            {
                onAgree?.Invoke();
            });
        }
        public override void OnClickBackKey()
        {

        }
    }
}
