/*
 * Maps scene types to the sort groups that key the saved card sort settings, so scenes in one
 * group share their saved order and filter; for example, QuestDeckEdit and QuestDeckSelect both
 * use Quest.
 */
using System.Collections.Generic;
using RALDATOR.UpperView;

namespace Quaritro
{
	public static class SortSceneGroupExtention
	{
		//ソートするシーンの現在のソート置に関する情報などは、全て SortSceneGroup単位で動作しなければならない
		static readonly Dictionary< SceneType , SortSceneGroup > dicSceneTypeToSortSceneGroup = new Dictionary<SceneType, SortSceneGroup>
		{
			{ SceneType.QuestDeckEdit,				SortSceneGroup.Quest},
			{ SceneType.QuestDeckSelect,			SortSceneGroup.Quest},
			{ SceneType.BattleDeckEdit,				SortSceneGroup.Battle},
			{ SceneType.BattleDeckSelect,			SortSceneGroup.Battle},
			{ SceneType.TowerEventBattleDeckSelect,	SortSceneGroup.Battle},
			{ SceneType.FavoriteDeckEdit,			SortSceneGroup.Favorite},
			{ SceneType.MilkHall,					SortSceneGroup.MilkHall},
			{ SceneType.AwakeCardList,				SortSceneGroup.Awake},
			{ SceneType.TreeCardList,				SortSceneGroup.CardTree},
			{ SceneType.LevelUpCardList,			SortSceneGroup.LevelUp},
			{ SceneType.CardDiscard,				SortSceneGroup.CardDiscard},
			{ SceneType.CardList,					SortSceneGroup.CardList},
			{ SceneType.EvolveCardList,				SortSceneGroup.EvolveCardList},
		};

		static public SortSceneGroup ToSortSceneGroup( this SceneType sceneType )
		{
			if (!dicSceneTypeToSortSceneGroup.ContainsKey (sceneType)) {
				// Any unmapped scene falls back to NoCardSort, which SelectDefaultSortConditions
				// logs as an error while still using it in its keys.
				return SortSceneGroup.NoCardSort;
			}
			return dicSceneTypeToSortSceneGroup [sceneType];
		}
	}
}
