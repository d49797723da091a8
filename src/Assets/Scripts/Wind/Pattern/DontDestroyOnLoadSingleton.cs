/*
 * Generic singleton base. Its Instance getter uses an existing T found in the scene, or creates a
 * GameObject carrying a new T, and marks that GameObject to survive scene loads. Awake on a
 * derived component keeps the first instance and destroys the GameObject of any later duplicate,
 * so only one copy persists across scenes.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Pattern {

    public class DontDestroyOnLoadSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        #region READ
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(T)) as T;
                    if (_instance == null)
                    {
                        _instance = new GameObject().AddComponent<T>();
                        _instance.gameObject.name = _instance.GetType().Name;
                        DontDestroyOnLoad(_instance.gameObject);
                    } else
                    {
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                }

                return _instance;
            }
        }
        #endregion

        #region WRITE

        static DontDestroyOnLoadSingleton()
        {
        }
    
        void Awake()
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(T)) as T;
                if(_instance != null)
                    DontDestroyOnLoad(_instance.gameObject);
            }
            else if(this != _instance)
            {
                // The whole GameObject is destroyed, along with every other component on it.
                Destroy(gameObject);
            }
        }
        #endregion

        
    }
}
