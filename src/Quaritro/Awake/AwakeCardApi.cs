/*
 * Names the card awaking endpoint path for the API base class.
 */
namespace Quaritro.Awake
{
  public class AwakeCardApi : AbstractApi
  {
    public override string ApiName
    {
      get
      {
        return "card/awaking";
      }
    }
  }
}
