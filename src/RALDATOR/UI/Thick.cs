/*
 * Makes UI text look bold by drawing each glyph four extra times, shifted diagonally by _thickness
 * in each direction. ModifyMesh reads the mesh as a triangle stream of six vertices per character.
 * It passes either the whole stream or selected character ranges to AddVerts, which appends offset
 * copies, and then rebuilds the mesh from the enlarged list.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RALDATOR.UI
{
    [AddComponentMenu("UI/Effects/Thick", 16)]
    public class Thick : BaseMeshEffect
    {
        /// <summary>
        /// Offset added to x and y of each copy; zero stacks the copies exactly on the originals.
        /// </summary>
        [SerializeField]
        [Range(0f, 5f)]
        private float _thickness;

        /// <summary>
        /// 文字列ごとに設定できる<br />
        ///  UI上では設定できず、ログ表示などスクリプトから指定する
        /// </summary>
        /// <remarks>2個で１組のVector2。文字数ではない：1文字で6頂点</remarks>
        [SerializeField]
        private Vector2[] _boldRangeList = null;


        /// <summary>文章全体に対して太字を当てるかどうか</summary>
        [SerializeField]
        private bool _applyWholeText = true;

        /// <summary>
        /// Text(TMP含む)をBoldにしているのと同じ
        /// </summary>
        public bool applyWholeText
        {
            get
            {
                return _applyWholeText;
            }
            set
            {
                _applyWholeText = value;
            }
        }

        /// <summary>
        /// Write-only; ModifyMesh reads these ranges only while _applyWholeText is false.
        /// </summary>
        public Vector2[] boldRangeList
        {
            set
            {
                _boldRangeList = value;
            }
        }

        /// <summary>
        /// 上下左右に4文字分の表示物を用意し、テキストそのものの後ろに表示。結果、太字に見える。
        /// </summary>
        /// <param name="vh"></param>
        public override void ModifyMesh(VertexHelper vh)
        {
            if (IsActive() == false)
            {
                return;
            }

            // With whole-text off and no ranges, the mesh is left untouched.
            if (_applyWholeText == false)
            {
                if (_boldRangeList == null || _boldRangeList.Length == 0)
                {
                    return;
                }
            }

            //　1文字の描画に6頂点必要。及びIList<T>を使わないと、Clearされてしまう
            var verts = ListPool<UIVertex>.Get();
            vh.GetUIVertexStream(verts);

            // allVerts is fixed before the four calls, so later calls never copy earlier copies:
            // 10 characters give 60 vertices, growing to 300.
            if (_applyWholeText == true)
            {
                //　文章全体からなる描画対象の頂点全て。
                int allVerts = verts.Count/* 文字数 * 6*/;

                //　右上
                AddVerts(verts, 0, allVerts, -_thickness, -_thickness);
                //　右下
                AddVerts(verts, 0, allVerts, -_thickness, _thickness);
                //　左下
                AddVerts(verts, 0, allVerts, _thickness, -_thickness);
                //　左上
                AddVerts(verts, 0, allVerts, _thickness, _thickness);
            }
            else
            {
                // Here allVerts counts characters, not vertices.
                int allVerts = verts.Count / 6 /* 文字数 */;

                //　任意の文字だけボールド
                for (int boldRangeListPointer = 0; boldRangeListPointer < _boldRangeList.Length; boldRangeListPointer++)
                {
                    // Each entry is one range of characters: x is the start and y the exclusive
                    // end. For empty text the upper bound is -1, so Clamp(3, 0, -1) yields -1, Max
                    // lifts it to 0, and endIndex 0 skips the loop.
                    int startIndex = Mathf.Max(0, Mathf.Clamp((int)_boldRangeList[boldRangeListPointer].x, 0, allVerts - 1));

                    int endIndex = Mathf.Clamp((int)_boldRangeList[boldRangeListPointer].y, 0, allVerts);
                    // E.g. (2, 5) on 10 characters copies vertices 12–29 four times, appending 72
                    // vertices.
                    for (int textPointer = startIndex; textPointer < endIndex; textPointer++)
                    {
                        //　右上
                        AddVerts(verts, textPointer * 6, textPointer * 6 + 6, -_thickness, -_thickness);
                        //　右下
                        AddVerts(verts, textPointer * 6, textPointer * 6 + 6, -_thickness, _thickness);
                        //　左下
                        AddVerts(verts, textPointer * 6, textPointer * 6 + 6, _thickness, -_thickness);
                        //　左上
                        AddVerts(verts, textPointer * 6, textPointer * 6 + 6, _thickness, _thickness);
                    }
                }
            }

            //　削除してから追加。
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);

            // The pooled list must not be used after release.
            ListPool<UIVertex>.Release(verts);
        }

        /// <summary>
        /// 上下左右に4文字分の表示物を用意し、テキストそのものの後ろに表示。結果、太字に見える。
        /// </summary>
        private void AddVerts(System.Collections.Generic.List<UIVertex> verts, int start, int end, float x, float y)
        {
            // end is fixed, so vertices appended here are never revisited; UIVertex is a struct,
            // so the source vertex stays unchanged.
            for (var i = start; i < end; ++i)
            {
                UIVertex vt = verts[i];
                Vector3 v = vt.position;
                v.x += x;
                v.y += y;
                vt.position = v;

                verts.Add(vt);

            }
        }
    }
}
