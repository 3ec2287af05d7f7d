/*
 * Tracks on the server which of three dungeon keys a player holds, as SyncVar booleans that Mirror
 * copies to clients. Each server-only method first sends the owning client a chat message through
 * the sibling ChatBehaviour, then sets or clears flags. Awake must have cached that component
 * before any of them is called.
 */
using UnityEngine;
using Mirror;

public class PlayerDungeoneering: NetworkBehaviour
{
    #region Components
    private ChatBehaviour _cB;
    #endregion

    #region Player Dungeon Information
    [Header("Dungeoneering")]
    [SyncVar] public bool _hasRubyKey = false;
    [SyncVar] public bool _hasSapphireKey = false;
    [SyncVar] public bool _hasEmeraldKey = false;
    #endregion

    void Awake()
    {
        _cB = GetComponent<ChatBehaviour>();
    }

    /// <summary>
    /// Any key type other than Ruby, Sapphire or Emerald still sends the message but changes no
    /// flag.
    /// </summary>
    [ServerCallback]
    public void Receive_DungeonKey(DungeonKey_Type _key)
    {
        _cB.Target_RecieveMessage($"You recieved a {_key} Key.");

        switch(_key)
        {
            case DungeonKey_Type.Ruby:
            _hasRubyKey = true;
            break;

            case DungeonKey_Type.Sapphire:
            _hasSapphireKey = true;
            break;

            case DungeonKey_Type.Emerald:
            _hasEmeraldKey = true;
            break;
        }
    }

    [ServerCallback]
    public void Remove_DungeonKey(DungeonKey_Type _key)
    {
        _cB.Target_RecieveMessage($"You lost a {_key} Key.");

        switch(_key)
        {
            case DungeonKey_Type.Ruby:
            _hasRubyKey = false;
            break;

            case DungeonKey_Type.Sapphire:
            _hasSapphireKey = false;
            break;

            case DungeonKey_Type.Emerald:
            _hasEmeraldKey = false;
            break;
        }
    }

    /// <summary>
    /// Clears all three flags in one call, whichever keys were held.
    /// </summary>
    [ServerCallback]
    public void Clear_AllDungeonData()
    {
        _cB.Target_RecieveMessage("Your dungeon key holder dissipates.");

        _hasRubyKey = false;
        _hasSapphireKey = false;
        _hasEmeraldKey = false;
    }
}
