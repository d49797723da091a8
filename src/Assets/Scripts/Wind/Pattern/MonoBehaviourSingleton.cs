/*
 * Generic singleton base with the same lazy find-or-create lookup, but the instance is not kept
 * across scene loads and duplicates are left alone. After an unload, the destroyed instance
 * compares equal to null, so the next access searches again.
 */
using UnityEngine;

namespace Assets.Scripts.Wind.Pattern {
    public class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static MonoBehaviourSingleton()
        {
        }

        private static T _instance;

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
                    }
                }
                return _instance;
            }
        }
    }
}
