/*
 * Submits entered serial codes to "codecampaign/input". The whole array is posted as one JSON
 * array under the serial_code_list key.
 */
namespace Quaritro.CodeCampaign {
  public class CodeCampaignApi : AbstractApi {

    // POST
    const string POST_KEY_SERIAL_CODE_LIST = "serial_code_list";

    /// <summary>
    /// コード入力キャンペーンAPI
    /// </summary>
    /// <param name="codeArray">コード配列</param>
    public CodeCampaignApi(string[] codeArray) {
      PostParameter.Add(POST_KEY_SERIAL_CODE_LIST, new JsonArray<string>(codeArray));
    }

    /// <summary>
    /// API名
    /// </summary>
    public override string ApiName { get { return "codecampaign/input"; } }
  }
}
