using UnityEngine;

namespace Assets.Scripts.Wind.Mono {
    public class PlattformDisable : MonoBehaviour
    {

    
        public bool HideWindow;
        public bool HideAndroid;
        public bool HideIOS;

        void Awake()
        {

            // Deactivates in Awake, so this object's components never reach Start.
            if (HideAndroid)
            {
                gameObject.SetActive(false);
            }
        }



    }
}
