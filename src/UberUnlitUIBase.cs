using UnityEngine;

using UnityEngine.UI;

public class UberUnlitUIBase : MonoBehaviour {
	[SerializeField]
	private bool copyMaterial;


	/// <summary>
	/// Cached once; after the first lookup finds a Graphic, later calls return early.
	/// </summary>
	Graphic graphic;
	Material copiedMaterial;


	/// <summary>
	///  Resolve RenderTarget. 
	/// </summary>
	private void CacheRenderTarget () {
		if (graphic != null) {
			return;
		}

		// Caching component with dynamic-generated material.
		// We can Shader Properties to that material.
		graphic = GetComponent<Graphic> ();
		// Copies only in play mode, so edit mode never creates copies that could be saved into
		// assets.
		if (graphic != null && copyMaterial && Application.isPlaying) {
			copiedMaterial = new Material (graphic.material);
			copiedMaterial.name = copiedMaterial.name + "(copy)";
			// DontSave keeps the copy out of the scene and assets; OnDestroy must free it by hand.
			copiedMaterial.hideFlags = HideFlags.DontSave | HideFlags.NotEditable;
			graphic.material = copiedMaterial;
		}
	}

	// Get Precached Shared Graphic Material.
	protected Material GetSharedMaterial () {
		CacheRenderTarget ();
		if (graphic != null) {
			return graphic.material;
		} else {
			return null;
		}
	}

	// Get Precached Shared Rendering Material.
	protected Material GetRenderingMaterial () {
		CacheRenderTarget ();

		if (graphic != null) {
			return graphic.materialForRendering;
		} else {
			return null;
		}
	}

	// mark as renderer / transform is changed. You have to update material and shader property.
	protected void MarkAsChanged () {
		// Only makes sure the Graphic and its copy are cached; it does not dirty the graphic.
		CacheRenderTarget ();
	}
	void OnDestroy () {
		if (copiedMaterial != null) {
			// DestroyImmediate is used because the object is flagged DontSave and also works in
			// edit mode.
			DestroyImmediate (copiedMaterial);
			copiedMaterial = null;
		}
	}
}
