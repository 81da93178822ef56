/*
 * Outlines a UI graphic by copying its triangles _fineness times, each copy offset _distance
 * around a circle and tinted _color, with the original geometry placed last in the stream.
 * ModifyMesh reads the mesh as a triangle list, ModifyVertices runs one ApplyShadow pass per
 * direction, and the list is written back and returned to the pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI {

  /// <summary>
  /// アウトライン拡張.
  /// </summary>
  /// <remarks>
  /// Outline の機種依存による非対応問題を解決するために Outline と同じことをするスクリプトに置き換え.
  /// </remarks>
  [AddComponentMenu("UI/Effects/Outline Ex", 14)]
  public class OutlineEx : BaseMeshEffect
  {
    [SerializeField]
    private Color _color = new Color(0f, 0f, 0f, 1f);
    public Color color { set { _color = value; } }

    [SerializeField]
    private float _distance = 1f;

    [SerializeField]
    private int _fineness = 8;

    [SerializeField]
    private bool _useGraphicAlpha = true;

    public override void ModifyMesh(VertexHelper vh)
    {
      if (!this.IsActive())
      {
        return;
      }
      List<UIVertex> verts = ListPool<UIVertex>.Get();
      vh.GetUIVertexStream(verts);
      ModifyVertices(verts);
      vh.Clear();
      vh.AddUIVertexTriangleStream(verts);
      ListPool<UIVertex>.Release(verts);
    }

    void ModifyVertices(List<UIVertex> verts) {
      int start = 0;
      int end = verts.Count;
      for (int i = 0; i < _fineness; i++) {
        // With fineness 8 the offsets are 45° apart, starting at (_distance, 0). Fineness 0 leaves
        // the mesh unchanged.
        float rad = Mathf.PI * 2 * i / _fineness;
        float x = _distance * Mathf.Cos(rad);
        float y = _distance * Mathf.Sin(rad);
        ApplyShadow(verts, start, end, x, y);
        // Each pass turns vertices start..end into a shifted, recolored copy and appends the
        // untouched originals. Moving the window onto the appended part makes the next pass work
        // on the originals, so N vertices with fineness 8 end as 9N.
        start = end;
        end = verts.Count;
      }
    }

    /// <summary>
    /// オブジェクトに影を適用.
    /// </summary>
    void ApplyShadow(List<UIVertex> verts, int start, int end, float x, float y)
    {
      for (var i = start; i < end; ++i) {
        UIVertex vt = verts[i];
        verts.Add(vt);
        Vector3 v = vt.position;
        v.x += x;
        v.y += y;
        vt.position = v;
        var newColor = (Color32)_color;
        if (_useGraphicAlpha) {
          // The outline alpha is scaled by the vertex alpha, so 255 and 128 give 128.
          newColor.a = (byte)((newColor.a * verts[i].color.a) / 255);
        }
        vt.color = newColor;
        verts[i] = vt;
      }
    }
  }
}
