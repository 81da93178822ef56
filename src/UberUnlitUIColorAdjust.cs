/*
 * Pushes inspector HSV shift, grayscale tint and inverse-colour intensity into the UI Graphic's
 * rendering material, in edit mode as well as play mode. Awake resolves the shader property IDs,
 * which later steps rely on. OnEnable then seeds the cached previous values from the shared
 * material, so values that already match it are not rewritten. Each frame, Update compares fields
 * with the cache and writes only the ones that differ. If no material is found in OnEnable, the
 * cache keeps its defaults, and the first differing frame writes those fields.
 */
using UnityEngine;

/// <summary>
/// Component to control HSVShift and InvColorIntensity.
/// worked with UberUnlitUI.
/// </summary>

[ExecuteInEditMode]
[DisallowMultipleComponent]
public class UberUnlitUIColorAdjust : UberUnlitUIBase {
	/// <summary>
	/// x: Hue (0-1), y: Saturate(0-1), z: Brightness(0-1)
	/// </summary>
	[Header("HSV Color")]
	public Vector3 HSVShift = new Vector3 (0, 1, 1);

	/// <summary>
	/// Glay scale color tint: Alpha 0 to unchanged.
	/// </summary>
	[Header("GlayScale")]
	public Color glayScaleColorTint = new Color (0.5f, 0.5f, 0.5f, 0f);

	/// <summary>
	/// Inverse color intensity (from 0.0 to 1.0)
	/// </summary>
	[Header("Inverse Color")]
	[Range (0, 1f)]
	public float invColorIntensity;


	/// <summary>
	/// Resolved once in Awake so later gets and sets use integer IDs instead of strings.
	/// </summary>
	int HSVShiftID, glayScaleColorTintID, invColorIntensityID;
	Vector3 prevHSVShift;
	Color prevGlayScaleColorTint;
	float prevInvColorIntensity;

	void Awake () {
		HSVShiftID = Shader.PropertyToID ("_HSVShift"); 
		glayScaleColorTintID = Shader.PropertyToID ("_GlayScaleColorTint"); 
		invColorIntensityID = Shader.PropertyToID ("_InvColorIntensity"); 
	}
	void OnEnable () {
		var mat = GetSharedMaterial ();

		if (mat != null) {
			var hsvShift4 = mat.GetVector (HSVShiftID);
			// The material stores a Vector4; w is dropped so the cache compares directly with the
			// Vector3 field.
			prevHSVShift = new Vector3 (hsvShift4.x, hsvShift4.y, hsvShift4.z);
			prevGlayScaleColorTint = mat.GetColor (glayScaleColorTintID);
			prevInvColorIntensity = mat.GetFloat (invColorIntensityID);
		}
	}
	void Update () {
		if (shaderPropertyIsChanged ()) {
			// Only ensures the Graphic, and any material copy, is cached; the writes happen in
			// UpdateShaderData.
			MarkAsChanged ();
		}

		// materialForRendering can differ from the shared material when material modifiers such as
		// masks are present, so writes target what is actually drawn.
		UpdateShaderData (GetRenderingMaterial());
	}

	bool shaderPropertyIsChanged () {
		return 
			prevHSVShift != HSVShift ||
			prevGlayScaleColorTint != glayScaleColorTint ||
			prevInvColorIntensity != invColorIntensity;
	}

	void UpdateShaderData (Material mat) {

		// no material / no change.
		if (null == mat) {
			return;
		}

		// Each cached value is updated as it is written, so the next frame skips unchanged fields;
		// differences within Unity's vector equality tolerance are never written.
		if (prevHSVShift != HSVShift) {
			prevHSVShift = HSVShift;
			// The unused w component is written as 0.
			mat.SetVector (HSVShiftID, new Vector4 (prevHSVShift.x, prevHSVShift.y, prevHSVShift.z, 0));
		} 

		if (prevGlayScaleColorTint != glayScaleColorTint) {
			prevGlayScaleColorTint = glayScaleColorTint;
			mat.SetVector (glayScaleColorTintID, glayScaleColorTint);
		}

		if (prevInvColorIntensity != invColorIntensity) {
			prevInvColorIntensity = invColorIntensity;
			mat.SetFloat (invColorIntensityID, invColorIntensity);
		} 
	}
}
