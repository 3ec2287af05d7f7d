/*
 * A networked key pickup whose synced key type selects which visual child is shown. When a
 * server-side interaction calls the pickup method, the key type is passed to the interacting
 * player's dungeon component. The synced picked-up flag is then set, and its hook turns on the
 * pickup effect for that type.
 */
using UnityEngine;
using Mirror;

public class DungeonKey : NetworkBehaviour
{
    InteractTrigger _interactTrigger = null;

    [Header("Dungeon Key")]
    [SyncVar(hook =nameof(OnChangeKeyType))] public DungeonKey_Type _keyType = DungeonKey_Type.Ruby;
    public GameObject[] _keyVisuals = new GameObject[3];
    public GameObject[] _keyPickupEffects = new GameObject[3];
    [SyncVar(hook = nameof(OnPickupKey))] public bool _isPickedUp = false;


    /// <summary>
    /// Hides all visuals, then shows the one at the enum's integer value, so every key type value
    /// must be a valid index into _keyVisuals and _keyPickupEffects.
    /// </summary>
    void OnChangeKeyType(DungeonKey_Type _old, DungeonKey_Type _new)
    {
        for (int i = 0; i < _keyVisuals.Length; i++)
        {
            _keyVisuals[i].SetActive(false);
        }

        _keyVisuals[(int)_new].SetActive(true);
    }

    void OnPickupKey(bool _oldBool, bool _newBool)
    {
        if (_newBool) { _keyPickupEffects[(int)_keyType].gameObject.SetActive(true); }
    }

    void Awake()
    {
        _interactTrigger = GetComponent<InteractTrigger>();

        for (int i = 0; i < _keyVisuals.Length; i++)
        {
            _keyVisuals[i].SetActive(false);
        }

        _keyVisuals[(int)_keyType].SetActive(true);
    }

    [ServerCallback]
    public void Init_PickupKey()
    {
        // Once the flag is set, any later interaction returns here and grants nothing.
        if (_isPickedUp) { return; }

        _interactTrigger._lastNetID.gameObject.GetComponent<PlayerDungeoneering>().Receive_DungeonKey(_keyType);
        Network_isPickedUp = true;


    }

    public bool Network_isPickedUp { get => _isPickedUp; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _isPickedUp, 2uL, OnPickupKey); }
}
