/*
 * Each frame, fits this camera's viewport to the screen region between two world markers as seen
 * by a source camera. It also scales the orthographic size to that region's height, and runs in
 * edit mode too.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
public class Viewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;
    public Transform bottomRight;
    public float fullSize = 1.0f;

    private Camera mCam;

    void Start()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null)
        {
            sourceCamera = Camera.main;
        }
    }

    void LateUpdate()
    {
        if (topLeft != null && bottomRight != null)
        {
            // screen space coordinates
            Vector3 screenTopLeft = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 screenBottomRight = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Unity viewport rects start at the bottom-left, so y comes from bottomRight. With
            // markers at screen (200, 800) and (600, 400) on a 1000×1000 screen, the rect is (0.2,
            // 0.4, 0.4, 0.4), and fullSize 5 gives size 2.
            Rect viewportRect = new Rect(
                screenTopLeft.x / Screen.width,
                screenBottomRight.y / Screen.height,
                (screenBottomRight.x - screenTopLeft.x) / Screen.width,
                (screenTopLeft.y - screenBottomRight.y) / Screen.height);

            float size = fullSize * viewportRect.height;

            // Assigning only on change avoids setting camera properties every frame.
            if (viewportRect != mCam.rect)
            {
                mCam.rect = viewportRect;
            }

            if (mCam.orthographicSize != size)
            {
                mCam.orthographicSize = size;
            }
        }
    }
}
