/*
 * Abstract find-or-create singleton base with a shutdown guard. Once any T instance is destroyed
 * or the application quits, Instance returns null for that T instead of creating a new object.
 */
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour 
{

	private static T _instance;

	protected SA_Singleton() {}

	private static bool applicationIsQuitting = false;



	public static T Instance  {
		get {


            if (applicationIsQuitting) {
                return null;
            }

            if (_instance == null) {
				_instance =  FindObjectOfType(typeof(T)) as T;
				if(_instance == null)  {
					_instance = new GameObject().AddComponent<T>();
					_instance.gameObject.name = _instance.GetType().Name;
				}

				
			} 

			return _instance;
		}
	}


	public static bool HasInstance {
		get {
			// Checks only the cached field, so it is false before the first Instance access even
			// if a T exists in the scene.
			return !IsDestroyed;
		}
	}


	public static bool IsDestroyed {
		get {

			if(_instance == null) {
				return true;
			}

			return false;
		}
	}


	protected virtual void OnDestroy()
	{
        _instance = null;
		SA_Singleton<T>.applicationIsQuitting = true;
	}

    protected virtual void OnApplicationQuit()
    {
        _instance = null;
        SA_Singleton<T>.applicationIsQuitting = true;
    }

}
