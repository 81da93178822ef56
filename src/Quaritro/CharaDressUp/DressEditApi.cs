/*
 * Names the "dress/edit" endpoint and a response type that adds nothing to BaseDto.
 */
using Quaritro;

namespace Quaritro.CharaDressUp {
  public class DressEditApi : AbstractApi  {
    public override string ApiName { get { return "dress/edit"; } }
  }

  public class DressEditDto : BaseDto {}
}
