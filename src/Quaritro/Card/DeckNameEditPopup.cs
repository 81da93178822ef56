/*
 * Popup for renaming a deck. Init starts a coroutine that first loads the NG word list from
 * streaming assets, then fills the input with the current name and attaches the Yes handler.
 * Because of that order, the handler validates only after the word list is ready. On Yes, a name
 * that fails validation shows an error alert and leaves the popup open. A valid name is passed to
 * the callback and the popup destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using System.Text.RegularExpressions;

namespace Quaritro.Card
{
    public class DeckNameEditPopup : PopupBase
    {
        [SerializeField] private InputField ifDeckName;
        [SerializeField] private Button pbYes;

        private List<string> NgWordList = new List<string>();

        public void Init(string defaultDeckName, System.Action<string> onChanged)
        {
            StartCoroutine(CoInit(defaultDeckName, onChanged));
        }

        private IEnumerator CoInit(string defaultDeckName, System.Action<string> onChanged)
        {
            // The load has to finish before the handler is attached, or the NG word check would
            // run against an empty list.
            yield return LoadNgWordText ();
            ifDeckName.text = defaultDeckName;

            // Clearing the listeners first keeps repeated Init calls from stacking handlers.
            pbYes.onClick.RemoveAllListeners();
            pbYes.onClick.AddListener(() =>
            {
                var errorMessage = CheckInputValue ();
                if (errorMessage != null) {
                    AlertManager.ShowConfirmAlert
                        (SingletonBehaviour<ExternalTextController>.Instance.GetText("error_popup_title"), errorMessage, null, RALDATOR.UpperView.UpperViewLayer.Alert, RALDATOR.UpperView.AlertManager.SizeType.Small);
                }
                else {
                    // The callback runs before the popup is hidden and destroyed.
                    onChanged(ifDeckName.text);
                    HideAndDestroySelf();
                }
            });
        }

        private IEnumerator LoadNgWordText ()
        {
            string ng_word_filepath = string.Empty;
            // The word list is read from ng_word.txt in the streaming assets folder, as UTF-8.
            ng_word_filepath = Path.Combine (Application.streamingAssetsPath, "ng_word.txt");
            CSVReader csvReader = new CSVReader();
            yield return StartCoroutine(csvReader.NGWordLoad (ng_word_filepath, "UTF-8"));
            NgWordList = csvReader.GetCSVData ();
        }

        private string CheckInputValue()
        {
            var NewDeckName = ifDeckName.text;
            // This rejects backslash, half- and full-width spaces, regex metacharacters and the
            // listed punctuation, anywhere in the name.
            var specialCharacter_Pattern = "[\\\\ \\　\\^\\.\\$\\*\\?\\|\\(\\)\\[\\]\\{\\}\\+\\-,:;_\\&\\#\\'\\\"]";

            string errorMessage = null;

            // Length counts UTF-16 chars, so a name must be 1 to 8 of them.
            if (NewDeckName.Length <= 0 || NewDeckName.Length > 8) {
                errorMessage = "デッキ名は1〜8文字で入力してください";
            }
            else if (Regex.IsMatch (NewDeckName, specialCharacter_Pattern)) {
                errorMessage = "デッキ名に特殊な文字が含まれています";
            }
            else {
                // This is a substring match: any NG word contained in the name sets the message,
                // and checking goes on to the end of the list.
                NgWordList.ForEach(ng_word =>
                    {
                        if (NewDeckName.IndexOf (ng_word) > -1)
                        {
                            errorMessage = "デッキ名にNGワードが含まれています";
                        }
                    });
            }

            return errorMessage;
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // The back key also destroys the popup without calling onChanged.
            HideAndDestroySelf();
        }
    }
}
