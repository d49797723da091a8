/*
 * During Awake, deactivates this GameObject if the flag for the running platform is set.
 * HideAndroid covers Android, HideIOS covers iPhone, and HideWindow covers every other platform,
 * the editor included.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Mono {
    public class PlattformDisable : MonoBehaviour
    {

    
        public bool HideWindow;
        public bool HideAndroid;
        public bool HideIOS;

        void Awake()
        {

            if (Application.platform == RuntimePlatform.Android ? HideAndroid : Application.platform == RuntimePlatform.IPhonePlayer ? HideIOS : HideWindow)
            {
                gameObject.SetActive(false);
            }
        }



    }
}
