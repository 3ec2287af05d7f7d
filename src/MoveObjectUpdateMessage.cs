// The positions and rotations of a map's moving objects, sent to a client entering the map.
using Mirror;
using UnityEngine;

public struct MoveObjectUpdateMessage : NetworkMessage
{
    /// <summary>
    /// Entry i of _positions and entry i of _rotations describe the same moving object.
    /// </summary>
    public Vector3[] _positions;
    public Vector3[] _rotations;
}
