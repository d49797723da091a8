using UnityEngine;


/// <summary>
/// Fires "show" and "hide" triggers on the star_bar child's Animator, each after Delay seconds.
/// Showing starts on enable, and hiding starts only when Hide is called.
/// </summary>
sealed class StarEffect : MonoBehaviour {
	public float Delay =1.5f;

	public	void Show () {
		var barAniamtor = transform.FindChild ("star_bar").GetComponent<Animator> ();
		// The trigger is skipped if the Animator is not yet initialized.
		if (barAniamtor.isInitialized) {
			barAniamtor.SetTrigger ("show");
		}
	}

	void OnEnable(){
		Invoke ("Show", Delay);
	}

	public void Hide(){
		Invoke ("NR_Hide", Delay);
	}

	void NR_Hide(){
		transform.FindChild ("star_bar").GetComponent<Animator> ().SetTrigger ("hide");
	}

	void OnDisable(){

	}
}
