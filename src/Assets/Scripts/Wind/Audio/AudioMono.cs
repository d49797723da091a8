/*
 * AudioMono plays clips on the AudioSource of its GameObject and returns that object to
 * ObjectPool.current when done. Play runs a clip once and schedules pooling for just after the
 * clip ends. PlayLoop repeats until Stop, which fades the volume out and then pools. Awake must
 * run first so Source is set.
 */
using UnityEngine;
using System.Collections;

namespace Assets.Scripts.Wind.Audio
{
	sealed class AudioMono : MonoBehaviour
	{
		private AudioSource Source;
		public int Id;
		private bool _IsPlay;

		public bool IsPlay
		{
			get { return _IsPlay; }
		}

		private void Awake()
		{
			Source = GetComponent<AudioSource>();
			_IsPlay = false;
		}

		public void PlayLoop(AudioClip clip, float sfxVolume)
		{
			if (clip == null) return;

			Source.loop = true;
			Source.clip = clip;
			Source.volume = sfxVolume;
			_IsPlay = true;
			Source.Play();
		}

		public void Play(AudioClip clip, float sfxVolume)
		{
			if (clip == null) return;

			Source.loop = false;
			Source.clip = clip;
			Source.volume = sfxVolume;
			_IsPlay = true;
			Source.Play();

			// With a 2 second clip, NR_Pool runs at 2.1 seconds.
			Invoke("NR_Pool", clip.length + 0.1f);
		}

		/// <summary>
		/// Pause and Replay act only while IsPlay, so they do nothing after Stop.
		/// </summary>
		public void Pause()
		{
			if(IsPlay)
				Source.Pause();
		}

		public void Replay()
		{
			if(IsPlay)
				Source.Play();
		}

		public void Stop()
		{
			_IsPlay = false;
			Source.loop = false;
			// The fade pools the object, so a one-off clip's pending pool call is dropped.
			CancelInvoke("NR_Pool");
			StartCoroutine(FadeVolume());
		}

		/// <summary>
		/// Volume 1.0 drops to 0.7, 0.4 and about 0.1 at 0.1 second steps. The fourth check breaks,
		/// so the source stops and pools about 0.4 seconds after Stop.
		/// </summary>
		private IEnumerator FadeVolume()
		{
			for (int i = 0; i < 4; i++)
			{
				yield return new WaitForSeconds(0.1f);
				if (Source.volume > 0.3)
					Source.volume -= 0.3f;
				else
					break;
			}
			Source.Stop();
			ObjectPool.current.PoolObject(gameObject);
		}

		private void NR_Pool()
		{
			Source.Stop();
			Source.clip = null;

			ObjectPool.current.PoolObject(gameObject);
		}

	}
}
