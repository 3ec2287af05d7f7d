/*=================================================
/
/ The PlayerInteract class handles the interactions 
/ between objects like ItemObjects or the Portals and
/ the player.
/
/=================================================*/

using Mirror;
using UnityEngine;

/// <summary>
/// The client finds nearby item objects, portals and interact triggers, and shows the prompt and
/// reticle. Each matching Command checks reach and state again on the server before acting.
/// </summary>
public class PlayerInteract : NetworkBehaviour
{
    /// <summary>
    /// Seconds left before another interaction may start. Handle_CommandBufferParams counts it down
    /// only on the client. Each handler sets it after sending a command: 0.85 for triggers, 0.65 or
    /// 2.35 for portals, 0.25 for pickups.
    /// </summary>
    private float _currentCommandBuffer = 0;

    // ====== Plyaer Component Variables ======
    private Player _player;
    private PlayerMove _pMove;
    private PlayerCombat _pCombat;
    private PlayerInventory _pInventory;
    private PlayerVisual _pVisual;
    private PlayerSound _pSound;

    // ========= Is Unable To Interact =========
    private bool _unableToInteract
    {
        // True if any blocking state holds. Both the control handler and the reticle handler read
        // it every frame. Note that _pCombat is dereferenced in this check.
        get
        {
            // ====== Poll player chat condition ======
            if (_player._inChat ||

                // ====== Poll player interface condition ======
                _player._inUI ||

                // ====== Polls players buffering status. ======
                _player._bufferingStatus ||

                // ====== Polls where the player has a command buffer. ======
                _bufferCommandRequest ||

                // ====== Polls for the players attack status. ======
                _player._currentPlayerAction != PlayerAction.Idle ||

                // ====== Poll player action condition. ======
                _player._currentPlayerCondition != PlayerCondition.Active ||

                // ====== Checks if player is charging weapon. ======
                _pCombat._isChargingWeapon)
                
                {
                    // ====== The player cannot interact ======
                    return true;
                }
                else
                {
                    // ====== The player can interact ======
                    return false;
                }
        }
    }
    /// <summary>
    /// Holds the buffer state from the previous frame. It is updated by Handle_CommandBufferParams,
    /// which Update calls after the control and reticle handlers.
    /// </summary>
    bool _bufferCommandRequest = false;

    // ====== Polls player interaction input ======
    private bool _isInteractionInput { get { return Input.GetKey(InputControlManager.current.interact); } }

    // ====== Interact Reticle Variabels ======
    [Header("Interact Reticle")]
    [SerializeField] private Transform _interactReticleObject = null;

    // ====== Interactable Object Variable ======
    Transform _interactableObj;

    private void Awake() 
    {
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pMove = GetComponent<PlayerMove>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();

        // The reticle starts hidden and parented to the player. It is detached only while it marks
        // an interactable.
        _interactReticleObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the local player runs this. Controls run before the reticle display so that
    /// _interactableObj is current for this frame. The buffer countdown runs last, so a buffer set
    /// this frame starts blocking on the next frame.
    /// </summary>
    private void Update() 
    {
        // ====== If the player instance is not locally owned, ignore the following code. ======
        if (!isLocalPlayer) { return; }

        // ====== If player is buffering or not active, hide the reticle and prompt before abandoning the update function. ======
        if (_player._bufferingStatus || _player._currentPlayerCondition != PlayerCondition.Active)
        { DisableReticleObject(); InGameUI._current.ContextPrompt(false, string.Empty); }

        // ====== If player is buffering, abandon the update function. ======
        if (_player._bufferingStatus) { return; }

        // ====== If the player condition is not active, abandon the update function ======
        if (_player._currentPlayerCondition != PlayerCondition.Active) {return;}

        // ====== Handle interact controls. ======
        Handle_InteractControl();

        // ====== Handle interact reticle display. ======
        Handle_InteractReticleDisplay();

        // ====== Handles command buffer params. ======
        Handle_CommandBufferParams();
    }

    /// <summary>
    /// Example: a 0.85 s buffer at 60 fps lasts about 51 frames (0.85 / 0.0167). The value can end
    /// slightly below zero, which still counts as no buffer.
    /// </summary>
    [ClientCallback]
    private void Handle_CommandBufferParams()
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== Manages command buffer timing. ======
        if (_currentCommandBuffer > 0f)
        { _currentCommandBuffer -= Time.deltaTime; }
        _bufferCommandRequest = _currentCommandBuffer > 0f;
    }

    /// <summary>
    /// Moves the detached reticle to 0.45 units above the current interactable. It is hidden for
    /// picked-up items and for currency drops that carry a tagged ID.
    /// </summary>
    [ClientCallback] // ======= Exclusively - Client Sided. =======
    private void Handle_InteractReticleDisplay()
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== IF _uneableToInteract is true, or there is not an interatble object 
        // ====== CurrentState ---- true
        // ====== Disable the interactable reticle object
        if (_unableToInteract || !_interactableObj)
        {
            // ====== Disable Interact Reticle Object ======
            DisableReticleObject();
        }
        else 
        {
            // ====== Because the interactable reticle object, distance check, and UI ======
            // ====== Are all reliant on the first collider found by the OverlapSphere -
            // ====== I was required to add a parent reference to these value checks.  
            if (_interactableObj.GetComponent<ItemObject>())
            {
                // Any currency drop with a tagged ID hides the reticle, whichever player it is
                // tagged to.
                if (_interactableObj.GetComponent<ItemObject>()._isPickedUp
                || (_interactableObj.GetComponent<ItemObject>()._currencyDropAmount > 0f
                && _interactableObj.GetComponent<ItemObject>().Network_taggedID))
                {
                    // Returns before repositioning, so the reticle keeps whatever parent it had.
                    _interactReticleObject.gameObject.SetActive(false);
                    return;
                }
            }

            // A non-null parent means the reticle is being shown for the first time. The blip
            // plays and the scale jumps to 9.5 once, then Handle_InteractControl lerps it back
            // toward 2.5.
            if (_interactReticleObject.transform.parent != null)
            {
                // ====== Play interactable Blipnoise. ======
                _pSound._aSrcInteractBlip.Play();

                // ====== Set the reticle Local Scale. ======
                _interactReticleObject.localScale = Vector3.one * 9.5f;

                // ====== Set reticle parent ======
                _interactReticleObject.SetParent(null);
            }

            // ====== Set the interactable reticle object active. ======
            _interactReticleObject.gameObject.SetActive(true);

            // ====== Set the interactable reticle position. ======
            _interactReticleObject.position = _interactableObj.transform.position + new Vector3(0f, 0.45f, 0f);
        }
    }

    /// <summary>
    /// The lerp factor is 15 × 1.7 × deltaTime = 25.5 × deltaTime, about 0.43 per frame at 60 fps,
    /// so the reticle shrinks from 9.5 toward 2.5 within a few frames. The overlap buffer holds one
    /// collider, so at most one interactable within 2.35 units on the "Interactable" layer is
    /// considered per frame. Trigger colliders are included. An empty result clears both the prompt
    /// and _interactableObj. Item objects tagged to another player are skipped. Portals are skipped
    /// while jumping or closed. Triggers are skipped if they need no interact key or were already
    /// used.
    /// </summary>
    [ClientCallback] // ======= Exclusively - Client Sided. =======
    private void Handle_InteractControl()
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== IF _uneableToInteract is true ======
        // ====== CurrentState ---- true
        // ====== Re-parent the interactable reticle object
        if (_unableToInteract)
        {
            // ====== Disable interact reticle ======
            _interactReticleObject.SetParent(transform);

            // ====== Clear interact prompt UI. ======
            InGameUI._current.ContextPrompt(false, string.Empty);
        }
        else 
        {
            // ====== Reset interactable reticle local scale ======
            _interactReticleObject.localScale = Vector3.Lerp(_interactReticleObject.localScale, Vector3.one * 2.5f, 15 * 1.7f * Time.deltaTime);

            // ====== Interact detection collider Array ======
            Collider[] _interactCollider = new Collider[1];

            // ====== Physics overlap Sphere for the possible interactable object. ======
            gameObject.scene.GetPhysicsScene().OverlapSphere
            (transform.position, 2.35f,
            _interactCollider, LayerMask.GetMask("Interactable"), QueryTriggerInteraction.Collide);

            // ====== Run through each collider in the player interaction detection array. ======
            for (int i = 0; i < _interactCollider.Length; i++)
            {
                // ====== If the interact collider has not index of [0], ignore the following code. ======
                if (_interactCollider[i] == null)
                {
                    // ====== Clear any interact prompt UI. ======
                    InGameUI._current.ContextPrompt(false, string.Empty);

                    // ====== Clear interactable object variable. ======
                    _interactableObj = null;
                }
                else
                {
                    // ====== Find item object component. ======
                    if (_interactCollider[i].gameObject.TryGetComponent<ItemObject>(out ItemObject _foundItemObj))
                    {
                        // ====== If there is not a found item object, ignore the following code. ======
                        if (!_foundItemObj) { continue; }

                        // ====== If the found item object has a network ID taggged, 
                        // ====== and the network ID is not the same as our networkidentity -
                        // ====== Continue to the nex iteration of the 'for' loop ======
                        if (_foundItemObj.Network_taggedID && _foundItemObj.Network_taggedID != netIdentity)
                        { continue; }

                        // ====== Handle the item object interact queue. ======
                        Handle_ItemObjectInteractQueue(_foundItemObj);

                        // ====== Break from the detection 'for' loop. ======
                        break;
                    }

                    // ====== Find portal component. ======
                    if (_interactCollider[i].gameObject.TryGetComponent<Portal>(out Portal _foundPortal))
                    {
                        // ====== If the player is jumping, ignore the following code. ======
                        // ====== Continue to the nex iteration of the 'for' loop ======
                        if (_pMove._currentMovementAction == MovementAction.Jumping) { continue; }

                        // ====== If the found Portal is not open, ignore the following code. ======
                        // ====== Continue to the nex iteration of the 'for' loop ======
                        if (!_foundPortal._isPortalOpen) { continue; }

                        // ====== Handle the portal interact queue. ======
                        Handle_PortalInteractQueue(_foundPortal);

                        // ====== Break from the detection 'for' loop. ======
                        break;
                    }

                    // ====== Find interac trigger component. ======
                    if (_interactCollider[i].gameObject.TryGetComponent<InteractTrigger>(out InteractTrigger _foundTrigger))
                    {
                        // ====== If the found interaction trigger does not require the player to 
                        // ====== press the interaction button, ignore the following code. ======
                        if (!_foundTrigger._requireInteractionKey)
                        {
                            // ====== Continue to the nex iteration of the 'for' loop ======
                            continue;
                        }

                        // ====== If the found interaction trigger has already been 
                        // ====== interacted with, ignore the following code. ======
                        if (_foundTrigger._wasInteractedWith)
                        {
                            // ====== Continue to the nex iteration of the 'for' loop ======
                            continue;
                        }

                        // ====== Handle the interac trigger interact queue. ======
                        Handle_GameTriggerInteractQueue(_foundTrigger);

                        // ====== Break from the detection 'for' loop. ======
                        break;
                    }
                }
            }

            // ====== Error check - 
            // ====== If there is a command buffer, clear interaction prompt. ======
            if (_bufferCommandRequest)
            { InGameUI._current.ContextPrompt(false, string.Empty); }
        }
    }

    /// <summary>
    /// GetKey reports a held key, so the command and animation would go out every frame the key is
    /// held. The 0.85 s buffer, read through _unableToInteract, is what limits this.
    /// </summary>
    [ClientCallback] // ======= Exclusively - Client Sided. =======
    private void Handle_GameTriggerInteractQueue(InteractTrigger _foundTrigger)
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== Set interactable object transform. ======
        _interactableObj = _foundTrigger.transform;

        // ====== Set hud interact prompt text. ======
        InGameUI._current.ContextPrompt(true, "INTERACT");

        // ====== If the player is not inputting an interaction ... ======
        if (!_isInteractionInput) 
        {
            // ====== .... Ignore the following code. ====== 
            return; 
        }

        // ====== CLIENT -> SERVER : Cross fades the networked player visuals to the specific animation. ======
        _pVisual.Cmd_CrossFadeAnim("interact_button", 0.10f, (int)UpperBodyEnum.Interact);

        // ====== CLIENT -> SERVER : Sends command for the interact trigger to register the player interaction. ======
        Cmd_InteractWithTrigger(_foundTrigger.netIdentity);

        // ====== Set command buffer value. ======
        _currentCommandBuffer = 0.85f;
    }

    // ========= COMMANDS =========
    [Command]
    private void Cmd_InteractWithTrigger(NetworkIdentity _triggerID)
    {
        // The identity comes from the client and may be null or lack an InteractTrigger.
        // Is_WithinInteractReach returns false for a null component, so the short-circuit prevents
        // _wasInteractedWith from being read on null.
        InteractTrigger _foundTrigger = _triggerID ? _triggerID.GetComponent<InteractTrigger>() : null;

        // ====== If the trigger is not within the player's reach, or was already interacted with, ignore the following code. ======
        if (!Is_WithinInteractReach(_foundTrigger) || _foundTrigger._wasInteractedWith) { return; }

        // ====== Get reference to objects dungeoneer component. ======
        PlayerDungeoneering _pDungeon = GetComponent<PlayerDungeoneering>();

        // ====== Get reference to objects chatbehaviour component. ======
        ChatBehaviour _chatBehaviour = GetComponent<ChatBehaviour>();

        // ====== If the foundTrigger requires the player to have a dungeon key ======
        if (_foundTrigger._requireDungeonKey)
        {
            // Each case returns with a chat message when the matching key is missing. A key type
            // with no case here is not checked, and the trigger fires.
            switch (_foundTrigger._dungeonKeyType)
            {
                // SERVER -> CLIENT - Notify receiving client they do not
                // have the specified dungeon key.
                case DungeonKey_Type.Ruby:
                    if(!_pDungeon._hasRubyKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs a Ruby Key.");
                        return;
                    }
                    break;
                // SERVER -> CLIENT - Notify receiving client they do not
                // have the specified dungeon key.
                case DungeonKey_Type.Sapphire:
                    if(!_pDungeon._hasSapphireKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs a Sapphire Key.");
                        return;
                    }
                    break;
                // SERVER -> CLIENT - Notify receiving client they do not
                // have the specified dungeon key.
                case DungeonKey_Type.Emerald:
                    if(!_pDungeon._hasEmeraldKey)
                    {
                        _chatBehaviour.Target_RecieveMessage("The door is locked. It needs an Emerald Key.");
                        return;
                    }
                    break;
            }
        }

        // ====== Get the interactable objects network identity. ======
        _foundTrigger._lastNetID = GetComponent<NetworkIdentity>();

        // SERVER -> CLIENT - Invokes the unityevent on the client.
        _foundTrigger.Init_InvokeTrigger();

        // ====== Set command buffer value. ======
        _currentCommandBuffer = 0.85f;
    }

    /// <summary>
    /// Scene portals, those with a non-empty _subScene, get a 2.35 s buffer and others get 0.65 s.
    /// The ground constraint reset, the sound and the idle animation start locally right after the
    /// command is sent, whatever the server decides.
    /// </summary>
    [ClientCallback] // ======= Exclusively - Client Sided. =======
    private void Handle_PortalInteractQueue(Portal _foundPortal)
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== Set hud interact prompt text. ======
        InGameUI._current.ContextPrompt(true, "TELEPORT");

        // ====== If the player is not inputting an interaction ... ======
        if (!_isInteractionInput) 
        {
            // ====== .... Ignore the following code. ====== 
            return; 
        }

        // ====== Call for Player grounded check reset. ======
        GetComponent<PlayerGroundConstraint>().Init_ResetConstraint(.1f);

        // ====== CLIENT -> SERVER : Sends command for the portal to register the player interaction. ======
        Cmd_InteractWithPortal(netIdentity, _foundPortal);

        // ====== Play portal enter sound. ======
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);

        // ====== CLIENT -> SERVER : Cross fades the networked player visuals to the specific animation. ======
        _pVisual.Cmd_CrossFadeAnim("Idle", 0, 0);

        // ====== If the portal is a scene transition type, set a longer buffer value. ======
        if (_foundPortal._scenePortal._subScene != string.Empty)
        {
            // ====== Set command buffer value. ======
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            // ====== Set command buffer value. ======
            _currentCommandBuffer = 0.65f;
        }
    }

    /// <summary>
    /// The client supplies the Portal reference, so reach and open state are checked again here.
    /// The weapon is sheathed before OnInteract, which receives the sender's own netIdentity.
    /// </summary>
    [Command]
    private void Cmd_InteractWithPortal(NetworkIdentity _playerID, Portal _portal)
    {
        // ====== If the portal is not within the player's reach, or is not open, ignore the following code. ======
        if (!Is_WithinInteractReach(_portal) || !_portal._isPortalOpen) { return; }

        // ====== Sheathes player weapon.
        _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;

        // SERVER -> CLIENT - Invokes the unityevent on the client, for the sending player.
        _portal.OnInteract(netIdentity);

        // ====== Set command buffer value. ======
        _currentCommandBuffer = 2.35f;
    }

    /// <summary>
    /// The inventory space checks run on the client before the command is sent. An item that is
    /// neither equipment nor consumable counts as a trade item. An object with no _foundItem skips
    /// the checks. _localPickup is set right after sending, so this client requests each object
    /// only once even while the key stays held.
    /// </summary>
    [ClientCallback] // ======= Exclusively - Client Sided. =======
    private void Handle_ItemObjectInteractQueue(ItemObject _foundItemObj)
    {
        // ====== If the network client is not active, ignore the following code. ======
        if (!NetworkClient.active) { return; }

        // ====== If the found item obj cannot be picked up, ignore the following code. ======
        if (!_foundItemObj._canPickUp) { return; }

        // ====== If the locally picked up... ......
        if (_foundItemObj._localPickup)
        {
            // ..... Ignore the following code.
            return;
        }

        // ====== Set interactable object transform. ======
        _interactableObj = _foundItemObj.transform;

        // ====== If the found ItemObj is not picked up ... ======
        if (!_foundItemObj._isPickedUp)
        {
            // ====== Set hud interact prompt text. ======
            InGameUI._current.ContextPrompt(true, "PICK UP");
        }
        else
        {
            // ====== Clear hud ui text. ======
            InGameUI._current.ContextPrompt(false, string.Empty);
        }

        // ====== If the player is not inputing an interaction ... ======
        if (!_isInteractionInput) 
        {
            // ====== .... Ignore the following code. ====== 
            return; 
        }

        // ====== If the object can be picked up. ======
        if (_foundItemObj._foundItem)
        {
            // ====== If the item object cannot be stacked, or cannot be used, check free 
            // ====== inventory space. ======
            bool _isTradeItem = !_foundItemObj._foundItem._isEquipmentItem &&
            !_foundItemObj._foundItem._isConsumableItem;

            // ====== Check equipment slot amount, with used equipment slot amount. ======
            bool _isEqIt = _foundItemObj._foundItem._isEquipmentItem;

            // ====== Check consumable slot amount, with used consumable slot amount. ======
            bool _isConsIt = _foundItemObj._foundItem._isConsumableItem;

            // ====== If the item is a trade item, check if there is enough space in the
            // ====== trade inventory. ======
            if (_isTradeItem)
            {
                // ====== If there is not enough free space in the trade inventory... ======
                if (!(_pInventory._usedTradeItemSlots < _pInventory._maxInventoryStruct._maxTradeItemSlots))
                {
                    // ====== .... Prompt log output. ======
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");

                    // ====== .... Ignore the following code. ======
                    return;
                }
            }

            // ====== If the item is a consumable item, check if there is enough space in the
            // ====== consumable inventory. ======
            if (_isConsIt)
            {
                // ====== If there is not enough free space in the consumable inventory... ======
                if (!(_pInventory._usedConsumableItemSlots < _pInventory._maxInventoryStruct._maxConsumableItemSlots))
                {
                    // ====== .... Prompt log output. ======
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Consumable Inventory");

                    // ====== .... Ignore the following code. ======
                    return;
                }
            }

            // ====== If the item is an equipment item, check if there is enough space in the
            // ====== equipment inventory. ======
            if (_isEqIt)
            {
                // ====== If there is not enough free space in the equipment inventory... ======
                if (!(_pInventory._usedEquipmentSlots < _pInventory._maxInventoryStruct._maxEquipmentSlots))
                {
                    // ====== .... Prompt log output. ======
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Equipment Inventory");

                    // ====== .... Ignore the following code. ======
                    return;
                }
            }
        }

        // ====== CLIENT -> SERVER - Sends command for the item object to register the interaction. ======
        Cmd_InteractWithItemObject(netIdentity, _foundItemObj.netIdentity);

        // ====== Set locally picked up bool to true. ======
        _foundItemObj._localPickup = true;

        // ====== Set command buffer value. ======
        _currentCommandBuffer = 0.25f;
    }

    /// <summary>
    /// The request comes from a client, so reach, picked-up state, pickability and tag ownership
    /// are all checked again. Currency is added and the client is notified before _isPickedUp is
    /// set. After that, any later request for the same object returns early.
    /// </summary>
    [Command]
    private void Cmd_InteractWithItemObject(NetworkIdentity _playerID, NetworkIdentity _itemObjNetID)
    {
        // ====== Error check - 
        // ====== If the found item object has not network ID, ignore the following code. ======
        if (_itemObjNetID == null) { return; }

        // ====== Get the found itemObject. ======
        ItemObject _itemObj = _itemObjNetID.GetComponent<ItemObject>();

        // ====== If the item object is not within the player's reach, ignore the following code. ======
        if (!Is_WithinInteractReach(_itemObj)) { return; }

        // ====== If the item object is already picked up, ignore the following code. ======
        if (_itemObj._isPickedUp) { return; }

        // ====== If the itemobject is not pickupable, ignore the following code. ======
        if (!_itemObj._canPickUp) { return; }

        // ====== If the item object is tagged to another player, ignore the following code. ======
        if (_itemObj._taggedID && _itemObj._taggedID != netIdentity) { return; }

        // ====== If the currency drop amount value is more than 0 ... ======
        if (_itemObj._currencyDropAmount > 0)
        {
            // SERVER -> CLIENT - Notify player via prompt for currency amount pickup.
            string _currencyPromptMessage = string.Format("Picked up {0}. (+{1})", GameManager._current._statLogics._currencyName, _itemObj._currencyDropAmount);
            GetComponent<ChatBehaviour>().Target_GameLogicMessage(_currencyPromptMessage);

            // SERVER - Adds a value of currency to the player inventory.
            _pInventory.AddCurrency(_itemObj._currencyDropAmount);
        }

        // SERVER -> CLIENT - Pick up item function, plays item pick up sound.
        Target_PickupItem(_itemObj);

        // SERVER -> CLIENT - Invokes unityevent on the pickable object, for the sending player.
        _itemObj.OnInteract(netIdentity);

        // ====== Set the item obj is picked up bool to true. ======
        _itemObj._isPickedUp = true;

        // ====== Set command buffer value. ======
        _currentCommandBuffer = 0.25f;
    }

    /// <summary>
    /// Runs on the picking client. A null object reference means there is nothing to play or add,
    /// so it returns. A currency drop only plays the sound. Any other item sends its ItemStruct
    /// back to the server through Cmd_GetItem.
    /// </summary>
    [TargetRpc]
    private void Target_PickupItem(ItemObject _itemObj)
    {
        // ====== Error Check - 
        // ====== If there is not found item object, ignore the following code. ======
        if (_itemObj == null) { return; }

        // ====== Play item pickup sound. ======
        if (_itemObj._currencyDropAmount > 0)
        {
            _pSound._aSrcItemPickup.Play();
        }
        else
        {
            // ====== Play item pickup sound. ======
            _pSound._aSrcItemPickup.Play();

            // ====== Sets up an item data struct. ======
            ItemStruct _itemStruct = _itemObj._itemStruct;

            // PLAYER PREDICTION - 
            // Causes client sided item pickup functions.
            _pInventory.Cmd_GetItem(_itemStruct, 0, false);
        }
    }

    // ====== SERVER - Whether the object is in the player's scene, its collider within the client's interact reach (2.35),
    // ====== with as much again for the server's view of a moving player, a few frames behind its client. ======
    private bool Is_WithinInteractReach(Component _obj)
    {
        // Compares squared distances: 4.7 × 4.7 = 22.09, so a collider 4 units away (16) passes
        // and one 5 units away (25) fails. A player inside the bounds is at distance zero. An
        // object in another scene never passes.
        Collider _collider = _obj ? _obj.GetComponent<Collider>() : null;
        return _collider && _obj.gameObject.scene == gameObject.scene
            && _collider.bounds.SqrDistance(transform.position) <= 4.7f * 4.7f;
    }

    // ====== Re-parents, resets and hides the reticle object if it is currently shown. ======
    private void DisableReticleObject()
    {
        // ====== If the reticle object is not active, ignore the following code. ======
        if (!_interactReticleObject.gameObject.activeInHierarchy) { return; }

        // ====== Set reticle parent back to the player. ======
        _interactReticleObject.SetParent(transform);

        // ====== Reset reticle local position. ======
        _interactReticleObject.localPosition = Vector3.zero;

        // ====== Disable the reticle object. ======
        _interactReticleObject.gameObject.SetActive(false);
    }
}

/// <summary>
/// A mutable record for one item. PlayerEquipment matches slots to these by reference and sets
/// _isEquipped and _isAltWeapon on the instance directly.
/// </summary>
[System.Serializable]
public class ItemData
{
    public string                   _itemName;
    public StatStruct               _statStruct;
    /// <summary>
    /// Both default to 1, so a new ItemData is a single, non-stacking item until these are set.
    /// </summary>
    public int                      _quantity = 1;
    public int                      _maxQuantity = 1;

    public bool                     _isEquipped = false;
    public bool                     _isAltWeapon = false;
    public int                      _slotNumber = 0;

    // ====== Constructor for the Savable Class. ====== 
    public ItemData()
    {
    }
}
