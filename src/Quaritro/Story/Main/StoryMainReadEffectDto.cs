namespace Quaritro.Story.Main
{
    // APIが空の中身を返すので、空を表しているクラス
    public class StoryMainReadEffectDto : BaseDto
    {
    }
}
