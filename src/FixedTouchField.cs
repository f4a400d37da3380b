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

	/// <summary>
	/// TouchDist holds the movement since the last frame while pressed, and is reset to zero
	/// whenever the field is released.
	/// </summary>
	void Update()
    {
		if (Pressed) {
			// The pointer id is used as an index into the current touches; if it falls outside
			// that range, the mouse position is used instead.
			if (PointerId >= 0 && PointerId < Input.touches.Length) {
				TouchDist = Input.touches[PointerId].position - PointerOld;
				PointerOld = Input.touches[PointerId].position;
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
		// Seeding PointerOld with the press position keeps the first frame's delta from jumping
		// from an old position.
		PointerOld = eventData.position;
	}

	public void OnPointerUp (PointerEventData eventData) {
		Pressed = false;
	}
}
