/*
 * Sets this object's scale by matching the current aspect ratio string against a list. If nothing
 * matches, it falls back to ResolutionManager's generic fix. It then disables itself.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;

sealed  class ScaleForAspectRatio : MonoBehaviour {
	[SerializeField]
	string[] AspectRatioInputs;
	[SerializeField]
	Vector3[] AspectRatioScaleStep;


	void Start(){

		bool isOk = false;
		// AspectRatioInputs[i] pairs with AspectRatioScaleStep[i], and the first match wins.
		for (int i = 0; i < AspectRatioInputs.Length; i++) {
			string s = AspectRatioInputs [i];
			if (s == ResolutionManager.Instance.AspectRatio) {
				transform.localScale = AspectRatioScaleStep [i];
				isOk = true;
				break;
			}
		}
		if (!isOk) {
			ResolutionManager.Instance.FixScaleResolution (gameObject);
		}
		enabled = false;
	}
}
