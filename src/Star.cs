/*
 * Collectible star that reacts when a rocket or target touches it. It turns white, plays a sound
 * and tweens to the UI star position with its particles playing. It then destroys itself and
 * notifies GameManager.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Audio;

sealed class Star : MonoBehaviour {

	bool onHit;

	[SerializeField]
	float delayThenTweenTime=2f;
	[SerializeField]
	LeanTweenType easeType = LeanTweenType.easeInQuad;

	[SerializeField]
	AudioClip sound;

	[SerializeField]
	bool isRandomColor = false;

	[SerializeField]
	Color color;

	ParticleSystem ps;

	void Awake(){
		ps = transform.FindChild ("effect").GetComponent<ParticleSystem> ();
	}


	void OnEnable(){
		// The particles stay stopped until the star is collected.
		ps.Stop (true);
	}
	void Start () {
	
		if(isRandomColor) {
			GetComponent<SpriteRenderer> ().color = Color.white;
			GetComponent<Animator> ().SetTrigger ("rotate");
		}
		else 
			GetComponent<SpriteRenderer> ().color = color;
	}


	void OnTriggerEnter2D(Collider2D other){
		// onHit stops the star from being collected a second time while it is tweening.
		if (onHit) {
			return;

		}
		if (other.gameObject.tag !="Rocket") {
		if (other.gameObject.tag != "Target") {
				return;
			}
		}
		// Only rockets are checked for IsBombed, so a target, which has no Rocket component,
		// always collects the star.
		if(other.gameObject.GetComponent<Rocket>())
		if (other.gameObject.GetComponent<Rocket>().IsBombed) {
			return;
		}
		onHit = true;

		GetComponent<SpriteRenderer> ().color = Color.white;
		AudioManager.Instance.PlayAudio (sound,false,false);

		GetComponent<Animator> ().SetTrigger ("idle");

		DoTweenToTarget ();

	}



	void DoTweenToTarget(){
		ps.Play (true);
		LTDescr ltd =LeanTween.move (gameObject, UIManager.Instance.TargetStarPosition, delayThenTweenTime);
		ltd.setEase (easeType);
		ltd.setOnComplete (MoveComplete);
	}

	void MoveComplete(){

		// Destroy takes effect at the end of the frame, so OnGetStar still runs after this call.
		Destroy (gameObject);
		GameManager.Instance.OnGetStar ();
	}

}
