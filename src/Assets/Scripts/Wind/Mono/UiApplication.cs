using UnityEngine;

namespace Assets.Scripts.Wind.Mono {

    public static class UiApplication {

        #region open url
        private const float OpenInFacebookAppDelayTime = 1.0f;
        private static float lastTimeClickFB = -1f;

        public static void OpenURL(string url)
        {
            // Shared by all URLs: calls within one second of the last opened link are dropped.
            if(Time.time > (lastTimeClickFB + OpenInFacebookAppDelayTime))
            {
                lastTimeClickFB = Time.time;
                Application.OpenURL(url);
            }
        }
        #endregion
    }
}
