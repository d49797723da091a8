/*
 * Bomb that starts when a rocket or target touches it. It plays a looping timer sound and counts
 * down timeToBomb seconds on its SpriteFont label, then calls the inherited TacDungNo. A rocket
 * that touches it is bombed first.
 */
using UnityEngine;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts.Wind.Audio;


sealed class TimeBomb : NormalBomb {

	[Tooltip ("Time for bomb explosion in second")]
	[SerializeField]
	float timeToBomb = 6;
	float endTime;
	bool isHaveBehavior;

	SpriteFont timerText;

	[SerializeField]
	AudioClip timerSound;

	void Awake(){
		timerText = transform.FindChild ("text").GetComponent<SpriteFont> ();
	}
	void Start(){
		timerText.gameObject.SetActive (false);
	}

	void OnCollisionEnter2D(Collision2D other){
		if (isHaveBehavior) {
			return;
		}
		if (other.gameObject.tag == "Rocket") {
			other.gameObject.GetComponent<Rocket> ().Bomb ();
			StartBomb ();
		} else if (other.gameObject.tag == "Target") {
			StartBomb ();
		}
	}

	void StartBomb(){
	 audioIndex  = AudioManager.Instance.PlayAudio (timerSound, true, false);
		endTime = Time.time + timeToBomb;
		timerText.gameObject.SetActive (true);

		timerText.SetText (endTime.ToString ());
		isHaveBehavior = true;

		// The finish check waits one second longer than the fuse.
		GameManager.Instance.AddMoreTimeForCheckFinish (timeToBomb+1);

	}

	void LateUpdate(){
		// Nothing ticks before StartBomb or once tacDungDaCham is set.
		if (!isHaveBehavior || tacDungDaCham) {
		
			return;
		}

		if (endTime > Time.time) {
			
			// CeilToInt rounds up, so 2.3 seconds left shows "3", and "1" stays on screen until
			// the time runs out.
			int number = Mathf.CeilToInt (endTime - Time.time);



			timerText.SetText (number.ToString ());
		}else
			TacDungNo ();
	}
}
