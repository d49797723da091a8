/*
 * Target that starts frozen. A rocket that can collide unfreezes it, which spawns an item, plays a
 * random clip and reports the hit to GameManager. If the target leaves the plus or minus 100
 * square while still frozen, the level is lost. Leaving that square always destroys it.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Audio;

sealed class Target : MonoBehaviour {
	SpriteRenderer sp;


	public Sprite FrostSprite;
	public Sprite NormalSprite;


	bool isFrost;
	[HideInInspector]
	public bool IsOnRope;

	float MinDistanceToRemove =100;
	void Awake(){
		sp = GetComponent<SpriteRenderer> ();
	}

	void Start(){
		isFrost = true;
	}


	void LateUpdate(){
		// The bound is applied on both axes in both directions.
		if (transform.position.x > MinDistanceToRemove || 
			transform.position.y > MinDistanceToRemove ||
			transform.position.y < -MinDistanceToRemove ||
			transform.position.x < -MinDistanceToRemove) {

			// A loss is forced only for a target that is still frozen, and only while a map is
			// loaded.
			if (isFrost)
				if (GameManager.Instance.CurrentMap != null) {

					GameManager.Instance.ForceLose ();
				}
			Destroy (gameObject);
		}
	}

	public void SetFrost(bool isFrost){
		sp.sprite = isFrost ? FrostSprite : NormalSprite;
	}

	[SerializeField]
	GameObject itemObj;

	void OnCollisionEnter2D (Collision2D other) {
		if (other.gameObject.tag == "Rocket") {
			Rocket rk = other.gameObject.GetComponent<Rocket> ();
			if (!rk.CanCollision ()) {
				return;
			}
			other.gameObject.GetComponent<Rocket> ().Bomb ();
			UnFrost ();

		}

		
	}

	[SerializeField]
	AudioClip[] clips;

	public void UnFrost(){
		// The isFrost check ensures that the item, sound and hit report happen only once.
		if (isFrost) {
			isFrost = false;
			SetFrost (isFrost);

			GameManager.Instance.CreateItem (itemObj, transform.position, false);

			// The int Random.Range excludes its upper bound, so this gives 0 to Length-1. With an
			// empty array the index is 0, which fails the check below, so no sound plays.
			int index = Random.Range (1, clips.Length + 1) - 1;

			if (index >= 0 && index < clips.Length) {
				
			AudioManager.Instance.PlayOnlyOneSound (clips [index]);
			}

			GameManager.Instance.OnShootedTarget ();
		}
	}
}
