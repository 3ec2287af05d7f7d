/*
 * Runs one networked dropped item: the server launches it, settles it on the ground and times it
 * out, while every client shows the pickup flight. Item data and currency amount are SyncVars
 * whose hooks refresh ItemObjectVisual. A tagged drop first counts down its owner tag, then a
 * destroy countdown that makes the mesh flash near the end. OnInteract schedules the unspawn and
 * sends Rpc_Pickup, which switches each client to local physics so the item flies toward the
 * picking player. Tagged currency is credited to its player automatically once the spawn jump
 * ends.
 */
using UnityEngine;
using Mirror;

public class ItemObject : NetworkBehaviour, IInteractable
{
    [Header("Item Object General Parameters")]
    [SyncVar]
    public NetworkIdentity _taggedID = null;
    [SyncVar(hook = nameof(OnItemStructApply))]
    public ItemStruct _itemStruct;
    [SyncVar(hook = nameof(OnCurrencyApply))]
    public int _currencyDropAmount = 0;
    [HideInInspector]
    public ScriptableItem _foundItem;
    [HideInInspector]
    public NetworkIdentity _playerPickupParentID;
    ItemObjectVisual _itemObjVisual = null;
    public bool _isPickedUp = false;
    public bool _canPickUp = true;
    public bool _localPickup = false;

    [Header("Equipment Sync Parameters")]
    [SyncVar]
    public StatStruct _statStruct;

    [Header("Item Object Physics")]
    public Rigidbody _rb = null;
    [SerializeField] float _gravityMultiplier = 3.5f;
    [SerializeField] float _jumpForceAtSpawn = 16.5f;
    bool _canCheckGround = false;

    [Header("Item Object Timers")]
    [SerializeField] float _tagResetTimer = 6.5f; // Removes ownership after n amount of time
    [SerializeField] float _destroyObjectTimer = 35.5f;
    float _currentTagResetTimer = 0.0f;
    float _currentDestroyObjectTimer = 0.0f;
    bool _beginDestroy = false;


    [ServerCallback]
    public void OnInteract(NetworkIdentity _netID)
    {
        if (!NetworkServer.active){ return; }
        // Repeated interactions within the 0.6-second window schedule only one unspawn.
        if (!IsInvoking(nameof(UnspawnObject))) { Invoke(nameof(UnspawnObject), 0.60f); }
        _itemObjVisual.Network_flashItemMesh = false;
        _itemObjVisual._itemVisualObject.transform.SetParent(transform);
        Rpc_Pickup(_netID);
    }

    [ServerCallback]
    public void UnspawnObject() 
    {
        if (!NetworkServer.active) { return; }
        NetworkServer.UnSpawn(gameObject);
        Destroy(gameObject);
    }



    [ServerCallback]
    public void SetItemData(ItemStruct _setItemStruct)
    {
        if (!NetworkServer.active) { return; }
        // Writing through the property marks the field for sync and routes the change to
        // OnItemStructApply.
        Network_itemStruct = _setItemStruct;
    }


    void OnItemStructApply(ItemStruct _oldStruct, ItemStruct _newStruct)
    {
        // If no item matches the name, the visual is left unchanged.
        _foundItem = GameManager._current.LocateItem(_newStruct._itemName);
        if (_foundItem != null) 
        {
            _itemObjVisual.Apply_ItemObjectVisual(); 
        }
    }

    void OnCurrencyApply(int _oldAmount, int _newAmount)
    {
        if(_newAmount != _oldAmount)
        {
            _itemObjVisual.Apply_ItemObjectVisual();
        }
    }



    void Awake()
    {
        _itemObjVisual = GetComponent<ItemObjectVisual>();
    }

    void Start()
    {
        // Only the server simulates physics; clients stay kinematic until a pickup.
        _rb.isKinematic = !isServer;
        if (isServer) 
        {
           _rb.AddForce(Random.Range(-0.80f, 0.80f), _jumpForceAtSpawn, Random.Range(-0.80f, 0.80f), ForceMode.Impulse);
            // Pickup and ground snapping stay off for 1.65 seconds so the launch is not cut short.
            Invoke(nameof(Enable_GroundCheckToVelocityZero), 1.65f);
            _currentTagResetTimer = _tagResetTimer;
            _currentDestroyObjectTimer = _destroyObjectTimer;
            _canPickUp = false;
        }
    }

    void Update()
    {
        Handle_TimerParams();
    }


    [ServerCallback]
    void Handle_TimerParams() {
        if (!NetworkServer.active) { return; }
        // Once picked up, the item stops its timers; the unspawn scheduled by OnInteract removes
        // it.
        if (_isPickedUp) { return; }
        if (_taggedID)
        {
            if (_currentTagResetTimer > 0.0f)
            {
                // Timers drop 3.25 units per second, so a 6.5 tag lasts 2 seconds and a 35.5
                // destroy timer lasts about 10.9.
                _currentTagResetTimer -= 3.25f * Time.deltaTime;
            }
            if (_currentTagResetTimer <= 0.0f)
            {
                _beginDestroy = true;
                _taggedID = null;
                _currentTagResetTimer = 0.0f;
            }
        }
        else {
            // Untagged items start the destroy countdown at once; tagged ones start only after the
            // tag expires.
            _beginDestroy = true;
        }

        Do_ItemObjectDestroy();
    }

    [ServerCallback]
    void Enable_GroundCheckToVelocityZero()
    {
        if (!NetworkServer.active) { return; }
        _canCheckGround = true;
        _canPickUp = true;
        if(_taggedID != null)
        {
            // The tagged player gets a chat message and the currency, then the usual pickup
            // sequence runs.
            if (_currencyDropAmount > 0)
            {
                string _playerLogicMessage = "Picked up " + GameManager._current._statLogics._currencyName + ". (+" + _currencyDropAmount + ")";
                Player _player = _taggedID.GetComponent<Player>();
                _player.GetComponent<ChatBehaviour>().Target_GameLogicMessage(_playerLogicMessage);
                _player.GetComponent<PlayerInventory>().AddCurrency(_currencyDropAmount);
                OnInteract(_taggedID);
            }

        }
    }

    void FixedUpdate()
    {
        // Clients simulate physics only after Rpc_Pickup makes the body non-kinematic.
        if (!isServer && !_isPickedUp) { return; } 

        // An extra downward impulse every physics step makes the item fall faster.
        _rb.AddForce(0.0f, -_gravityMultiplier, 0.0f, ForceMode.Impulse);
        if (_isPickedUp)
        {
            if (_playerPickupParentID)
            {
                // With its collider off, the flying item is not blocked on its way to the player.
                GetComponentInChildren<CapsuleCollider>().enabled = false;
                Vector3 _flyingDirection = _playerPickupParentID.gameObject.transform.position - transform.position;
                _rb.AddRelativeForce(_flyingDirection.normalized * 14.5f, ForceMode.Force);
            }
        }

        Handle_CheckItemObjectCollider();
    }

    void Init_FollowPlayerOnPickup() { _itemObjVisual._followPlayerOnPickup = true; }


    [ServerCallback]
    void Handle_CheckItemObjectCollider()
    {
        if (!NetworkServer.active) { return; }
        if (!isServer) { return; }
        if (_isPickedUp) { return; }
        Vector3 _rigidbodyRaycastDownPosition = new Vector3(transform.position.x, transform.position.y, transform.position.z);

        if (gameObject.scene.GetPhysicsScene().Raycast(_rigidbodyRaycastDownPosition, Vector3.down, 0.85f, LayerMask.GetMask("ItemObject")))
        {
            Vector3 _dirToTargetPos = Random.insideUnitSphere * 3.50f;
            _dirToTargetPos.y = 0.0f;
        }
        // Velocity is zeroed only once the ground check is enabled, so the spawn jump is not
        // cancelled mid-air.
        if (gameObject.scene.GetPhysicsScene().Raycast(_rigidbodyRaycastDownPosition, Vector3.down, 1.25f, LayerMask.GetMask("Ground")))
        {
            if (_canCheckGround) { _rb.velocity = Vector3.zero; }
        }
        // Items that fall below y = -125 are removed.
        if (transform.position.y <= -125.0f) { UnspawnObject(); }
    }
    void Do_ItemObjectDestroy() {
        if (!_beginDestroy) { return; }
        if (_currentDestroyObjectTimer > 0.0f)
        {
            _currentDestroyObjectTimer -= 3.25f * Time.deltaTime;
        }
        // With 7.5 units left, about 2.3 seconds, flashing is switched on once; the flag check
        // stops it being set again every frame.
        if (_currentDestroyObjectTimer <= 7.50f && !_itemObjVisual._flashItemMesh)
        {
            _itemObjVisual.Network_flashItemMesh = true;
        }
        if (_currentDestroyObjectTimer <= 0.0f)
        {
            _currentDestroyObjectTimer = 0.0f;
            UnspawnObject();
        }
    }


    [ClientRpc(excludeOwner = false)]
    void Rpc_Pickup(NetworkIdentity _netID)
    {
        // Runs on every client, including the host, which turns off NetworkTransform position sync
        // so each client animates the flight locally.
        _canPickUp = false;
        _isPickedUp = true;
        _playerPickupParentID = _netID;
        StopAllCoroutines();
        _itemObjVisual._itemObjectParticle.Stop();
        GetComponent<NetworkTransform>().syncPosition = false;
        _rb.isKinematic = false;
        // An upward pop of 12.5, then the visual starts following the player after 0.35 seconds.
        _rb.velocity = new Vector3(0.0f, 12.5f, 0.0f);
        Invoke(nameof(Init_FollowPlayerOnPickup), 0.35f);
    }

    /// <summary>
    /// Assigning through these properties marks the SyncVar dirty, with bits 1, 2 and 4, and calls
    /// any hook.
    /// </summary>
    public NetworkIdentity Network_taggedID { get => _taggedID; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _taggedID, 1uL, null); }
    public ItemStruct Network_itemStruct { get => _itemStruct; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _itemStruct, 2uL, OnItemStructApply); }
    public int Network_currencyDropAmount { get => _currencyDropAmount; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currencyDropAmount, 4uL, OnCurrencyApply); }
}
