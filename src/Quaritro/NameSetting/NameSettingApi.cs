/*
 * Wraps the player/edit_name request. The constructor attaches the given first name, last name and
 * nickname as post parameters for the inherited connect methods.
 */
using UnityEngine;
using SolteDor;

namespace Quaritro.NameSetting
{
    /// <summary>
    /// 名前設定API
    /// </summary>
	public class NameSettingApi : AbstractApi
    {
        /// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="parameter"></param>
		public NameSettingApi(NameSettingPostParameter parameter)
        {
            this.AddPostParameter<NameSettingPostParameter>(parameter);
        }

        public override string ApiName
        {
            get
            {
                return "player/edit_name";
            }
        }
    }
}
