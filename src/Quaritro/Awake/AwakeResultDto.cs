/*
 * Pair of before and after integer values reported in an awaking result.
 */
namespace Quaritro.Awake
{
  public class AwakeResultDto
  {
    public int before { get; set; }

    public int after { get; set; }
  }
}
