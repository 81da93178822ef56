/*
 * Collects a first name, last name and nickname, validates them, and asks for confirmation before
 * sending them to the name-change API. Awake wires the input fields to the public name fields and
 * keeps the execute button disabled until a nickname is entered. Initialize fills the inputs and
 * placeholders and switches the layout between first setting and re-setting. On execute,
 * CheckInputValue validates the fields against length limits, a symbol pattern and an NG-word list
 * loaded from StreamingAssets. The confirmation popup then decides whether NameSettingApi is
 * called, and after a successful call the static close callback receives the new names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;
using RALDATOR.Utility;
using Quaritro.Common;

namespace Quaritro.NameSetting
{
    public class NameRegistPopupController : PopupBase
    {
        [SerializeField] private InputField _firstNameInput;
        [SerializeField] private InputField _lastNameInput;
        [SerializeField] private InputField _userNameInput;
        [SerializeField] private Button _executeButton;
        [SerializeField] private Button _cancelButton;
        [SerializeField] private NameConfirmPopup _confirmPopup;
        [SerializeField] private Text _phFirstName;
        [SerializeField] private Text _phLastName;
        [SerializeField] private Text _phUserName;

        /// <summary>
        /// NGワードリスト
        /// </summary>
        private IList<string> _ngWordList;

        /// <summary>
        /// ニックネーム画面（初回かどうか）
        /// </summary>
        private bool _isFirstSetting;

        // フルネーム（姓名）
        public string _firstName = "双葉";
        /// <summary>
        /// These defaults are also used as fallbacks: an empty first or last name is replaced by
        /// them during validation and when the post data is built.
        /// </summary>
        public string _lastName = "早乙女";

        // ニックネーム
        public string _userName = string.Empty;

        /// <summary>
        /// Static, so the callback set through any instance is the one every instance invokes after
        /// a successful name change.
        /// </summary>
        public static event Action<bool, string, string, string> _closeCallback;

        private NameConfirmPopup _checkPopup;

        /// <summary>
        /// The NG-word list loads asynchronously, so it may still be unset when validation runs
        /// right after the popup opens.
        /// </summary>
        private void Awake()
        {
            // Ngワード読み込み
            StartCoroutine(LoadNgWordText());

            // キャンセルボタン
            _cancelButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });

            // 入力時の処理
            _firstNameInput.onEndEdit.AddListener((string firstName) =>
            {
                _firstName = firstName;
            });

            _lastNameInput.onEndEdit.AddListener((string lastName) =>
            {
                _lastName = lastName;
            });

            // Only nickname edits toggle the execute button. Because onEndEdit fires when editing
            // ends, the button state follows the last committed value, not each keystroke.
            _userNameInput.onEndEdit.AddListener((string nickname) =>
            {
                _userName = nickname;

                // USER NAMEが入力されているかどうかでボタンの有効無効を切り替える処理
                if (!string.IsNullOrEmpty(nickname))
                {
                    _executeButton.interactable = true;
                }
                else
                {
                    _executeButton.interactable = false;
                }
            });

            // 決定ボタン
            _executeButton.onClick.AddListener(OnExecuteButtonClick);

            // 初期時はボタンを無効にしておく
            _executeButton.interactable = false;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(string FirstName_, string LastName_, string UserName_, bool isFirstSetting)
        {
            // Each value goes to both the input and its placeholder label. The placeholder text
            // stays as the baseline that the confirm step compares against to detect a change.
            _phFirstName.text = _firstNameInput.text = FirstName_;
            _phLastName.text = _lastNameInput.text = LastName_;
            _phUserName.text = _userNameInput.text = UserName_;
            this._isFirstSetting = isFirstSetting;
            Debug.Log(this._isFirstSetting);
            // For re-setting, the cancel button is shown and execute is enabled at once, since the
            // existing names already form a complete entry.
            if (!_isFirstSetting)
            {
                _cancelButton.gameObject.SetActive(true);
                // 再設定時は決定ボタンを移動
                _executeButton.gameObject.transform.localPosition = new Vector3(200, -280, 0);
                _executeButton.interactable = true;
            }
        }

        /// <summary>
        /// 決定押下時のコールバックを登録
        /// </summary>
        public void SetCloseCallback(Action<bool, string, string, string> closeCallback_)
        {
            _closeCallback = closeCallback_;
        }

        /// <summary>
        /// 決定ボタンクリック時の処理
        /// </summary>
        private void OnExecuteButtonClick()
        {
            // Only the first error message is shown. Several NG-word hits can add duplicate
            // messages, but the list is used only for its count and first entry.
            var errorList = CheckInputValue();
            if (errorList.Count > 0)
            {
                AlertManager.ShowConfirmAlert(ExternalTextController.Instance.GetText("error_popup_title"), errorList[0], null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
                return;
            }

            Debug.Log(this._isFirstSetting);
            // The confirmation popup is created before the post data is built. Its Awake listener
            // will close it on either button.
            _checkPopup = UpperViewManager.CreateAndShow<NameConfirmPopup>(_confirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup);

            // Values are taken from the input texts, falling back to the stored fields when a name
            // input is empty or unchanged.
            var nameData = new NameSettingPostParameter();

            // First Nameが入力されていなかったら初期値を保存
            if (_firstNameInput.text == _firstName || string.IsNullOrEmpty(_firstNameInput.text))
            {
                nameData.first_name = _firstName;
            }
            else
            {
                nameData.first_name = _firstNameInput.text;
            }

            // Last Nameが入力されていなかったら初期値を保存
            if (_lastNameInput.text == _lastName || string.IsNullOrEmpty(_lastNameInput.text))
            {
                nameData.last_name = _lastName;
            }
            else
            {
                nameData.last_name = _lastNameInput.text;
            }

            // Unlike the name fields, the nickname has no empty-text fallback here; an empty input
            // is used as is unless it equals _userName.
            if (_userNameInput.text == _userName)
            {
                nameData.nickname = _userName;
            }
            else
            {
                nameData.nickname = _userNameInput.text;
            }

            _checkPopup.SetData(nameData);
            // On NG the confirmation popup closes and this popup stays open for further edits.
            _checkPopup.SetCloseCallback((isYes) =>
            {
                if (isYes)
                {
                    // When all three values equal the placeholders set by Initialize, no API call
                    // is made and this popup stays open.
                    if (nameData.nickname != _phUserName.text || nameData.first_name != _phFirstName.text || nameData.last_name != _phLastName.text)
                    {
                        // 名前変更APIを叩いて、名前変更する
                        new NameSettingApi(nameData).Connect<NameSettingResultDto>((succeed, resultDto) =>
                        {
                            // On failure the popup stays open and the close callback is not
                            // called.
                            if (!succeed)
                            {
                                return;
                            }
                            // The server's flag is saved as 1 or 0 so that later code can read it
                            // as an int preference.
                            PlayerPrefs.SetInt("background_init_download_flag", resultDto.background_init_download_flag ? 1 : 0);

                            // The close callback runs only after this popup has been hidden and
                            // destroyed, with the nickname, last name and first name in that
                            // order.
                            HideAndDestroySelf(() =>
                            {
                                if (_closeCallback != null)
                                {
                                    _closeCallback(true, nameData.nickname, nameData.last_name, nameData.first_name);
                                }
                            });
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Ngワードを外部から読み込む
        /// </summary>
        private IEnumerator LoadNgWordText()
        {
            // パスにCSVがあるのでReadする
            string ng_word_filepath = Path.Combine(Application.streamingAssetsPath, "ng_word.txt");
            // The reader is awaited as a nested coroutine, so _ngWordList is assigned only after
            // the file has been fully read.
            CSVReader csvReader = new CSVReader();
            yield return StartCoroutine(csvReader.NGWordLoad(ng_word_filepath, "UTF-8"));
            _ngWordList = csvReader.GetCSVData();
        }

        /// <summary>
        /// 入力値のバリデートチェック
        /// </summary>
        private List<string> CheckInputValue()
        {
            // Each of the three names is checked in order: empty first, then length, then the
            // symbol pattern, and only then NG words. A name therefore yields at most one kind of
            // error.
            List<string> errorList = new List<string>();

            // 判定に利用するために記号をまとめておく
            const string INCORRECT_USE_OF_SIGN = @"[\\ \　\^\.\$\*\?\|\(\)\[\]\{\}\+\-,:;_\&\#\'\""]";

            // An empty nickname is an error only on first setting. When re-setting, it falls back
            // to the placeholder, which is the existing nickname.
            if (string.IsNullOrEmpty(_userName))
            {
                if (_isFirstSetting)
                {
                    errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_nickname_empty"));
                }
                else
                {
                    _userName = _phUserName.text;
                }
            }
            else if (_userName.Length <= 0 || _userName.Length > 10)
            {
                // Nicknames must be 1 to 10 characters. For example, an 11-character nickname
                // stops here and is not checked for symbols.
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_nickname_character_limit"));
            }
            else if (Regex.IsMatch(_userName, INCORRECT_USE_OF_SIGN))
            {
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_nickname_special_character"));
            }
            else
            {
                // Substring match, so an NG word anywhere inside the nickname counts, and each
                // matching word adds one message.
                AotSafe.ForEach(_ngWordList, (ng_word) =>
                {
                    if (_userName.IndexOf(ng_word) > -1)
                    {
                        errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_nickname_ng_word"));
                    }
                });
            }

            // An empty last name is not an error; it is reset to the default, and the first name
            // below behaves the same way. Both names allow at most 5 characters.
            if (string.IsNullOrEmpty(_lastName))
            {
                _lastName = "早乙女";
            }
            else if (_lastName.Length <= 0 || _lastName.Length > 5)
            {
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_last_name_character_limit"));
            }
            else if (Regex.IsMatch(_lastName, INCORRECT_USE_OF_SIGN))
            {
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_last_name_special_character"));
            }
            else
            {
                AotSafe.ForEach(_ngWordList, (ng_word) =>
                {
                    if (_lastName.IndexOf(ng_word) > -1)
                    {
                        errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_last_name_ng_word"));
                    }
                });
            }

            if (string.IsNullOrEmpty(_firstName))
            {
                _firstName = "双葉";
            }
            else if (_firstName.Length <= 0 || _firstName.Length > 5)
            {
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_first_name_character_limit"));
            }
            else if (Regex.IsMatch(_firstName, INCORRECT_USE_OF_SIGN))
            {
                errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_first_name_special_character"));
            }
            else
            {
                AotSafe.ForEach(_ngWordList, (ng_word) =>
                {
                    if (_firstName.IndexOf(ng_word) > -1)
                    {
                        errorList.Add(ExternalTextController.Instance.GetText("name_setting_error_first_name_ng_word"));
                    }
                });
            }

            return errorList;
        }

        /// <summary>
        /// Base is not called, so the back key does nothing while this popup is open.
        /// </summary>
        public override void OnClickBackKey()
        {
            // 戻り押下無効
        }
    }
}
