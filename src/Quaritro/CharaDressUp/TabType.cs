using System.ComponentModel;

namespace Quaritro.CharaDressUp
{
    /// <summary>
    /// 衣装タブ
    /// </summary>
    public enum TabType
	{
        /// <summary>
        /// 衣装タブの項目
        /// </summary>
        [Description("衣装")]
        Costume = 0,
        /// <summary>
        /// 背景タブの項目
        /// </summary>
        [Description("背景")]
        BackGround = 1,
		/// <summary>
		/// BGMタブの項目
		/// </summary>
		[Description("BGM")]
		Bgm = 2
	}
}
