/*
 * Pairs a network object with a threat amount, which the inspector edits as a 0 to 150 slider.
 */
using Mirror;
using UnityEngine;

[System.Serializable]
public class CreepThreatSlot
{
    [Range(0f, 150f)] public float _currentThreat;
    public NetworkIdentity _netObj = null;
}
