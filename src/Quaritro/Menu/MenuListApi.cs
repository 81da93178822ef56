/*
 * Request for the menu/list endpoint, with no post parameters of its own.
 */
namespace Quaritro.Menu
{
    public class MenuListApi : AbstractApi
    {
        override public string ApiName
        {
            get
            {
                return "menu/list";
            }
        }
    }
}
