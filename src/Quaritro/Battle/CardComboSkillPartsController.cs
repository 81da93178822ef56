/*
 * Shows one combo skill as a name, a description, an effect line and a row of character
 * thumbnails, all filled in a single Init call.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Battle
{
	/// <summary>
	/// コンボスキルリストのパーツ ※１パーツがコンボスキル1種類分になる
	/// </summary>
	public class CardComboSkillPartsController : MonoBehaviour
	{

		[SerializeField]
		private Text _lbLinkSkillName;
		[SerializeField]
		private Text _lbLinkSkillDesc;
		[SerializeField]
		private Text _lbLinkSkillEffect;


		[SerializeField]
		private CharaThumbLister charaThumbLister;

		public void Init(System.Collections.Generic.List<int> charaIds, string skillName, 
			string skillComment, string effectComment)
		{
			// The thumbnail lister makes one thumbnail for each ID, so repeated IDs give repeated
			// thumbnails.
			charaThumbLister.SetItemList(charaIds);
			_lbLinkSkillName.text = skillName;
			_lbLinkSkillDesc.text = skillComment;
			// The effect line is built by passing effectComment as the first format argument to
			// the external text keyed battle_deck_select_skill_effect.
			_lbLinkSkillEffect.text =string.Format(
				SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_deck_select_skill_effect"),
				effectComment);
		}
	}
}
