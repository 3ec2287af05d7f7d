/*
 * Keeps reusable copies of every prefab found in the Resources folders _COMBATELEMENT, _CONDITION
 * and _ITEM, one ObjectPool per prefab, tagged with the prefab's name. Start builds a named
 * container under containerParent for each prefab and fills it with four inactive copies.
 * RequestObject activates an idle copy from the pool with a matching tag, or adds a new copy when
 * all are in use, and can schedule its return. Returning an object reparents it to the container
 * matching its name and deactivates it, which marks it free again. Pressing F9 destroys every
 * container and rebuilds all pools.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public static PoolManager _current;
    public Transform containerParent = null;
    public GameObject _emptyContainerFab = null;
    public List<ObjectPool> objectPools = new List<ObjectPool>();
    ObjectPool requestedObjectPool = default(ObjectPool);

    private void Awake()
    {
        if (_current == null)
        {
            _current = this;
        }
        else
        {
            // A second manager destroys its own GameObject, leaving the first as _current.
            Destroy(gameObject);
        }
    }

    void Start()
    {
        Initialize_PoolManager();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.F9))
        {
            // Destroying a container also destroys the pooled objects still parented under it.
            for(int i=0;i< objectPools.Count; i++)
            {
                Destroy(objectPools[i]._objectContainer);
            }
            objectPools.Clear();

            Initialize_PoolManager();
        }
    }

    void Initialize_PoolManager()
    {
        GameObject[] _combatableFabs = Resources.LoadAll<GameObject>("_COMBATELEMENT");

        foreach (GameObject _fab in _combatableFabs)
        {
            if (_fab != null)
            {
                GameObject _container = Instantiate(_emptyContainerFab, transform.position, Quaternion.identity);
                _container.name = "_container_" + _fab.name;
                _container.transform.parent = containerParent;

                // Capacity 10 is only a starting size; the list grows as objects are added.
                List<GameObject> _pool = new List<GameObject>(5 * 2);

                ObjectPool _objectPool = new ObjectPool
                {
                    _poolTag = _fab.name,
                    _objectContainer = _container,
                    _spawnedPrefab = _fab,
                    _objectCount = 4,
                    _timer = 0.95f,
                    _objectPool = _pool
                };

                objectPools.Add(_objectPool);
            }
        }

        GameObject[] _conditionedFabs = Resources.LoadAll<GameObject>("_CONDITION");

        foreach (GameObject _fab in _conditionedFabs)
        {
            if (_fab != null)
            {
                GameObject _container = Instantiate(_emptyContainerFab, transform.position, Quaternion.identity);
                _container.name = "_container_" + _fab.name;
                _container.transform.parent = containerParent;

                List<GameObject> _pool = new List<GameObject>(5 * 2);

                ObjectPool _objectPool = new ObjectPool
                {
                    _poolTag = _fab.name,
                    _objectContainer = _container,
                    _spawnedPrefab = _fab,
                    _objectCount = 4,
                    _timer = 0,
                    _objectPool = _pool
                };

                objectPools.Add(_objectPool);
            }
        }

        GameObject[] _itemFabs = Resources.LoadAll<GameObject>("_ITEM");

        foreach (GameObject _fab in _itemFabs)
        {
            if (_fab != null)
            {
                GameObject _container = Instantiate(_emptyContainerFab, transform.position, Quaternion.identity);
                _container.name = "_container_" + _fab.name;
                _container.transform.parent = containerParent;

                List<GameObject> _pool = new List<GameObject>(5 * 2);

                ObjectPool _objectPool = new ObjectPool
                {
                    _poolTag = _fab.name,
                    _objectContainer = _container,
                    _spawnedPrefab = _fab,
                    _objectCount = 4,
                    _timer = 3f,
                    _objectPool = _pool
                };

                objectPools.Add(_objectPool);
            }
        }

        // Filling runs after all three folders are registered; GenerateObjects appends to the
        // pool's own list and returns that same list.
        foreach (ObjectPool _pool in objectPools)
        {
            if (_pool != null)
            {
                _pool._objectPool = GenerateObjects(_pool._objectCount, _pool);
            }
        }
    }

    //hide gameObjects in pool
    List<GameObject> GenerateObjects(int numOfObjects, ObjectPool objPool)
    {
        for (int i = 0; i < numOfObjects; i++)
        {
            GameObject obj = Instantiate(objPool._spawnedPrefab);
            // Copies keep the prefab's name without a clone suffix, and
            // Init_ReturnObjectToContainer uses that name to find the container.
            obj.name = objPool._spawnedPrefab.name;

            if (objPool._objectContainer)
            {
                obj.transform.SetParent(objPool._objectContainer.transform);
            }
            // Inactive means free: RequestObject hands out only objects that are not active in the
            // hierarchy.
            obj.SetActive(false);

            objPool._objectPool.Add(obj);
        }
        return objPool._objectPool;
    }

    public GameObject RequestObject(string _tag, float _time)
    {
        // Every pool is scanned, and the last one whose tag equals _tag becomes
        // requestedObjectPool.
        foreach(ObjectPool _pool in objectPools)
        {
            if (_pool != null)
            {
                if (_pool._poolTag == _tag)
                {
                    requestedObjectPool = _pool;
                }
            }
        }

        foreach (GameObject reserveObj in requestedObjectPool._objectPool)
        {
            if (reserveObj != null)
            {
                if (reserveObj.activeInHierarchy == false)
                {
                    reserveObj.SetActive(true);

                    // A _time of 0 or less leaves the object active until
                    // Init_ReturnObjectToContainer is called for it.
                    if(_time > 0)
                    {
                        StartCoroutine(DisableObject_Timer(reserveObj, _time));
                    }

                    return reserveObj;
                }
            }
        }

        // When every copy is in use, the pool grows by one copy, and that copy stays in the list
        // for later reuse.
        GameObject newObj = Instantiate(requestedObjectPool._spawnedPrefab);
        newObj.name = requestedObjectPool._spawnedPrefab.name;
        if (requestedObjectPool._objectContainer)
        {
            newObj.transform.SetParent(requestedObjectPool._objectContainer.transform);
        }

        requestedObjectPool._objectPool.Add(newObj);

        if (_time > 0)
        {
            StartCoroutine(DisableObject_Timer(newObj, _time));
        }
        return newObj;
    }

    IEnumerator DisableObject_Timer(GameObject _obj, float _timer)
    {
        yield return new WaitForSeconds(_timer);

        // A destroyed object compares equal to null in Unity, so an object destroyed during the
        // wait is skipped.
        if (_obj == null)
        {
            yield break;
        }

        Init_ReturnObjectToContainer(_obj);
    }

    public void Init_ReturnObjectToContainer(GameObject _obj)
    {
        if (_obj == null) return;

        // The object's current name must match a container name, "_container_" plus the prefab
        // name; the first match wins.
        for (int i = 0; i < objectPools.Count; i++)
        {
            if (objectPools[i]._objectContainer.name == "_container_" + _obj.name)
            {
                _obj.transform.SetParent(objectPools[i]._objectContainer.transform);
                break;
            }
        }

        // Deactivation happens even when no container matches, so the object becomes available to
        // its pool again.
        _obj.SetActive(false);
    }

}
