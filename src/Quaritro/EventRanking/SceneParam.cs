/*
 * Holds the tab that the event ranking scene opens on.
 */
namespace Quaritro.EventRanking
{
	// シーン遷移時の初期値
	public class SceneParam
	{
		/// <summary> 初期タブ </summary>
		public TabType TabType { get; set; }

		public SceneParam( TabType tabType )
		{
			TabType = tabType;
		}
	}
}
