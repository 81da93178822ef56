// Stand-in for the Adjust analytics SDK's Unity component (com.adjust.sdk.Adjust): a blank component that starts nothing and sends nothing.
namespace com.adjust.sdk
{
    public class Adjust : UnityEngine.MonoBehaviour
    {
    }
}
