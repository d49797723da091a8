/*
 * When destroyOnAwake is set, each enable schedules a return of this GameObject to
 * ObjectPool.current after awakeDestroyDelay seconds.
 */
using UnityEngine;

public class PoolDestroyer : MonoBehaviour 
{

    public bool destroyOnAwake;
    public float awakeDestroyDelay;


    public void OnEnable()
    {
        if (destroyOnAwake)
        {
            Invoke("NR_poolDestroy", awakeDestroyDelay);
        }
    }


    private void NR_poolDestroy()
    {
        ObjectPool.current.PoolObject(this.gameObject);
    }

}
