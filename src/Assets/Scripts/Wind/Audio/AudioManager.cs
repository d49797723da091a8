/*
 * Plays clips on pooled sound objects and gives each play a fresh id, so a caller can later stop
 * exactly that play. Volume comes from PlayerData's music or sound setting.
 */
using System.Collections.Generic;
using Assets.Scripts.Wind.Pattern;
using UnityEngine;

namespace Assets.Scripts.Wind.Audio
{
    sealed class AudioManager : MonoBehaviourSingleton<AudioManager>
    {
        [SerializeField]
        private GameObject _soundPrefab;

        private int _lastId;
        private int _onlyOneSoundId;
        private readonly Dictionary<int, AudioMono> _sounds = new Dictionary<int, AudioMono>();

        public int PlayAudio(AudioClip clip, bool isLoop, bool isMusic)
        {
            // A null clip gives 0, an id no play ever receives because ids start at 1.
            if (clip == null) return 0;

            var sound = ObjectPool.current.GetObject(_soundPrefab).GetComponent<AudioMono>();
            // A reused pooled object drops the id it had before, so stopping that older id can no
            // longer touch the new play.
            _sounds.Remove(sound.Id);
            sound.Id = ++_lastId;
            _sounds[sound.Id] = sound;
            sound.gameObject.SetActive(true);

            var playerData = DontDestroyOnLoadSingleton<PlayerData>.Instance;
            var volume = isMusic ? playerData.MusicValue : playerData.AudioValue;
            if (isLoop)
            {
                sound.PlayLoop(clip, volume);
            }
            else
            {
                sound.Play(clip, volume);
            }

            return sound.Id;
        }

        public void StopAudioLoop(int id)
        {
            AudioMono sound;
            if (_sounds.TryGetValue(id, out sound) && sound != null && sound.Id == id && sound.gameObject.activeSelf)
            {
                sound.Stop();
            }
        }

        /// <summary>
        /// The sound last started through this method is stopped before the new one begins, so
        /// calls here never overlap one another.
        /// </summary>
        public int PlayOnlyOneSound(AudioClip clip)
        {
            StopAudioLoop(_onlyOneSoundId);
            _onlyOneSoundId = PlayAudio(clip, false, false);
            return _onlyOneSoundId;
        }
    }
}
