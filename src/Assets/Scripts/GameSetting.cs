/*
 * Holds the game's settings as static fields, readable from anywhere without a scene object;
 * StoreAppUrl picks the store link for the running platform.
 */
using UnityEngine;

namespace Assets.Scripts
{
    static class GameSetting
    {
        public static int TotalMap;
        public static string FacebookUrl;
        public static string TwitterUrl;
        public static string StoreAndroidUrl;
        public static string StoreIOSUrl;
        public static string StoreWindowsUrl;
        public static string GameName;
        public static string Version;

        public static string StoreAppUrl
        {
            get
            {
                // Every platform other than Android and iPhone, the editor included, gets the
                // Windows link.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        return StoreAndroidUrl;
                    case RuntimePlatform.IPhonePlayer:
                        return StoreIOSUrl;
                    default:
                        return StoreWindowsUrl;
                }
            }
        }
    }
}
