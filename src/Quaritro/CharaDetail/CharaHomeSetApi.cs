/*
 * Names the chara/home_set endpoint, which sets or clears the home character.
 */
namespace Quaritro.CharaDetail {
    public class CharaHomeSetApi : AbstractApi {
        public override string ApiName {
            get { return "chara/home_set"; }
        }
    }
}
