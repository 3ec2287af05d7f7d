/*
 * Host console list row for a connected peer, labelled with its connection ID and the player's
 * nickname, for example "[connID: 2] Rook ". The label shows "Character Select" while no Player is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class HC_PeerListEntry : ListDataEntry
{
    [Header("Host Console Peer List Entry")]

    public Mirror.NetworkIdentity _netId;

    public Player _peerPlayer;

    public void Apply_PeerDataEntry()
    {
        string _dataName = "Character Select";
        string _dataStatus = string.Empty;

        if (_peerPlayer)
        {
            _dataName = _peerPlayer._nickname ?? "";
        }

        _dataNameText.text = string.Format("[connID: {0}] {1} {2}", _dataID, _dataName, _dataStatus);
    }
}
