
/*
 * Empty response type, because the caller only checks whether the request succeeded.
 */
namespace Quaritro.CharaDetail {
    public class CharaHomeSetDto : BaseDto {
    }
}
