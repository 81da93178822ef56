/*
 * Builds the sample launcher. On entering the scene it fills the menu selector with one entry per
 * sample, each pairing a display name with the scene to load. When an entry is selected, it moves
 * to that entry's scene.
 */
using System.Collections;
using System.Collections.Generic;
using RALDATOR.UpperView;
using UnityEngine;

namespace CyviRen.Top
{
	public class SampleTopController : SceneControllerBase
	{
		[SerializeField] private MenuSelector _selector;
		
		public override IEnumerator OnEnterScene()
		{
			// Each entry's nextScene is the scene loaded when that entry is selected, so adding a
			// sample means adding its SceneType value and an entry here. Sample 11 opens at its
			// first scene, Sample11_MultiScene_1.
			_selector.SetItemList(new List<MenuData> {
				new MenuData {name = "サンプル１：シーン遷移", nextScene = SceneType.Sample1_SceneHandler},
				new MenuData {name = "サンプル２：ポップアップ", nextScene = SceneType.Sample2_Popup},
				new MenuData {name = "サンプル３：アラート", nextScene = SceneType.Sample3_Alert},
				new MenuData {name = "サンプル４：ローディング", nextScene = SceneType.Sample4_Loading},
				new MenuData {name = "サンプル５：チュートリアル", nextScene = SceneType.Sample5_Tutorial},
				new MenuData {name = "サンプル６：トースト通知", nextScene = SceneType.Sample6_Toast},
				new MenuData {name = "サンプル７：入力", nextScene = SceneType.Sample7_Input},
				new MenuData {name = "サンプル８：テキスト", nextScene = SceneType.Sample8_Text},
				new MenuData {name = "サンプル９：拡張ScrollRect", nextScene = SceneType.Sample9_ScrollRectEx},
				new MenuData {name = "サンプル１０：シーン遷移UIアニメ", nextScene = SceneType.Sample10_TransitionUIAnimation},
				new MenuData {name = "サンプル１１：マルチシーン", nextScene = SceneType.Sample11_MultiScene_1},
				new MenuData {name = "サンプル１２：リソースローダー", nextScene = SceneType.Sample12_ResourceLoader},
				new MenuData {name = "サンプル１３：ゲージ", nextScene = SceneType.Sample13_Gauge},
				new MenuData {name = "サンプル１４：アイテムリスト", nextScene = SceneType.Sample14_ItemLister},
				new MenuData {name = "サンプル１５：アイテム選択", nextScene = SceneType.Sample15_ItemSelector},
				new MenuData {name = "サンプル１６：カード選択サンプル", nextScene = SceneType.Sample16_CardSelector},
				new MenuData {name = "サンプル１７：カルーセル", nextScene = SceneType.Sample17_Carousel},
				new MenuData {name = "サンプル１８：フリックバナー", nextScene = SceneType.Sample18_FlickBanner},
				new MenuData {name = "サンプル１９：カルーセルのカスタマイズ", nextScene = SceneType.Sample19_CustomCarousel},
				new MenuData {name = "サンプル２０：サウンドプレイヤー", nextScene = SceneType.Sample20_SoundPlayer},
				new MenuData {name = "サンプル２１：数値入力コンポーネント", nextScene = SceneType.Sample21_InputComponents},
			});
			// Selecting an entry passes its MenuData here, and its nextScene is handed to
			// SceneTransitionManager.GotoScene.
			_selector.onSelectData.AddListener(data =>
			{
				SceneTransitionManager.GotoScene(data.nextScene);
			});
			
			yield break;
		}
	}
}
