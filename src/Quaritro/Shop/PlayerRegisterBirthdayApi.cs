/*
 * Builds a request to the player/regist_birthday endpoint that carries one post parameter: the
 * birthday.
 */
using System;

namespace Quaritro.Shop
{
    /// <summary>
    /// ユーザー誕生日登録API
    /// </summary>
    public class PlayerRegisterBirthdayApi : AbstractApi
    {
        public PlayerRegisterBirthdayApi(DateTime parameter)
        {
            // Only the date part is sent and the time of day is dropped, so 5 March 1990 goes out
            // as 1990-03-05.
            this.AddPostParameter(new PlayerRegisterBirthdayPostParameter()
            {
                birthday = parameter.ToString("yyyy-MM-dd")
            });
        }

        public override string ApiName
        {
            get
            {
                return "player/regist_birthday";
            }
        }

        /// <summary>誕生日登録パラメータ</summary>
        private class PlayerRegisterBirthdayPostParameter
        {
            /// <summary>誕生日登録パラメータ Format：{yyyy-mm-dd}</summary>
            public string birthday { get; set; }
        }
    }

}
