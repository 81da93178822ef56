// Stand-in for NGUI's UITexture widget and UIDrawCall: nothing is batched or drawn, so a widget never gets a draw call; the widget's
// settings are kept.
public class UIDrawCall : UnityEngine.MonoBehaviour
{
    public int renderQueue { get; set; }
}

public class UITexture : UnityEngine.MonoBehaviour
{
    public int depth { get; set; }
    public UnityEngine.Texture mainTexture { get; set; }
    public int width { get; set; }
    public int height { get; set; }
    public float alpha { get; set; } = 1f;

    // Set by the panel when it batches the widget; no panel batches here.
    public UIDrawCall drawCall { get; private set; }
}
