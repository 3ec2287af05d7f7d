// A tagged point of a map where players are sent; registers itself with the MapInstance of its scene.
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public string _spawnPointTag = "startPoint";

    /// <summary>
    /// Searches its own scene's root objects, inactive ones included, and registers with the first
    /// MapInstance found. With none found, the point is not registered.
    /// </summary>
    void Awake()
    {
        foreach (GameObject _root in gameObject.scene.GetRootGameObjects())
        {
            MapInstance _mapInstance = _root.GetComponentInChildren<MapInstance>(true);
            if (_mapInstance)
            {
                _mapInstance._instanceSpawnPoints.Add(this);
                return;
            }
        }
    }
}
