/*
 * Copies the values set in the inspector into the static GameSetting members during Awake, so code
 * that reads GameSetting after this component wakes sees them. It also offers two social button
 * handlers. Each one stores a PlayerPrefs flag and opens the Facebook or Twitter address through
 * UiApplication's throttled opener.
 */
using System;
using Assets.Scripts.Wind.Mono;
using UnityEngine;

namespace Assets.Scripts.Wind.Mono {
    internal sealed class GameSettingMono : MonoBehaviour {
        public int TotalMap = 28;
        public string GameName = string.Empty;
        public string Version = string.Empty;
        public string StoreAndroidUrl = string.Empty;
        public string StoreIOSUrl = string.Empty;
        public string StoreWindowsUrl = string.Empty;
        public string FacebookUrl = string.Empty;
        public string TwitterUrl = string.Empty;
        public string AndroidBase64Key = string.Empty;

        #region START
        void Awake()
        {
            GameSetting.TotalMap = TotalMap;
            GameSetting.FacebookUrl = FacebookUrl;
            GameSetting.TwitterUrl = TwitterUrl;
            GameSetting.StoreAndroidUrl = StoreAndroidUrl;
            GameSetting.StoreIOSUrl = StoreIOSUrl;
            GameSetting.StoreWindowsUrl = StoreWindowsUrl;
            GameSetting.GameName = GameName;
            GameSetting.Version = Version;
        }

        void Start()
        {

        }
        #endregion

        #region SOCIAL
        /// <summary>
        /// The flag is written even when UiApplication.OpenURL drops the open because it came
        /// within a second of the last accepted open.
        /// </summary>
        public void GotoFacebook()
        {
            PlayerPrefs.SetInt("gotoFaceBook", 1);
            UiApplication.OpenURL(FacebookUrl);
        }

        public void GotoTwitter()
        {
            PlayerPrefs.SetInt("gotoTwiter", 1);
            UiApplication.OpenURL(TwitterUrl);
        }
        #endregion
    }
}
