/*
 * Transform extensions for placing a transform next to a chosen sibling and for collecting a whole
 * subtree. MoveToBelowSibling and MoveToAboveSibling differ only in the offset they pass to
 * SetSiblingWithIndex. Offset 0 puts the target just before the sibling and offset 1 just after
 * it, reparenting the target first when needed. GetAllChildren walks the hierarchy depth first, in
 * child order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALDATOR
{
    public static class TransformExtension
    {
        /// <summary>
        /// 指定したTransformの兄弟要素にする + 先に指定した方がSiblingIndexが前になる
        /// ※先のindexが小さくなればlayoutの順番が前後するので注意 ※大抵の場合はMoveToAboveSibling/MoveToBelowSiblingでいけるはず
        /// </summary>
        public static void MoveToBelowSibling(this Transform target, Transform sibling)
        {
            SetSiblingWithIndex(target, sibling, 0);
        }

        /// <summary>
        /// 指定したTransformの兄弟要素にする + あとに指定した方がSiblingIndexが後になる
        /// ※先のindexが小さくなればlayoutの順番が前後するので注意 ※大抵の場合はMoveToAboveSibling/MoveToBelowSiblingでいけるはず
        /// </summary>
        public static void MoveToAboveSibling(this Transform target, Transform sibling)
        {
            SetSiblingWithIndex(target, sibling, 1);
        }

        /// <summary>
        /// 指定したindexのsiblingにする(MoveToAboveSibling/MoveToBelowSiblingの実装)
        /// </summary>
        private static void SetSiblingWithIndex(Transform target, Transform sibling, int offset)
        {
            if (target.parent == sibling.transform.parent)
            {
                // One is subtracted when the target sits before the sibling, because taking the
                // target out shifts the sibling down. With children A,T,B,S,C, T at 1, S at 3 and
                // offset 1: 3-1+1 = 3 gives A,B,S,T,C.
                target.SetSiblingIndex(Mathf.Max(0, sibling.GetSiblingIndex() - (target.GetSiblingIndex() < sibling.GetSiblingIndex() ? 1 : 0) + offset));
            }
            else
            {
                // 指定した要素と同じ親要素にして位置を下にする
                int siblingIndex = sibling.GetSiblingIndex();
                // This uses the index read before reparenting. With offset 0 the target takes the
                // sibling's slot and pushes it back one; with offset 1 it lands right after the
                // sibling. Local transform values are kept.
                target.SetParent(sibling.parent, false);
                target.SetSiblingIndex(siblingIndex + offset);
            }
        }

        /// <summary>
        /// 指定したtransform配下にある全てのtransformを取得する
        /// </summary>
        public static Transform[] GetAllChildren(this Transform transform, bool includeSelf = true)
        {
            // With includeSelf, the root comes first, followed by each child and then its
            // descendants before the next child.
            var allChildren = new List<Transform>();

            if (includeSelf)
            {
                allChildren.Add(transform);
            }

            // The list is filled in place by the recursion rather than rebuilt at each level.
            GetChildren_rec(transform, ref allChildren);

            return allChildren.ToArray();
        }

        private static void GetChildren_rec(Transform transform, ref List<Transform> allChildren)
        {
            foreach (Transform child in transform)
            {
                allChildren.Add(child);
                GetChildren_rec(child, ref allChildren);
            }
        }
    }
}
