/*
 * Toggles sound effects and music between muted and a fixed volume with two child buttons. The
 * values are stored in the shared PlayerData singleton. Each button's "disable" overlay is shown
 * while its volume is zero.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Wind.Pattern;
using Assets.Scripts;

sealed class AudioPanel : MonoBehaviour {
	GameObject audioButton;
	GameObject musicButton;

	public void Start(){

		// Data must be loaded before InitVolume reads AudioValue and MusicValue below.
		DontDestroyOnLoadSingleton<PlayerData>.Instance.LoadData ();

		// The null checks mean that calling Start again does not look up the buttons again or add
		// a second click listener.
		if (!audioButton) {
			audioButton = transform.FindChild ("audio").gameObject;

			audioButton.GetComponent<Button> ().onClick.AddListener (AudioButtonClick);
		}
		if(!musicButton) {
			musicButton = transform.FindChild ("music").gameObject;
			musicButton.GetComponent<Button> ().onClick.AddListener (MusicButtonClick);
		}

		InitVolume ();
	}

	public void InitVolume(){
		Transform disable= audioButton.transform.FindChild("disable");
		disable.gameObject.SetActive(  Mathf.Approximately (DontDestroyOnLoadSingleton<PlayerData>.Instance.AudioValue, 0f));

		disable = musicButton.transform.FindChild("disable");
		disable.gameObject.SetActive(  Mathf.Approximately (DontDestroyOnLoadSingleton<PlayerData>.Instance.MusicValue, 0f));


	}

	public void AudioButtonClick(){
		// Approximately treats a near-zero value as muted, so a muted value becomes 0.6 and any
		// other value becomes 0.
		DontDestroyOnLoadSingleton<PlayerData>.Instance.AudioValue = Mathf.Approximately (DontDestroyOnLoadSingleton<PlayerData>.Instance.AudioValue, 0f)?0.6f:0;
		InitVolume ();
	}
	public void MusicButtonClick(){
	DontDestroyOnLoadSingleton<PlayerData>.Instance.MusicValue = Mathf.Approximately (DontDestroyOnLoadSingleton<PlayerData>.Instance.MusicValue, 0f)?0.4f:0;
		InitVolume ();
	}
}
