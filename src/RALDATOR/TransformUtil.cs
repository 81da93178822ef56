/*
 * Converts a transform's world position into coordinates on its parent Canvas, with the origin at
 * the canvas centre, by going through the canvas camera's viewport space. Without a parent Canvas,
 * or without a camera on it, it logs an error and returns localPosition.
 */
using UnityEngine;

namespace RALDATOR
{
    public static class TransformUtil
    {
        /// <summary>
        /// Canvasから見た場合の相対position座標を返す
        /// </summary>
        public static Vector2 GetRelativePositionFromCanvas(this Transform transform)
        {
            Canvas canvas = transform.GetComponentInParent<Canvas>();

            if (canvas == null)
            {
                Debug.LogError("Canvas not found in parent.");
                return transform.localPosition; // エラーを返す代わりにTransform.localPositionを返しておく
            }

            // canvasに対するカメラ
            Camera canvasCamera = canvas.worldCamera;

            if (canvasCamera == null)
            {
                Debug.LogError("Camera not found in canvas.");
                return transform.localPosition; // エラーを返す代わりにTransform.localPositionを返しておく
            }

            RectTransform canvasRectTransform = canvas.GetComponent<RectTransform>();

            Vector3 screenRectPoint = canvasCamera.WorldToViewportPoint(transform.position);

            // Viewport values run from 0 to 1, so on an 800x600 canvas the point (0.75, 0.5)
            // becomes (0.75*800-400, 0.5*600-300) = (200, 0).
            return new Vector2(screenRectPoint.x * canvasRectTransform.sizeDelta.x - (canvasRectTransform.sizeDelta.x * 0.5f),
                               screenRectPoint.y * canvasRectTransform.sizeDelta.y - (canvasRectTransform.sizeDelta.y * 0.5f));
        }
    }
}
