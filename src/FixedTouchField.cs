/*
 * Reports how far a pointer held on this UI element moved each frame. The pointer handlers record
 * the press, and Update turns the position change into TouchDist, which is zero while the element
 * is not pressed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FixedTouchField : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	[HideInInspector]
	public Vector2 TouchDist;

	[HideInInspector]
	public Vector2 PointerOld;

	[HideInInspector]
	protected int PointerId;

	[HideInInspector]
	public bool Pressed;

	void Update()
    {
		if (Pressed) {
			// The touch whose finger id is the pointer id is read; with none, the mouse position is used.
			int nTouch = System.Array.FindIndex(Input.touches, t => t.fingerId == PointerId);
			if (nTouch >= 0) {
				// The delta is measured since the previous frame, not since the press.
				TouchDist = Input.touches[nTouch].position - PointerOld;
				PointerOld = Input.touches[nTouch].position;
			} else {
				TouchDist = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - PointerOld;
				PointerOld = Input.mousePosition;
			}
		}
		else {
			TouchDist = new Vector2();
		}
    }

	public void OnPointerDown (PointerEventData eventData) {
		Pressed = true;
		PointerId = eventData.pointerId;
		// The press position starts the delta, so the first frame's movement is measured from
		// where the touch began.
		PointerOld = eventData.position;
	}

	public void OnPointerUp (PointerEventData eventData) {
		Pressed = false;
	}
}
