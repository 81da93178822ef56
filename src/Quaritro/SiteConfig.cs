/*
 * Shared constants: a profile link, BGM audio cue names and the main text color.
 */
using UnityEngine;
using Quaritro.Common;

namespace Quaritro
{
    public class SiteConfig
    {
        // Twitter
        public const string TWITTER_PATH = "https://mobile.twitter.com/example_account";

        // BGM audio cue name
        public const string BGM01 = "bgm01";
        public const string BGM03 = "bgm03";
        public const string BGM07 = "bgm07";
        public const string BGM08 = "bgm08";
        public const string BGM13 = "bgm13";

        /// <summary>
        /// Components are 8-bit values scaled to Unity's 0 to 1 range; 90 / 255 is about 0.35.
        /// </summary>
        public readonly static Color TextMainColor = new Color(90f / 255f, 20f / 255f, 8f / 255f); //ブラウン色
    }
}
