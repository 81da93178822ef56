using UnityEngine;

/// <summary>
/// UberUnlitUI Shader Extension component.
/// This component should be attached to UI element (it requires CanvasRenderer).
/// </summary>
[ExecuteInEditMode]
[DisallowMultipleComponent]
public class UberUnlitUIAlphaMask : UberUnlitUIBase {

	/// <summary>
	/// Alpha Threshold for Alpha Mask.
	/// </summary>
	[Space]
	[Range (0, 1)]
	public float alphaMaskThreshold;
	/// <summary>
	/// Cached once in Awake, so string lookups are not repeated every frame.
	/// </summary>
	private int alphaMaskThresholdID;
	private int alphaMaskBlurID;

	const string MATERIAL_MASK = "_AlphaMaskTex";

	/// <summary>
	/// Scale of alpha mask texture.
	/// </summary>
	[Header ("Pattern Mask")]
	public Vector2 maskScale = new Vector2 (1, 1);
	/// <summary>
	/// Offset of alpha mask texture.
	/// </summary>
	public Vector2 maskOffset = new Vector2 (0, 0);

	[Range(0.001f, 5.0f)]
	public float alphaMaskBlur = 0.01f;

	/// <summary>
	/// Last values sent to the material; a material write happens only when a field differs from
	/// these.
	/// </summary>
	Vector2 prevMaskScale, prevMaskOffset;
	float prevAlphaMaskThreshold, prevAlphaMaskBlur;
	// Use this for initialization
	void Awake () {
		alphaMaskThresholdID = Shader.PropertyToID ("_AlphaMaskThreshold");
		alphaMaskBlurID = Shader.PropertyToID("_AlphaMaskBlur");
	}

	void OnEnable () {
		// Reads the current values back from the material on enable, so the first Update writes
		// only fields that differ from the material.
		var mat = GetSharedMaterial ();
		if (mat != null) {
			prevMaskScale = mat.GetTextureScale (MATERIAL_MASK);
			prevMaskOffset = mat.GetTextureOffset (MATERIAL_MASK);
			prevAlphaMaskThreshold = mat.GetFloat (alphaMaskThresholdID);
			prevAlphaMaskBlur = mat.GetFloat(alphaMaskBlurID);
		}
	}

	// Update is called once per frame
	void Update () {
		if (shaderPropertyIsChanged ()) {
			// Changes are detected before the rendering material is fetched, so the target is
			// resolved before the values are written.
			MarkAsChanged ();
		}
		// Writes to the rendering material, which can be a stencil or mask variant of
		// graphic.material.
		UpdateShaderData (GetRenderingMaterial());
	}

	bool shaderPropertyIsChanged () {
		return 		prevMaskScale != maskScale ||
					prevMaskOffset != maskOffset ||
					prevAlphaMaskThreshold != alphaMaskThreshold ||
					prevAlphaMaskBlur != alphaMaskBlur;
	}

	void UpdateShaderData (Material mat) {
		if (null == mat) {
			return;
		}
		// Each value is written only when it changed, to avoid setting material properties every
		// frame.
		if (prevMaskScale != maskScale) {
			prevMaskScale = maskScale;
			mat.SetTextureScale (MATERIAL_MASK, maskScale);
		}

		if (prevMaskOffset != maskOffset) {
			prevMaskOffset = maskOffset;
			mat.SetTextureOffset (MATERIAL_MASK, maskOffset);
		}

		if (prevAlphaMaskThreshold != alphaMaskThreshold) {
			prevAlphaMaskThreshold = alphaMaskThreshold;
			mat.SetFloat (alphaMaskThresholdID, alphaMaskThreshold);
		}
		if(prevAlphaMaskBlur != alphaMaskBlur) {
			prevAlphaMaskBlur = alphaMaskBlur;
			mat.SetFloat (alphaMaskBlurID, alphaMaskBlur);
		}
	}
}
