using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
  /// <summary>
  /// Graphic掃引用(Extend Raycast Beyond Gameview = true)で描かないテスト用Graphic.
  /// </summary>
  public class GraphicCollider : Graphic
  {
    /// <summary>
    /// 何も描画しない.
    /// </summary>
    protected override void OnPopulateMesh(VertexHelper v)
    {
      // The base builds the normal quad and then clears it, so nothing is drawn. The Graphic still
      // counts as a raycast target.
      base.OnPopulateMesh(v);
      v.Clear();
    }
  }
}
