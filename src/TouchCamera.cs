/*
 * Pans and zooms an orthographic camera from touch input every frame. One finger drags the view,
 * and two fingers pinch to change orthographicSize within minOrthoSize and maxOrthoSize while
 * keeping the point between them fixed. oldTouchPositions keeps last frame's touch points, and
 * whether slot 1 is null records which gesture was active. Because of that, a change in finger
 * count only resets the baseline and never makes the view jump. On any axis where a move would
 * take |x| past maxX or |y| past maxY, the camera keeps its old coordinate.
 */
using UnityEngine;

public class TouchCamera : MonoBehaviour {
    Vector2 oldTouchVector;
    /// <summary>
    /// A null entry means there is no baseline yet. A non-null slot 1 means last frame was a
    /// two-finger gesture.
    /// </summary>
    Vector2?[] oldTouchPositions = { null, null };

    float oldTouchDistance;

    public float minOrthoSize = 1.5f;
    public float maxOrthoSize = 5f;

    public float maxX = 10;
    public float maxY = 10;

    void Update() {

        if (Input.touchCount == 0) {
            oldTouchPositions[0] = null;
            oldTouchPositions[1] = null;
        } else if (Input.touchCount == 1) {

            // Starting a drag, or dropping from two fingers to one, only stores the baseline, so
            // the camera does not move on that frame.
            if (oldTouchPositions[0] == null || oldTouchPositions[1] != null) {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = null;
            } else {

                Vector2 tapPos = Input.GetTouch(0).position;

                // orthographicSize is half the view height in world units, so size*2/pixelHeight
                // converts pixels to world units. For example, size 5 at 1000 px is 0.01 per
                // pixel, so a 100 px drag moves 1 unit. old minus new makes the content follow the
                // finger.
                Vector3 newPos = transform.position + transform.TransformDirection((oldTouchPositions[0].Value - tapPos) * GetComponent<Camera>().orthographicSize / GetComponent<Camera>().pixelHeight * 2f);
                // A move out of bounds is dropped on that axis rather than clamped to the limit.
                if (Mathf.Abs(newPos.x) > maxX) {
                    newPos.x = transform.position.x;
                }
                if (Mathf.Abs(newPos.y) > maxY) {
                    newPos.y = transform.position.y;
                }

                transform.position = newPos;
                
                oldTouchPositions[0] = tapPos;
            }
        } else {

            if (oldTouchPositions[1] == null) {
                oldTouchPositions[0] = Input.GetTouch(0).position;
                oldTouchPositions[1] = Input.GetTouch(1).position;
                oldTouchVector = (Vector2)(oldTouchPositions[0] - oldTouchPositions[1]);
                oldTouchDistance = oldTouchVector.magnitude;
            } else {

                Vector2 screen = new Vector2(GetComponent<Camera>().pixelWidth, GetComponent<Camera>().pixelHeight);

                Vector2[] newTouchPositions = {
                    Input.GetTouch(0).position,
                    Input.GetTouch(1).position
                };
                Vector2 newTouchVector = newTouchPositions[0] - newTouchPositions[1];
                float newTouchDistance = newTouchVector.magnitude;

                // old0+old1-screen equals twice the offset of the old midpoint from the screen
                // centre. Multiplying by size/height turns it into world units, so the camera
                // first moves onto the old pinch midpoint.
                Vector3 newPos = transform.position + transform.TransformDirection(((oldTouchPositions[0] + oldTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y).GetValueOrDefault());
                if (Mathf.Abs(newPos.x) > maxX) {
                    newPos.x = transform.position.x;
                }
                if (Mathf.Abs(newPos.y) > maxY) {
                    newPos.y = transform.position.y;
                }
                transform.position = newPos;

                // The old/new distance ratio shrinks the size when the fingers spread. For
                // example, 200 px to 400 px halves it. Out of range, the size stays but both pans
                // still apply.
                double newOrthoSize = GetComponent<Camera>().orthographicSize * (oldTouchDistance / newTouchDistance);
                if (newOrthoSize >= minOrthoSize && newOrthoSize <= maxOrthoSize) {
                    GetComponent<Camera>().orthographicSize *= oldTouchDistance / newTouchDistance;
                }

                // Steps back by the new midpoint offset at the new size, so the content under the
                // fingers stays put while zooming and panning together.
                Vector3 newPos2 = transform.position - transform.TransformDirection((newTouchPositions[0] + newTouchPositions[1] - screen) * GetComponent<Camera>().orthographicSize / screen.y);
                if (Mathf.Abs(newPos2.x) > maxX) {
                    newPos2.x = transform.position.x;
                }
                if (Mathf.Abs(newPos2.y) > maxY) {
                    newPos2.y = transform.position.y;
                }
                transform.position = newPos2;

                oldTouchPositions[0] = newTouchPositions[0];
                oldTouchPositions[1] = newTouchPositions[1];
                oldTouchVector = newTouchVector;
                oldTouchDistance = newTouchDistance;
            }
        }
    }
}
