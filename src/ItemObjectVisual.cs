/*
 * Client-side display for a dropped item or currency pile that sits on the same object as an
 * ItemObject component. Awake hides every display piece. Apply_ItemObjectVisual then takes the
 * currency branch when the drop carries a positive currency amount and the item branch otherwise,
 * switching on the icon sprite or the armor and weapon meshes and writing the nametag text and
 * colour. Each frame Update pulls a picked-up item toward its picker, shows the nametag near the
 * local player, tints or fades the sprite and turns audio off outside the local player's scene. A
 * synced flag blinks the display containers, and a trigger contact with the picker hides
 * everything and spawns a pickup effect.
 */
using System.Collections;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemObjectVisual : NetworkBehaviour
{
    /// <summary>
    /// Fetched in Awake and read by every handler below: item data, currency amount, stack
    /// quantity, pickup state, tag owner and picker identity.
    /// </summary>
    private ItemObject _itemObject;
    [Header("Item Object Nametag")]
    public Text _itemNameText = null;

    /// <summary>
    /// The nametag shows when the local player is at most this many world units away, with the
    /// limit itself included.
    /// </summary>
    [SerializeField] float _distanceToShowTag = 8.95f;

    [Header("Item Object Visual")]
    public GameObject _itemVisualObject = null;
    public ParticleSystem _itemObjectParticle = null;

    /// <summary>
    /// Synced from the server. Each change to true on a client starts the blink coroutine, which
    /// keeps cycling until the flag is false again.
    /// </summary>
    [SyncVar(hook = nameof(OnChangeFlashItemMesh))]
    public bool _flashItemMesh = false;
    /// <summary>
    /// While true, Update moves the object toward the picker's transform every frame instead of
    /// leaving it to physics.
    /// </summary>
    public bool _followPlayerOnPickup = false;

    // Display Visual Containers
    [Header("Sprite Icon Visual")]
    [SerializeField] private GameObject _spriteVisualContainer = null;
    [SerializeField] private SpriteRenderer _itemVisualSpriteRend = null;
    public GameObject _itemVisualMeshObject = null;

    /// <summary>
    /// Per-frame Lerp factor for fading the sprite to clear after pickup. At 0.02, each frame
    /// closes 2% of the remaining gap, so the fade speed follows the frame rate.
    /// </summary>
    [SerializeField] float _pickupFadeSpeed = 0.02f;

    [Header("Equip Display Visual")]
    [SerializeField] private GameObject _equipMeshVisualContainer = null;
    [SerializeField] MeshRenderer _chestPieceMeshObject = null;
    [SerializeField] MeshRenderer _armsMeshObject = null;
    [SerializeField] MeshRenderer _robeSkirtObject = null;
    [SerializeField] MeshRenderer _baseLeggingsMeshObject = null;
    [SerializeField] MeshRenderer _lowerLeggingsMeshObject = null;
    [Space]
    [SerializeField] MeshRenderer _weaponMeshObject = null;

    [Header("Currency Display Visual")]
    [SerializeField] private GameObject _currencyMeshVisualContainer = null;
    /// <summary>
    /// Piles of rising size. HandleCurrencyObjectVisual indexes entries 0 to 3, so the array needs
    /// at least four.
    /// </summary>
    [SerializeField] private GameObject[] _currencyMeshes = null;

    /// <summary>
    /// Shader property IDs are cached once so the many SetFloat calls avoid string lookups.
    /// </summary>
    static readonly int _HUE = Shader.PropertyToID("_Hue");
    static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Everything starts hidden so the Apply methods only switch on the pieces that match this
    /// drop. The AudioSource cache walked by the per-frame audio toggle is filled here, so Awake
    /// must run before Update.
    /// </summary>
    void Awake()
    {
        _itemObject = GetComponent<ItemObject>();

        for (int i = 0; i < _currencyMeshes.Length; i++)
        {
            _currencyMeshes[i].SetActive(false);
        }
        _chestPieceMeshObject.gameObject.SetActive(false);
        _armsMeshObject.gameObject.SetActive(false);
        _robeSkirtObject.gameObject.SetActive(false);
        _baseLeggingsMeshObject.gameObject.SetActive(false);
        _lowerLeggingsMeshObject.gameObject.SetActive(false);
        _weaponMeshObject.gameObject.SetActive(false);

        _spriteVisualContainer.SetActive(false);
        _equipMeshVisualContainer.SetActive(false);
        _currencyMeshVisualContainer.SetActive(false);

        _aSrcCache = GetComponentsInChildren<AudioSource>();
    }

    void Update()
    {
        Handle_ItemPickupVisual();
        Handle_ItemObjAudio();
    }

    #region Audio

    [Header("Audio")]
    private AudioSource[] _aSrcCache;

    /// <summary>
    /// Each source is enabled only while a local player exists and is in the same scene as this
    /// drop, so drops in other loaded scenes stay silent.
    /// </summary>
    [ClientCallback] void Handle_ItemObjAudio()
    {
        if (!NetworkClient.active) return;

        for (int i = 0; i < _aSrcCache.Length; i++)
        {
            _aSrcCache[i].enabled = Player._mainPlayer && Player._mainPlayer.gameObject.scene == gameObject.scene;
        }
    }

    #endregion

    #region Visuals

    /// <summary>
    /// One cycle moves the three containers to the cull layer for 0.035 s, then back to Default for
    /// 0.035 s, giving 0.07 s per blink. The do-while runs at least one full cycle and checks the
    /// flag only at the end of each cycle.
    /// </summary>
    IEnumerator FlashObject()
    {
        LayerMask _standardRender = LayerMask.NameToLayer("Default");
        LayerMask _cullLayer = LayerMask.NameToLayer("Cull Object Render");

        do
        {
            _spriteVisualContainer.layer = _cullLayer;
            _equipMeshVisualContainer.layer = _cullLayer;
            _currencyMeshVisualContainer.layer = _cullLayer;
            yield return new WaitForSeconds(0.035f);
            _spriteVisualContainer.layer = _standardRender;
            _equipMeshVisualContainer.layer = _standardRender;
            _currencyMeshVisualContainer.layer = _standardRender;
            yield return new WaitForSeconds(0.035f);
        } while (_flashItemMesh);
    }

    // Flash the item mesh every 0.035f seconds
    void OnChangeFlashItemMesh(bool oldBool, bool newBool)
    {
        // Only a change to true starts the coroutine; a change to false is picked up by the loop's
        // own exit check.
        if (newBool)
        {
            StartCoroutine("FlashObject");
        }
    }

    /// <summary>
    /// A positive currency amount selects the currency pile. Zero or less selects the item's sprite
    /// or equipment meshes.
    /// </summary>
    [ClientCallback] public void Apply_ItemObjectVisual()
    {
        if (!NetworkClient.active) return;

        if (_itemObject._currencyDropAmount > 0)
        {
            HandleCurrencyObjectVisual();
        }
        else
        {
            HandleItemObjectVisual();
        }
    }

    // Applies the appropriate mesh visuals for the gear that is dropping
    [ClientCallback] void Apply_EquipmentDisplayParams()
    {
        if (!NetworkClient.active) return;

        _equipMeshVisualContainer.SetActive(true);
        // Exact runtime type comparison. A subclass of these three types, or any other equipment
        // type, matches no branch and leaves only the empty container active.
        var foundItemType = _itemObject._foundItem.GetType();

        // Chest
        if (foundItemType == typeof(ScriptableChestpiece))
        {
            var chest = (ScriptableChestpiece)_itemObject._foundItem;
            // Arms and skirt visibility follow the chestpiece flags. All three renderers still get
            // the texture and colour profile below, whether or not they are shown.
            if (chest._textureArms)
            {
                _armsMeshObject.gameObject.SetActive(true);
            }

            if (chest._robeSkirtIndex > 0)
            {
                _robeSkirtObject.gameObject.SetActive(true);
            }

            _chestPieceMeshObject.gameObject.SetActive(true);
            // Reading .material gives the renderer its own material instance, so these settings
            // stay on this drop.
            _chestPieceMeshObject.material.mainTexture = chest._armorTexture;
            _chestPieceMeshObject.material.SetFloat(_HUE, chest._colorAdjustParams._hue);
            _chestPieceMeshObject.material.SetFloat(_BRIGHTNESS, chest._colorAdjustParams._brightness);
            _chestPieceMeshObject.material.SetFloat(_CONTRAST, chest._colorAdjustParams._contrast);
            _chestPieceMeshObject.material.SetFloat(_SATURATION, chest._colorAdjustParams._saturation);

            _armsMeshObject.material.mainTexture = chest._armorTexture;
            _armsMeshObject.material.SetFloat(_HUE, chest._colorAdjustParams._hue);
            _armsMeshObject.material.SetFloat(_BRIGHTNESS, chest._colorAdjustParams._brightness);
            _armsMeshObject.material.SetFloat(_CONTRAST, chest._colorAdjustParams._contrast);
            _armsMeshObject.material.SetFloat(_SATURATION, chest._colorAdjustParams._saturation);

            _robeSkirtObject.material.mainTexture = chest._armorTexture;
            _robeSkirtObject.material.SetFloat(_HUE, chest._colorAdjustParams._hue);
            _robeSkirtObject.material.SetFloat(_BRIGHTNESS, chest._colorAdjustParams._brightness);
            _robeSkirtObject.material.SetFloat(_CONTRAST, chest._colorAdjustParams._contrast);
            _robeSkirtObject.material.SetFloat(_SATURATION, chest._colorAdjustParams._saturation);
        }

        // Leggings
        if (foundItemType == typeof(ScriptableLeggings))
        {
            var leggings = (ScriptableLeggings)_itemObject._foundItem;
            // The lower leg piece shows unless the leggings texture the upper leg only. The base
            // piece shows for every pair of leggings.
            if (!leggings._textureUpperLegOnly)
            {
                _lowerLeggingsMeshObject.gameObject.SetActive(true);
            }
            _baseLeggingsMeshObject.gameObject.SetActive(true);
            _baseLeggingsMeshObject.material.mainTexture = leggings._armorTexture;
            _baseLeggingsMeshObject.material.SetFloat(_HUE, leggings._colorAdjustParams._hue);
            _baseLeggingsMeshObject.material.SetFloat(_BRIGHTNESS, leggings._colorAdjustParams._brightness);
            _baseLeggingsMeshObject.material.SetFloat(_CONTRAST, leggings._colorAdjustParams._contrast);
            _baseLeggingsMeshObject.material.SetFloat(_SATURATION, leggings._colorAdjustParams._saturation);

            _lowerLeggingsMeshObject.material.mainTexture = leggings._armorTexture;
            _lowerLeggingsMeshObject.material.SetFloat(_HUE, leggings._colorAdjustParams._hue);
            _lowerLeggingsMeshObject.material.SetFloat(_BRIGHTNESS, leggings._colorAdjustParams._brightness);
            _lowerLeggingsMeshObject.material.SetFloat(_CONTRAST, leggings._colorAdjustParams._contrast);
            _lowerLeggingsMeshObject.material.SetFloat(_SATURATION, leggings._colorAdjustParams._saturation);
        }

        // Weapon
        if (foundItemType == typeof(ScriptableWeapon))
        {
            var weapon = (ScriptableWeapon)_itemObject._foundItem;

            _weaponMeshObject.gameObject.SetActive(true);
            // Puts the weapon's own mesh on the shared renderer. Weapons use _textureColorAdjust
            // rather than the armor profile.
            _weaponMeshObject.GetComponent<MeshFilter>().mesh = weapon.weaponMesh;
            _weaponMeshObject.material.mainTexture = weapon.weaponTexture;

            _weaponMeshObject.material.SetFloat(_HUE, weapon._textureColorAdjust._hue);
            _weaponMeshObject.material.SetFloat(_BRIGHTNESS, weapon._textureColorAdjust._brightness);
            _weaponMeshObject.material.SetFloat(_CONTRAST, weapon._textureColorAdjust._contrast);
            _weaponMeshObject.material.SetFloat(_SATURATION, weapon._textureColorAdjust._saturation);
        }
    }

    // Moves the item toward the picking player, updates the nametag and tints the sprite by who tagged the item
    [ClientCallback] void Handle_ItemPickupVisual()
    {
        if (!NetworkClient.active) return;

        // The step is 17.85 × deltaTime × the offset vector, so it shrinks as the item closes in.
        // For example, 2 units away at deltaTime 0.016 moves about 0.57 units that frame. The
        // rigidbody is made kinematic so physics does not fight the move, and
        // _playerPickupParentID must be set while this flag is true.
        if (_followPlayerOnPickup)
        {
            _itemObject._rb.isKinematic = true;
            Vector3 direction = _itemObject._playerPickupParentID.transform.position - transform.position;
            transform.Translate(17.85f * Time.deltaTime * direction, Space.World);
        }

        HandleNametagVisual();

        if (!isClient)
        {
            return;
        }

        // An item tagged to someone other than the local player, or seen with no local player,
        // drifts toward grey. One tagged to the local player, or untagged and not yet picked up,
        // drifts toward white. At 60 fps the factor is about 0.004, so the change takes many
        // frames.
        if (_itemObject.Network_taggedID)
        {
            if (!Player._mainPlayer || _itemObject.Network_taggedID != Player._mainPlayer.netIdentity)
            {
                _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.grey, 0.25f * Time.deltaTime);
            }
            else
            {
                _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 0.25f * Time.deltaTime);
            }
        }
        else if (!_itemObject._isPickedUp)
        {
            _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.white, 0.25f * Time.deltaTime);
        }
    }

    // Handles visual of nametag. Shows it when the local player is close, hides it and fades the sprite once picked up
    void HandleNametagVisual()
    {
        // With no local player, or with the player in another scene, the tag is hidden and the
        // method returns before any pickup fade.
        if (!Player._mainPlayer)
        {
            _itemNameText.transform.parent.gameObject.SetActive(false);
            return;
        }

        if (gameObject.scene != Player._mainPlayer.gameObject.scene)
        {
            _itemNameText.transform.parent.gameObject.SetActive(false);
            return;
        }

        if (_itemObject._isPickedUp)
        {
            // The tag is cleared and hidden only while the text is still active, so later frames
            // skip this step. The sprite fade below runs on every frame after pickup.
            if (_itemNameText.gameObject.activeInHierarchy)
            {
                _itemNameText.text = string.Empty;
                _itemNameText.transform.parent.gameObject.SetActive(false);
            }
            _itemVisualSpriteRend.color = Color.Lerp(_itemVisualSpriteRend.color, Color.clear, _pickupFadeSpeed);
        }
        else
        {
            float _distanceToLocal = Vector3.Distance(transform.position, Player._mainPlayer.transform.position);

            if (_distanceToLocal <= _distanceToShowTag)
            {
                _itemNameText.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                _itemNameText.transform.parent.gameObject.SetActive(false);
            }
        }
    }

    // Handles the visual of the Currency and the respective name tag with its amount
    void HandleCurrencyObjectVisual()
    {
        // Currency tags are white and read as the amount, a space, then the configured currency
        // name. An amount of 150 produces "150 " followed by that name.
        _itemNameText.color = Color.white;
        _currencyMeshVisualContainer.SetActive(true);

        int dropAmount = _itemObject._currencyDropAmount;

        _itemNameText.text = string.Format("{0} {1}",
            dropAmount,
            GameManager._current._statLogics._currencyName);

        // Toggle prefab quantity amounts by mesh
        if (dropAmount >= 200)
        {
            _currencyMeshes[3].SetActive(true);
        }
        else if (dropAmount >= 100)
        {
            _currencyMeshes[2].SetActive(true);
        }
        else if (dropAmount >= 50)
        {
            _currencyMeshes[1].SetActive(true);
        }
        else if (dropAmount < 50 && dropAmount > 0)
        {
            _currencyMeshes[0].SetActive(true);
        }
    }

    /// <summary>
    /// Holds the last rarity colour chosen. A rarity outside the four cases keeps the previous
    /// value, which starts as default Color with every component zero.
    /// </summary>
    Color _setItemRarityColor;

    // Handles the visual of the Item and the respective nametag based on rarity. Text includes quantity and the icon is set to match the name
    void HandleItemObjectVisual()
    {
        // Nothing is displayed when no item is assigned; this uses Unity's object null check.
        if (!_itemObject._foundItem)
        {
            return;
        }

        switch (_itemObject._foundItem._itemRarity)
        {
            case ItemRarity.Trash:
                _setItemRarityColor = Color.grey;
                break;
            case ItemRarity.Common:
                _setItemRarityColor = Color.white;
                break;
            case ItemRarity.Rare:
                _setItemRarityColor = Color.green;
                break;
            case ItemRarity.Exotic:
                _setItemRarityColor = Color.magenta;
                break;
        }

        _itemNameText.color = _setItemRarityColor;
        _itemNameText.text = _itemObject._foundItem._itemName;

        // A quantity of 3 appends " (x3)" to the name. A quantity of 1 or less adds nothing.
        if (_itemObject._itemStruct._quantity > 1)
        {
            _itemNameText.text += string.Format(" (x{0})", _itemObject._itemStruct._quantity);
        }

        // Equipment items get the 3D mesh display, and all other items show their icon sprite.
        if (_itemObject._foundItem._isEquipmentItem)
        {
            Apply_EquipmentDisplayParams();
        }
        else
        {
            _spriteVisualContainer.SetActive(true);
            _itemVisualSpriteRend.sprite = _itemObject._foundItem._itemIcon;
        }
    }

    // Handles turning off any active mesh objects for the Item Object and Currency Object
    [ClientCallback] private void Disable_AllVisuals()
    {
        // Hides the pile, armor, weapon and sprite pieces, but leaves the equip and currency
        // containers active. The child TrailRenderer lookup is used without a check, so one must
        // exist.
        if (!NetworkClient.active) return;

        for (int i = 0; i < _currencyMeshes.Length; i++)
        {
            _currencyMeshes[i].SetActive(false);
        }
        _weaponMeshObject.gameObject.SetActive(false);
        _baseLeggingsMeshObject.gameObject.SetActive(false);
        _lowerLeggingsMeshObject.gameObject.SetActive(false);
        _chestPieceMeshObject.gameObject.SetActive(false);
        _armsMeshObject.gameObject.SetActive(false);
        _robeSkirtObject.gameObject.SetActive(false);
        _spriteVisualContainer.SetActive(false);
        GetComponentInChildren<TrailRenderer>().enabled = false;
    }

    #endregion

    #region TriggerCollider
    // Triggers the pickup visual Object on collider of an item object
    bool _triggerEntered;

    /// <summary>
    /// One-shot: after the first matching contact, _triggerEntered blocks every later call.
    /// </summary>
    [ClientCallback] void OnTriggerEnter(Collider other)
    {
        if (!NetworkClient.active) return;

        if (_triggerEntered)
        {
            return;
        }

        // The colliding object's own or nearest parent NetworkIdentity must be the recorded
        // picker, and the item must already be picked up. Then a pooled "coinPickup" object is
        // placed here and the visuals are hidden.
        NetworkIdentity _playerParentID = other.gameObject.GetComponentInParent<NetworkIdentity>();

        if (_itemObject._playerPickupParentID == _playerParentID && _itemObject._isPickedUp)
        {
            GameObject _newPickupObject = PoolManager._current.RequestObject("coinPickup", 1.35f);
            _newPickupObject.transform.position = transform.position;
            Disable_AllVisuals();
            _triggerEntered = true;
        }
    }

    #endregion

    /// <summary>
    /// Assignments go through Mirror's SyncVar setter with dirty bit 1 and OnChangeFlashItemMesh as
    /// the hook, so a server-side change reaches clients and starts the blink there.
    /// </summary>
    public bool Network_flashItemMesh { get => _flashItemMesh; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _flashItemMesh, 1uL, OnChangeFlashItemMesh); }
}
