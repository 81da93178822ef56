/*
 * Draws one character choice: the on or off look depending on whether it is the current target,
 * plus its name and face icon. On tap it reports its character id to the callback set by the
 * lister. An id of zero or less marks the "all" entry, which shows the all text instead of the
 * name and icon.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Chara
{
	public class CharaSelectCell : ItemListerCell<CharaSelectCellData>
	{
		[SerializeField]
		private RawImage _faceIcon;

		[SerializeField]
		private Text _nameTextOn;

		[SerializeField]
		private Text _nameTextOff;

		[SerializeField]
		private Button _selectButton;

		[SerializeField]
		private GameObject _onObject;

		[SerializeField]
		private GameObject _offObject;

		[SerializeField]
		private GameObject _allTextOn;

		[SerializeField]
		private GameObject _allTextOff;

		public CharaSelectCell()
		{
		}

		public System.Action<int> onSelect { private get; set; }

		protected override IEnumerator DrawData(CharaSelectCellData data)
		{
			// Clearing first keeps a redraw from stacking a second listener that would report
			// twice.
			_selectButton.onClick.RemoveAllListeners();
			_selectButton.onClick.AddListener(() =>
			{
				if (onSelect != null) {
					onSelect(data.mChara.m_chara_id);
				}
			});

			_onObject.SetActive(data.mChara.m_chara_id == data.targetId);
			_offObject.SetActive(data.mChara.m_chara_id != data.targetId);

			var isValid = data.mChara.m_chara_id > 0;
			_allTextOn.SetActive(!isValid);
			_allTextOff.SetActive(!isValid);
			_nameTextOn.gameObject.SetActive(isValid);
			_nameTextOff.gameObject.SetActive(isValid);
			_faceIcon.gameObject.SetActive(isValid);
			if (isValid) {
				_nameTextOn.text = data.mChara.chara_name;
				_nameTextOff.text = data.mChara.chara_name;
				TextureLoader.CharaFaceIcon.Load(data.mChara.m_chara_id, _faceIcon);
			}
			yield break;
		}
	}
}
