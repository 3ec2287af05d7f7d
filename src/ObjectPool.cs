/*
 * Holds one pool's tag, prefab, container, pooled objects, count and timer as
 * Inspector-serializable fields, with no logic.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPool
{
    public string _poolTag;
    public GameObject _spawnedPrefab;
    public GameObject _objectContainer;
    public List<GameObject> _objectPool;
    public int _objectCount;

    public float _timer = 0;
}
