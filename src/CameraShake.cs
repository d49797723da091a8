/*
 * Shakes the camera transform around the local position captured on enable, moving it to a new
 * random offset every physics step for ShakeTime seconds, then sets it back.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Camera))]
public class CameraShake : MonoBehaviour
{
	public float ShakeAmmount;
	public float ShakeTime;
	private float TempShakeTime;
	public Transform CameraTransform;
	Vector3 OriginPosition;

	// Use this for initialization
	void Awake()
	{
		if (CameraTransform == null) { CameraTransform = GetComponent<Camera>().transform; }
	}

	void OnEnable()
	{
		// The shake always returns to this position, so moving the camera later undoes that move
		// when a shake ends.
		OriginPosition = CameraTransform.localPosition;
	}
	
	[ContextMenu("Shake")]
	public void DoShake()
	{
		// A call during a shake resets the timer and starts a second coroutine. Both subtract from
		// the same timer, so the shake then ends sooner.
		TempShakeTime = ShakeTime;
		StartCoroutine(DoShakeing());
	}

	IEnumerator DoShakeing()
	{
		while (TempShakeTime > 0)
		{
			yield return new WaitForFixedUpdate();
			CameraTransform.localPosition = OriginPosition + Random.insideUnitSphere * ShakeAmmount;
			TempShakeTime -= Time.fixedDeltaTime;
		}
		
		TempShakeTime = 0.0f;
		CameraTransform.localPosition = OriginPosition;

	}

}
