/*
 * Shows one skill entry inside the skill confirmation popup: its name, its description, a
 * formatted effect line, and one thumbnail per character id. SkillActivatedConfirmPopupData
 * carries the values that SkillActivatedConfirmPopupManager builds, and DrawCell copies them into
 * the cell.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Battle
{
    public class SkillActivatedConfirmPopupCell : MonoBehaviour
    {
        [SerializeField]
        Text _nameText;

        [SerializeField]
        Text _descriptionText;

        [SerializeField]
        Text _effectText;

        [SerializeField]
        RawImage _charaImage;

        [SerializeField]
        Transform _charaGrid;

        public void DrawCell(SkillActivatedConfirmPopupData cellData)
        {
            // A cell with no characters is reported and left undrawn, so its texts keep whatever
            // the prefab holds.
            if (cellData.charaIds == null || cellData.charaIds.Count == 0)
            {
                ErrorReportApi.SendClientErrorReport("chara id is empty, so could not draw cell.");
                return;
            }

            _nameText.text = cellData.skillName;
            _descriptionText.text = cellData.skillDescription;
            // The external text is used as a format string, and effectComment fills its
            // placeholder.
            _effectText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_skill_effect"), cellData.effectComment);

            // The template is hidden before cloning, so every clone starts inactive and appears
            // only once its texture arrives.
            _charaImage.gameObject.SetActive(false);
            foreach (var charaId in cellData.charaIds)
            {
                var clone = Instantiate(_charaImage, _charaGrid);
                TextureLoader.CharaThumb.LoadOrDownload(new CharaLoadInfo(charaId, CharaImageType.thumb_square),
                    texture =>
                    {
                        // Unity's overloaded null check is true for a clone destroyed while its
                        // download was pending, so a late callback never touches it.
                        if (texture == null || clone == null)
                            return;
                        clone.texture = texture;
                        clone.gameObject.SetActive(true);
                    });
            }
        }
    }

    public class SkillActivatedConfirmPopupData
    {
        public string skillName { get; set; }
        public string skillDescription { get; set; }
        public string effectComment { get; set; }
        public List<int> charaIds { get; set; }
    }
}
