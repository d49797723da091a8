/*
 * Stationary rocket launcher. A flying rocket that hits it is moved to its pose and fired along
 * its angle. A target that hits it is pushed away, and one second later a pooled rocket is fired
 * from it. In both cases the launcher is destroyed, and isBombed stops a later collision from
 * acting.
 */
using UnityEngine;
using Assets.Scripts;

sealed class StaticRocket : MonoBehaviour {

	[SerializeField]
	float ForceToShoot = 55;

	[SerializeField]
	float ForceToBreakBar = 800;

	bool isBombed;


	void Start () {
		
		SpriteRenderer spTurn = transform.FindChild ("bg").GetComponent<SpriteRenderer>();

		// The sprite is flipped on both axes only between 91 and 269 degrees. For example, a
		// launcher at 180 is flipped, while one at 90 or 270 is not.
		float z = transform.eulerAngles.z;

		if (z < 0)
			z += 360;
		
		if (z > 91 &&  z < 269)

			spTurn.flipY = spTurn.flipX = true;
		else
			spTurn.flipY = spTurn.flipX = false;
	
		

	}
	void OnCollisionEnter2D(Collision2D other){
		if (isBombed) {
			return;
		}
		string s = other.gameObject.tag;

		if (s != null) {
			if (s == "Rocket") {
				
				if (other.gameObject.GetComponent<Rocket> ().CanCollision ()) {
					isBombed = true;
					InitRocket (other.gameObject);

					Destroy (gameObject);
				}

			} else if (s == "Target") {
				Target tar = other.gameObject.GetComponent<Target> ();
				if (tar) {

					isBombed = true;

					// The push follows the vector from launcher to target scaled by
					// ForceToBreakBar, and it is not normalized, so a farther target gets a
					// stronger push. The 3.5 seconds keeps GameManager's finish check waiting.
					tar.GetComponent<Rigidbody2D> ().AddForce ((tar.transform.position - transform.position) * ForceToBreakBar);
					GameManager.Instance.AddMoreTimeForCheckFinish (3.5f);

					Invoke ("CreateRocket", 1f);
				}
			}
		}

	}


	public void CreateRocket(){
		Destroy (gameObject);
		GameObject go = ObjectPool.current.GetObject("rocket",false);
		// If the pool returns nothing, the launcher is already destroyed and no rocket fires.
		if (!go) {
			return;
		}

		go.SetActive (true);
		go.GetComponent<Rocket> ().Shoot ();
		go.GetComponent<Rocket> ().DisableRocketGameEvent ();
		InitRocket (go);

	}
	void InitRocket(GameObject go ){

		Rocket rk = go.GetComponent<Rocket> ();

		if (rk.IsBombed) {
			return;
		}

		go.transform.position = transform.position;
		go.transform.rotation = transform.rotation;
		go.transform.localScale = transform.localScale;
		// The launch angle defaults to the launcher's z rotation. A RotateWhenTap component
		// overrides both that angle and the rocket's rotation with FinishAngle.
		float fAngle = transform.localEulerAngles.z;

		RotateWhenTap rotate = GetComponent<RotateWhenTap> ();
		if (rotate) {
			fAngle = rotate.FinishAngle;

			go.transform.eulerAngles = new Vector3 (0, 0, fAngle);
		}

		rk.AddConstanstForce (Assets.Scripts.Wind.Utils.MathUtils.GetForce(fAngle,ForceToShoot), true);
			

	}


}
