/*
 * Plays the AudioSource on this object whenever the Button on the same object is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Wind
{
	[RequireComponent(typeof(Button), typeof(AudioSource))]
	sealed class ButtonSound : MonoBehaviour
	{
		private void Awake()
		{
			Button tempButton = GetComponent<Button>();
			AudioSource tempSource = GetComponent<AudioSource>();
		
			tempButton.onClick.AddListener(tempSource.Play);
		}

	}
}
