/*
 * Lets a UI icon be dragged into the scene to place a gate. Starting a drag spawns a gate clone.
 * Each drag step snaps that clone beside the nearest "Pattern" collider and turns it to match.
 * Ending the drag puts the icon back in its slot and either registers the clone with GameManager
 * or destroys it. The static item field holds the icon being dragged and is null once a drag ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using MathUtils = Assets.Scripts.Wind.Utils.MathUtils;
using Assets.Scripts.Wind.Pattern;

public class GateDragHandler : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	public static GameObject item;
	[SerializeField]
	GameObject gatePrefab;
	GameObject gateClone;
	Transform parentToReturn;
	Vector3 posToReturn;

	[SerializeField]
	RectTransform canvasTransform;

	public void OnBeginDrag(PointerEventData eventData){
		item = gameObject;
		posToReturn = transform.position;
		parentToReturn = transform.parent;

		Vector3 pos = MathUtils.CanvasToWorldPostion (canvasTransform, Camera.main, transform.position);

		// The clone is created at the icon's world-space position, and OnDrag and OnEndDrag both
		// rely on it existing.
		gateClone = GameManager.Instance.CreateItem (gatePrefab, pos, false );

		// Turning off raycast blocking lets pointer events pass through the dragged icon.
		// Reparenting it three levels up lets it leave its slot while moving.
		GetComponent<CanvasGroup> ().blocksRaycasts = false;
		item.transform.SetParent (item.transform.parent.parent.parent);


	}

	public void OnDrag(PointerEventData eventData){
		transform.position = eventData.position;


		 // transform.position was just set from the pointer, so it is in screen coordinates here.
		 Vector3 currentMouse = Camera.main.ScreenToWorldPoint (transform.position);
		UpdateGateToClosestChildPattern (currentMouse);
	}


	bool UpdateGateToClosestChildPattern(Vector3   currentMouse ){
		float offset = 4f;
	

		// Searches an 8 by 8 world-unit square centred on the pointer, because offset is 4 in each
		// direction.
		Collider2D[] colliders = Physics2D.OverlapAreaAll (currentMouse+new Vector3(-offset,offset),currentMouse+new Vector3(offset,-offset));

		GameObject closestSpace = null;
		foreach (var coli in colliders) {
			if (coli.transform.gameObject.tag == "Pattern") {
				GameObject thisSpace = coli.transform.gameObject;

				if (closestSpace == null)
					closestSpace = thisSpace;
				else {
					// The Pattern kept is the one whose box collider has a point nearest to the
					// mouse.
					if (Vector3.Distance (MathUtils.GetClosetPointToGOwithBoxCollider(currentMouse,closestSpace),currentMouse) 
						> Vector3.Distance (MathUtils.GetClosetPointToGOwithBoxCollider(currentMouse,thisSpace), currentMouse)) {
						closestSpace = thisSpace;
					}
				}
			}
		}

		if (closestSpace != null) {

			gateClone.gameObject.SetActive (true);

			BoxCollider2D bCollider2D = closestSpace.GetComponent<BoxCollider2D> ();

			float angle = closestSpace.transform.eulerAngles.z;
			float angleToRadian = closestSpace.transform.eulerAngles.z * Mathf.Deg2Rad;

			// Rotates the collider offset by the object's z angle to find the box centre in world
			// space. For example, at 90 degrees an offset of (1, 0) gives a centre of (x, y + 1).
			float x = closestSpace.transform.position.x + bCollider2D.offset.x * Mathf.Cos (angleToRadian) - bCollider2D.offset.y * Mathf.Sin (angleToRadian);
			float y = closestSpace.transform.position.y + bCollider2D.offset.x * Mathf.Sin (angleToRadian) + bCollider2D.offset.y * Mathf.Cos (angleToRadian);

			// The two points are the ends of the box's long axis, half of size.x either side of
			// the centre, so the gate slides along the box's length.
			float targetLength = 0.5f * bCollider2D.size.x;
			Vector2 firstVector = new Vector2 (x + Mathf.Cos (angleToRadian) * targetLength, y + Mathf.Sin (angleToRadian) * targetLength);
			Vector2 secondVector = new Vector2 (x + Mathf.Cos ((angle + 180) * Mathf.Deg2Rad) * targetLength, y + Mathf.Sin ((angle + 180) * Mathf.Deg2Rad) *targetLength);
		
			Vector2 closest = MathUtils.GetClosestPointOnLineSegment (firstVector, secondVector, currentMouse);

			// This offset points perpendicular to the box (angle + 90) and is half the box height
			// plus 0.2 long. The gate is placed on whichever side is nearer the mouse.
			Vector2 offsetOfMouse = 	MathUtils.GetForce (angle + 90 , bCollider2D.size.y / 2f + 0.2f);
			if (Vector3.Distance (currentMouse, offsetOfMouse + closest) < Vector3.Distance (currentMouse, closest - offsetOfMouse)) {
				closest += offsetOfMouse;
			} else {
				closest -= offsetOfMouse;
				angle = 180 + angle; //When go out to left. add 180.
			}
			gateClone.transform.eulerAngles = new Vector3 (0, 0, angle);
			gateClone.transform.position = closest;

			// The dragged icon turns to match the preview gate.
			transform.eulerAngles = new Vector3 (0, 0, angle);

			return true;
		} else {
			// With no Pattern in range, the preview is hidden and follows the pointer.
			gateClone.gameObject.SetActive (false);
			gateClone.transform.position = currentMouse;
			return false;
		}

	}
	public void OnEndDrag(PointerEventData eventData){

		item = null;
		transform.SetParent (parentToReturn);
		transform.position = posToReturn;
		GetComponent<CanvasGroup> ().blocksRaycasts = true;


		// Runs the search again at the clone's last position, so placing the gate only succeeds if
		// a Pattern still lies within that square. A true result means the clone is already
		// positioned.
		if (UpdateGateToClosestChildPattern (gateClone.transform.position)) {
			
			gateClone.SetActive (true);

			GameManager.Instance.CreateGate (gateClone.GetComponent<Gate> ());
		} else {
			Destroy (gateClone);
		}

		// Clears the rotation that the snapping gave the icon.
		transform.eulerAngles = Vector3.zero;
	}
}
