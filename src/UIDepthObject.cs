/*
 * Keeps a nearly invisible 1x1 UITexture on this object so the UI draw call assigns it a render
 * queue. Whenever that queue changes, it is copied onto every material of this object's Renderer.
 */
using UnityEngine;


/// <summary>
/// UI描画順調整用クラス。 
/// 描画順用のダミーの UITexture を生成し、このオブジェクトに登録された Renderer にその描画順を設定する。 
/// 
/// 手順:
/// 手動で UIDepthObject のついた Empty を作成し、必要な描画順を設定する。 
/// 描画順を取得するターゲットとなるオブジェクトに対し UIDepthFollower を追加し、上記で登録した UIDepthObject を設定する。  
/// Hierarchy中に UIDepthObject とそこから引っ張っているUITextureが表示されるので、邪魔な場合はシーン上に置いておかない。 
/// </summary>
public class UIDepthObject : MonoBehaviour {
	private Renderer _renderer;
	private UITexture _dummyTexture;
	/// <summary>
	/// This texture is shared by every instance, created on the first CreateDummyTexture call and
	/// reused after that.
	/// </summary>
	static private Texture2D sharedDummyTex2D = null;

	/// <summary>
	/// Holds the last queue copied, which lets LateUpdate skip rewriting materials when nothing
	/// changed.
	/// </summary>
	int prevRenderQueue;

	[SerializeField] int _depth;

	public Renderer thisRenderer {
		get {
			if(_renderer == null) 	_renderer = GetComponent<Renderer>();
			return _renderer;
		}
	}

	public UITexture dummyTexture {
		get {
			if(_dummyTexture == null) {
				CreateDummyTexture();
			}
				
			return _dummyTexture;
		}
	}

	public int depth {
		get {
			return _depth;
		}

		set {
			_depth = value;

			// Reading dummyTexture creates the texture if it is missing, so setting depth before
			// Awake still builds it with the new value.
			if(dummyTexture != null) {
				dummyTexture.depth = value;
			}
		}
	}

	private void CreateDummyTexture() {
		if(_dummyTexture != null) return;

		_dummyTexture = gameObject.AddComponent<UITexture>();
		_dummyTexture.depth = depth;

		// ダミーのテクスチャを生成
		if(sharedDummyTex2D == null) {
			sharedDummyTex2D = new Texture2D(1, 1, TextureFormat.Alpha8, false);
			sharedDummyTex2D.SetPixel(0, 0, new Color(0, 0, 0, 0));
		}

		_dummyTexture.mainTexture = sharedDummyTex2D;
		_dummyTexture.width = 1;
		_dummyTexture.height = 1;
		_dummyTexture.alpha = 0.002f;
	}

	void Awake()
	{
		CreateDummyTexture();
	}

	void LateUpdate() {
		if(dummyTexture == null || dummyTexture.drawCall == null || thisRenderer == null) return;
		int renderQ = dummyTexture.drawCall.renderQueue;
		if(prevRenderQueue != renderQ) {
			// ダミーの UITexture に適用された RenderQueue をこのオブジェクトに適用する。 
			Material[] materials = thisRenderer.materials;
			foreach(Material material in materials) {
				if(material != null) {
					material.renderQueue = renderQ;
				}
			}
			prevRenderQueue = renderQ;
		}
	}
}
