/*
 * Names the "chara/list" endpoint, whose response CharaListController reads as CharaListDto.
 */
namespace Quaritro.CharaList {
  public class CharaListApi : AbstractApi {
    public override string ApiName { get { return "chara/list"; } }
  }
}
