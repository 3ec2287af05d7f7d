/*
 * Turns a trigger volume into a networked on/off switch that runs two inspector event lists after
 * an optional delay. The server decides the state from player (or also creep) colliders staying in
 * or leaving the volume, from an interaction call, or from a counter becoming full. It then runs
 * the events itself and sets the synced _triggerEnabled flag, whose hook replays the same events
 * on clients. Options add one-shot use, dungeon key checks, a chat message to the last interactor,
 * a timed switch-off and following another transform.
 */
using Mirror;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class InteractTrigger : NetworkBehaviour, IInteractable
{
    [Header("Network Interact Trigger")]
    [SerializeField] private UnityEvent _OnTriggerEvent;
    [SerializeField] private UnityEvent _OffTriggerEvent;

    [Header("Trigger Message")]
    [SerializeField] private string _triggerMessage = "";

    [Header("Follow Transform")]
    [SerializeField] private Transform _followObjectTransform = null;
    [SerializeField] private Vector3 _transformFollowAdjust = Vector3.zero;

    [Header("Trigger Timer")]
    [SerializeField][Range(0f, 250f)] private int _resetTimer = 0;
    [SerializeField][Range(0f, 5f)] private float _timeBeforeEventInvoke = 0f;
    [SerializeField] private bool _resetInvokeOnExit = false;
    /// <summary>
    /// Set while a stay check is cooling down or while TriggerTimer runs; OnTriggerStay ignores
    /// contacts while it is set, and OnTriggerExit does too when _resetTimer is above 0.
    /// </summary>
    private bool _timerBuffer = false;

    [Header("Trigger Counter")]
    [SerializeField] private int _maxCounter = 0;
    [SerializeField] private bool _triggerAtMaxCounterOnly = false;
    private int _currentCounter = 0;
    public int _CurrentCounter
    {
        get { return _currentCounter; }
        // Clamps to 0.._maxCounter, so extra Add_Counter calls are absorbed: with _maxCounter 3 a
        // fourth increment leaves 3. With _maxCounter 0 the counter is always 0, which already
        // counts as full.
        set
        {
            if(value < 0)
            {
                value = 0;
            }
            if(value > _maxCounter)
            {
                value = _maxCounter;
            }
            _currentCounter = value;
        }
    }

    [Header("Dungeon Key Trigger")]
    public DungeonKey_Type _dungeonKeyType = DungeonKey_Type.Ruby;
    public bool _requireDungeonKey = false;

    [Header("Trigger Runtime Conditions")]
    [SyncVar(hook = "OnTriggerEnable")] public bool _triggerEnabled = false;
    [SyncVar] public bool _requireInteractionKey = false;
    [SerializeField] private bool _oneTimeOnly = false;
    [SerializeField] private bool _playerOnlyTrigger = true;

    [Space]
    public NetworkIdentity _lastNetID = null;
    public bool _wasInteractedWith = false;
    void Awake()
    {
        // Every instance starts off, whatever value was serialized.
        _triggerEnabled = false;
        // The layer follows _requireInteractionKey as loaded; later synced changes don't move the
        // object to another layer.
        if (_requireInteractionKey)
        {
            gameObject.layer = LayerMask.NameToLayer("Interactable");
        }
        else { gameObject.layer = LayerMask.NameToLayer("Ignore Raycast"); }

        // Detached to world space so a parent's movement doesn't carry the volume;
        // _followObjectTransform is the way to make it move.
        if(transform.parent != null)
        {
            transform.SetParent(null);
        }

        if (GetComponent<Collider>())
        {
            GetComponent<Collider>().isTrigger = true;
        }
    }

    private void Update()
    {
        // Runs on every instance each frame; because Init_InvokeTrigger sets _triggerEnabled, this
        // fires once each time the flag is cleared while the counter stays full.
        if (_triggerAtMaxCounterOnly && _currentCounter == _maxCounter && !_triggerEnabled)
        {
            Init_InvokeTrigger();
        }

        if(_followObjectTransform)
        {
            transform.position = _followObjectTransform.position + _transformFollowAdjust;
        }
    }

    void OnTriggerEnable(bool _oldBool, bool _newBool)
    {
        // The server scheduled its own events when it changed the value, so only clients, not a
        // host, run them here with the same delay.
        if (isServer) { return; }
        else
        {
            if (_newBool == true)
            {
                Invoke("Init_OnTriggerEvent",_timeBeforeEventInvoke);
                // Clients mirror the one-shot collider shutdown, and a later false is ignored, so
                // a one-shot never runs its off event.
                if (_oneTimeOnly)
                {
                    _wasInteractedWith = true;
                    GetComponent<Collider>().enabled = false;
                }
            }

            if (_newBool == false)
            {
                if (_oneTimeOnly)
                {
                    return;
                }
                Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
            }
        }
    }

    public void Init_InvokeTrigger()
    {
        // Sent on every call, in both directions of the toggle, whenever a message is set and an
        // interactor is known.
        if (!string.IsNullOrEmpty(_triggerMessage) && _lastNetID != null)
        {
            _lastNetID.GetComponent<ChatBehaviour>().Target_RecieveMessage(_triggerMessage);
        }

        // Off becomes on with the on event; on becomes off with the off event, except a one-shot,
        // which stays on.
        if (!_triggerEnabled)
        {
            Invoke("Init_OnTriggerEvent", _timeBeforeEventInvoke);
            _triggerEnabled = true;
            if (_oneTimeOnly)
            {
                _wasInteractedWith = true;
                if (GetComponent<Collider>()) 
                { 
                    GetComponent<Collider>().enabled = false; 
                }
            }
        }
        else if (_triggerEnabled == true)
        {
            if (_oneTimeOnly)
            {
                return;
            }
            Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
            _triggerEnabled = false;
        }
    }
    private void Init_OnTriggerEvent() => _OnTriggerEvent.Invoke();
    private void Init_OffTriggerEvent() => _OffTriggerEvent.Invoke();

    public void Add_Counter()
    {
        _CurrentCounter++;
    }

    /// <summary>
    /// Only the server evaluates contacts; clients learn the result through the synced flag.
    /// </summary>
    [ServerCallback]
    private void OnTriggerStay(Collider other)
    {
        if (!NetworkServer.active) return;

        if (_requireInteractionKey) { return; }
        else
        {
            // Counter-only triggers are driven from Update, and every other trigger waits here
            // until its counter is full.
            if (_triggerAtMaxCounterOnly)
            {
                return;
            }
            if (!(_currentCounter == _maxCounter))
            {
                return;
            }
            if (_timerBuffer)
            {
                return;
            }

            if (_playerOnlyTrigger)
            {
                if (other.gameObject.layer != LayerMask.NameToLayer("Player_TriggerCollider"))
                {
                    return;
                }
            }
            else
            {
                if(other.gameObject.layer != LayerMask.NameToLayer("Player_TriggerCollider") && other.gameObject.layer != LayerMask.NameToLayer("CreepObject"))
                {
                    return;
                }
            }
            // Throttles the checks: after one qualifying contact, the next is handled no sooner
            // than 2.85 s later.
            _timerBuffer = true;
            Invoke("Reset_TimerBuffer", 2.85f);

            if (_oneTimeOnly && _wasInteractedWith)
            {
                return;
            }

            // A missing key sends the locked message to that player's chat and stops; a collider
            // with no PlayerDungeoneering in its parents is ignored without a message. Key types
            // not listed in the switch pass unchecked.
            if (_requireDungeonKey)
            {
                PlayerDungeoneering _pd = other.gameObject.GetComponentInParent<PlayerDungeoneering>();
                ChatBehaviour _cb = other.gameObject.GetComponentInParent<ChatBehaviour>();
                if (_pd == null)
                {
                    return;
                }

                switch (_dungeonKeyType)
                {
                    case DungeonKey_Type.Ruby:
                        if (_pd._hasRubyKey == false)
                        {
                            _cb.Target_RecieveMessage("The door is locked. It needs a Ruby Key.");
                            return;
                        }
                    break;
                    case DungeonKey_Type.Sapphire:
                        if (_pd._hasSapphireKey == false)
                        {
                            _cb.Target_RecieveMessage("The door is locked. It needs a Sapphire Key.");
                            return;
                        }
                        break;
                    case DungeonKey_Type.Emerald:
                        if(_pd._hasEmeraldKey == false)
                        {
                            _cb.Target_RecieveMessage("The door is locked. It needs an Emerald Key.");
                            return;
                        }
                        break;
                }
            }

            // Only an off trigger switches on here; a contact staying while it is on changes
            // nothing but the buffer or timer.
            if (!_triggerEnabled)
            {
                _lastNetID = other.gameObject.GetComponentInParent<NetworkIdentity>();
                Invoke("Init_OnTriggerEvent", _timeBeforeEventInvoke);

                if (!string.IsNullOrEmpty(_triggerMessage))
                {
                    _lastNetID.GetComponent<ChatBehaviour>().Target_RecieveMessage(_triggerMessage);
                }
                _triggerEnabled = true;
                _wasInteractedWith = true;
            }

            // While a timer runs, its buffer stops the stay checks above, so only one timer runs
            // at a time; once it ends and the buffer clears, a player still inside switches the
            // trigger on again.
            if(_resetTimer > 0)
            {
                // The timer holds the buffer in place of the stay's own wait.
                CancelInvoke("Reset_TimerBuffer");
                _timerBuffer = false;
                StartCoroutine(TriggerTimer(_resetTimer));
            }
        }
    }

    [ServerCallback]
    private void OnTriggerExit(Collider other)
    {
        if (!NetworkServer.active) return;

        if (_requireInteractionKey) { return; }
        else
        {
            if (_triggerAtMaxCounterOnly)
            {
                return;
            }
            if (!(_currentCounter == _maxCounter))
            {
                return;
            }
            // In timer mode exits are ignored while the timer holds the buffer, leaving the
            // switch-off to the timer.
            if (_timerBuffer && _resetTimer > 0)
            {
                return;
            }

            bool _continueExit = false;
            if (_playerOnlyTrigger)
            {
                _continueExit = other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider");
            }
            else
            {
                _continueExit = other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider") || other.gameObject.layer == LayerMask.NameToLayer("CreepObject");
            }
            if (!_continueExit)
            {
                return;
            }

            if (_triggerEnabled)
            {
                if (_oneTimeOnly)
                {
                    return;
                }
                // Drops an on event still waiting out _timeBeforeEventInvoke, so a quick
                // in-and-out runs only the off event.
                if(_resetInvokeOnExit)
                {
                    CancelInvoke("Init_OnTriggerEvent");
                }
                Invoke("Init_OffTriggerEvent", _timeBeforeEventInvoke);
                _triggerEnabled = false;
            }
        }
    }

    [ServerCallback]
    void Reset_TimerBuffer()
    {
        if (!NetworkServer.active) return;
        _timerBuffer = false;
    }

    /// <summary>
    /// Clears the synced flag only; the server schedules no off event, while clients run theirs
    /// through the hook.
    /// </summary>
    [ServerCallback]
    public void Disable_Trigger()
    {
        if (!NetworkServer.active) return;
        _triggerEnabled = false;
    }

    /// <summary>
    /// Waits _timer seconds, runs the off event at once without _timeBeforeEventInvoke, clears the
    /// flag and holds the buffer 1.25 s longer. Example: 5 gives the off event about 5 s in and
    /// frees the buffer near 6.25 s.
    /// </summary>
    [ServerCallback]
    IEnumerator TriggerTimer(int _timer)
    {
        if (!NetworkServer.active) yield break;

        if (_timerBuffer) { yield break; }

        _timerBuffer = true;
        for (int i = _timer; i > 0; i--)
        {
            yield return new WaitForSeconds(1f);
        }
        _OffTriggerEvent.Invoke();
        _triggerEnabled = false;
        yield return new WaitForSeconds(1.25f);
        Reset_TimerBuffer();
    }

    /// <summary>
    /// Records who interacted so Init_InvokeTrigger can message them, then toggles.
    /// </summary>
    public void OnInteract(NetworkIdentity _netID)
    {
        _lastNetID = _netID;
        Init_InvokeTrigger();
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "_triggerIco", false);
    }

    private void OnValidate()
    {
        // Snaps to the followed transform in the editor when values change, matching what Update
        // does at runtime.
        if(_followObjectTransform)
        {
            transform.position = _followObjectTransform.position + _transformFollowAdjust;
        }
    }
}
