/*
 * Reuses GameObjects instead of creating new ones. Start makes pooledAmount inactive copies of
 * each listed prefab, and lookups hand out the first inactive copy with the wanted name. An object
 * counts as free exactly while it is inactive, so callers activate what they take and PoolObject
 * frees it by deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool : MonoBehaviour
{
    /// <summary>
    /// Awake sets this, so the last pool to wake is the one every caller uses.
    /// </summary>
    public static ObjectPool current;

    [SerializeField]
    private GameObject[] pooledObjects = new GameObject[0];
    [SerializeField]
    private int pooledAmount = 5;

    private readonly List<GameObject> _pool = new List<GameObject>();

    void Awake()
    {
        current = this;
    }

    void Start()
    {
        foreach (var prefab in pooledObjects)
        {
            for (var i = 0; i < pooledAmount; i++)
            {
                _create(prefab);
            }
        }
    }

    GameObject _create(GameObject prefab)
    {
        var obj = Instantiate(prefab);
        // Instantiate names a copy with a (Clone) suffix; restoring the prefab name lets name
        // lookups find it.
        obj.name = prefab.name;
        obj.SetActive(false);
        _pool.Add(obj);
        return obj;
    }

    GameObject _getFree(string objName)
    {
        foreach (var obj in _pool)
        {
            if (obj != null && !obj.activeSelf && obj.name == objName) return obj;
        }

        return null;
    }

    public GameObject GetObject(GameObject prefab)
    {
        var obj = _getFree(prefab.name);
        return obj != null ? obj : _create(prefab);
    }

    public GameObject GetObject(string name, bool willGrow)
    {
        var obj = _getFree(name);
        if (obj != null || !willGrow) return obj;

        foreach (var prefab in pooledObjects)
        {
            if (prefab.name == name) return _create(prefab);
        }

        return null;
    }

    public void PoolObject(GameObject obj)
    {
        obj.SetActive(false);
    }
}
