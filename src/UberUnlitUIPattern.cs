using UnityEngine;

/// <summary>
/// UberUnlitUI Shader Extension component for the pattern texture.
/// This component should be attached to UI element (it requires CanvasRenderer).
/// </summary>
[ExecuteInEditMode]
[DisallowMultipleComponent]
public class UberUnlitUIPattern : UberUnlitUIBase {

	const string MATERIAL_PATTERN = "_PatternTex";

	/// <summary>
	/// Offset of pattern texture (scrolled by tweening x).
	/// </summary>
	public Vector2 patternOffset = new Vector2 (0, 0);

	/// <summary>
	/// Last value sent to the material; the material is written only when the field differs.
	/// </summary>
	Vector2 prevPatternOffset;

	void OnEnable () {
		var mat = GetSharedMaterial ();
		if (mat != null) {
			prevPatternOffset = mat.GetTextureOffset (MATERIAL_PATTERN);
		}
	}

	void Update () {
		if (prevPatternOffset != patternOffset) {
			MarkAsChanged ();
		}
		UpdateShaderData (GetRenderingMaterial ());
	}

	void UpdateShaderData (Material mat) {
		if (null == mat) {
			return;
		}
		if (prevPatternOffset != patternOffset) {
			prevPatternOffset = patternOffset;
			mat.SetTextureOffset (MATERIAL_PATTERN, patternOffset);
		}
	}
}
