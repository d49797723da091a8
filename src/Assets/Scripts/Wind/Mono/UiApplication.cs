/*
 * Wraps Application.OpenURL with a one-second throttle shared by all callers. A call within a
 * second of the last accepted open is dropped, so a double tap opens the page once.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Mono {

    public static class UiApplication {

        #region open url
        private const float OpenUrlDelayTime = 1.0f;
        private static float lastTimeOpenUrl = -1f;

        public static void OpenURL(string url)
        {
            if(Time.time > (lastTimeOpenUrl + OpenUrlDelayTime))
            {
                lastTimeOpenUrl = Time.time;
                Application.OpenURL(url);
            }
        }
        #endregion
    }
}
