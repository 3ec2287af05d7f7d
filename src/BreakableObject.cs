using Mirror;
using UnityEngine;

// This object set does not have to be a networked one,
// But ive hinged this object on using necessary communication from server to all clients
// Server has authority for all applications to this collideable
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]
public class BreakableObject : NetworkBehaviour
{
    [Header("Breakable Object")]
    [SerializeField, Range(1, 5)] private int _maxHits = 1;
    /// <summary>
    /// Entry i is shown after i hits. A hit count at or past the array length shows none.
    /// </summary>
    [SerializeField] private GameObject[] _objectVisualObjects = new GameObject[1];
    [SerializeField] private ParticleSystem _breakEffect = null;
    [SerializeField] private Collider _breakableCollider = null;

    // SyncVarHook syncing the current health on all clients with the Server
    // I've hooked a discrete function that sets the object on all clients to be enabled appropriately
    [SyncVar(hook = nameof(OnBreakableHealthChange))] public int _currentHit = 0;

    // private components as its assumed these components are always there as the class is required to have these components appropriately added to the entity
    private AudioSource _aSrc = null;

    // -private awake
    #region

    // can never go wrong adding utility in awake,
    // because of the nature of awake guaranteed to be called without the object being disabled,
    // the idea is that this is just guaranteed
    private void Awake()
    {
        _aSrc = GetComponent<AudioSource>();
    }
    #endregion


    #region -syncvar hook hooked functions


    // SyncVar hook for syncing any net behaviors
    // the idea here is that anything syncvar is something that should happen for all clients but initiated from the server
    // 
    // hides all visual game objects
    // iterates through every valid hit for the meshes
    // setting the index of the visual game objects to the new value
    // as the game object in question has all children being used as visual indicators for its current state,
    // each index represents one iteration of the object's health, ie. 1-5
    private void OnBreakableHealthChange(int _oldInt, int _newInt)
    {
        // Hiding every visual first leaves exactly one active, or none past the last entry.
        for (int i = 0; i < _objectVisualObjects.Length; i++)
        {
            _objectVisualObjects[i].SetActive(false);
        }
        // past the last visual (broken), all stay hidden
        if (_newInt < _objectVisualObjects.Length)
        {
            _objectVisualObjects[_newInt].SetActive(true);
        }
    }

    private void Update()
    {
        // as you cant techincally remove NetworkIdentity components on net objects, attempting to do so will cause exceptions,
        // dissabling the box collider component and making it impossible to interact with the environment seems the next best course of action.
        if (_currentHit >= _maxHits)
        {
            // _currentHit is synced, so every peer disables its own collider.
            _breakableCollider.enabled = false;
        }
    }

    #region -Take Hit


    [ServerCallback]
    private void OnTriggerEnter(Collider other)
    {
        // do not navigate if this isnt on the server
        if (!NetworkServer.active)
            return;

        // or if the object has been flagged as broken
        if (_currentHit >= _maxHits)
            return;

        if (other.GetComponent<DamageCollider>())
        {
            // Passes the damage collider's forward direction. Rpc_BreakEffect turns it into the
            // effect's rotation.
            Init_TakeHit(other.gameObject.transform.forward);
        }
    }

    // take one hit, using syncvars to affect all clients with the 'health' of this net object
    [ServerCallback]
    public void Init_TakeHit(Vector3 _origin)
    {
        // There is no _maxHits check here. Only OnTriggerEnter stops hits once the object is
        // broken.
        if (!NetworkServer.active)
            return;

        // Goes through the property, not the field, so the change is marked for sync and the hook
        // runs.
        Network_currentHit += 1;
        Rpc_BreakEffect(_origin);
    }

    [ClientRpc]
    private void Rpc_BreakEffect(Vector3 _originPos)
    {
        _breakEffect.transform.localRotation = Quaternion.LookRotation(_originPos);
        _breakEffect.Play();
        // A slightly different pitch on each hit.
        _aSrc.pitch = Random.Range(0.9825f, 1.095f);
        _aSrc.Play();
    }

    #endregion

    /// <summary>
    /// Dirty bit 1 marks this SyncVar. The setter also calls OnBreakableHealthChange.
    /// </summary>
    public int Network_currentHit { get => _currentHit; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentHit, 1uL, OnBreakableHealthChange); }
}
#endregion
