/*
 * Host console list row for a loaded map instance. Apply_MapInstanceData finds the MapInstance
 * behind _netId if none is set, stores the instance's network ID as the row ID, and shows "map
 * name [ID:instance ID]".
 */
using UnityEngine;
using UnityEngine.UI;

public class HC_InstanceListEntry : ListDataEntry
{
    [Header("Host Console Instance List Entry")]

    public Mirror.NetworkIdentity _netId = null;

    public MapInstance _mapInstance = null;

    public void Apply_MapInstanceData()
    {
        if (!_netId)
        {
            return;
        }

        if (!_mapInstance)
        {
            _mapInstance = _netId.GetComponent<MapInstance>();
        }

        _dataID = (int)_mapInstance.netId;

        _dataNameText.text = string.Format("{0} [ID:{1}]", _mapInstance._mapName, _mapInstance._instanceID);
    }
}
