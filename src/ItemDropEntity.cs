/*
 * Rolls and spawns server-side loot when an interactable is used, tagging each drop with the last
 * interacting network identity from InteractTrigger. Interactable_DropItems makes one full drop of
 * items plus currency, then, when coin settings allow, starts a coroutine that repeats
 * currency-only drops. DropItem hands every spawn to GameManager.SpawnItemObject at a point 1.85
 * units above this object.
 */
using UnityEngine;
using System.Collections;
using Mirror;

public class ItemDropEntity : NetworkBehaviour
{
    [Header("Interactable Parameters")]
    public ItemDrop[] _itemDrops = new ItemDrop[1];
    public int _currencyMedian = 0;
    public int _currencyRange = 3;
    [Range(1, 10)]
    public int _currencyRate = 1;
    /// <summary>
    /// Countdown shared by the coin coroutine; starting the coroutine again resets it.
    /// </summary>
    int _currentCoinRate = 0;

    [ServerCallback]
    public void Interactable_DropItems()
    {
        if (!NetworkServer.active) { return; }
        DropItem(GetComponent<InteractTrigger>()._lastNetID);
        // The DropItem call above already dropped one currency batch, so the coroutine adds
        // _currencyRate more batches.
        if (_currencyRate > 0 && _currencyMedian > 0)
        {
            StartCoroutine(Init_CoinRate(_currencyRate));
        }
    }

    [ServerCallback]
    IEnumerator Init_CoinRate(int _rate)
    {
        if (!NetworkServer.active) { yield break; }
        _currentCoinRate = _rate;
        yield return new WaitForSeconds(0.40f);
        // The do-while drops at least once; with a rate of 3, batches land at 0.4, 0.6 and 0.8
        // seconds.
        do
        {
            _currentCoinRate--;
            DropItem(GetComponent<InteractTrigger>()._lastNetID, true);
            yield return new WaitForSeconds(0.20f);
        } while (_currentCoinRate > 0);
    }

    [ServerCallback]
    public void DropItem(NetworkIdentity _netIDTag, bool _currencyOnly = false)
    {
        if (!NetworkServer.active) { return; }
        if (!GameManager._current) { return; }

        GameManager _GM = GameManager._current;
        Vector3 _spawnPos = new Vector3(transform.position.x, transform.position.y + 1.85f, transform.position.z);

        ItemStruct _currencyStruct = new ItemStruct();
        ItemStruct _itemStruct = new ItemStruct();
        int _quantityOfCurrency = 0;

        // A currency-only call fails the loop condition at once and skips every item roll.
        for (int i = 0; !_currencyOnly && i < _itemDrops.Length; i++)
        {
            // Integer Random.Range gives 0 to 100, so a weight of 25 drops on 26 of 101 rolls, and
            // a weight of 0 still drops on a roll of 0.
            int _currentWeight = Random.Range(0, 101);
            bool _dropItem = _currentWeight <= _itemDrops[i]._dropWeight;

            if (_dropItem)
            {
                _itemStruct = new ItemStruct();
                _itemStruct._itemName = _itemDrops[i]._item._itemName;
                // Weapons and shields match only their exact type, while armor also matches
                // subclasses; all three are then read as ScriptableEquipment.
                bool _isEquipment = _itemDrops[i]._item.GetType() == typeof(ScriptableWeapon)
                                    || _itemDrops[i]._item is ScriptableArmor
                                    || _itemDrops[i]._item.GetType() == typeof(ScriptableShield);
                if (_isEquipment)
                {
                    ScriptableEquipment _itemCast = (ScriptableEquipment)_itemDrops[i]._item;
                    // Each stat is its base value plus a random bonus from Random.Range(0, range).
                    _itemStruct._statStruct._attack = _itemCast._statArray._attack + Random.Range(0, _itemCast._statArrayRange._attack);
                    _itemStruct._statStruct._defense = _itemCast._statArray._defense + Random.Range(0, _itemCast._statArrayRange._defense);
                    _itemStruct._statStruct._magicAttack = _itemCast._statArray._magicAttack + Random.Range(0, _itemCast._statArrayRange._magicAttack);
                    _itemStruct._statStruct._rangedAttack = _itemCast._statArray._rangedAttack + Random.Range(0, _itemCast._statArrayRange._rangedAttack);
                }
                else
                {
                    _itemStruct._maxQuantity = _itemDrops[i]._item._maxStackAmount;
                    // Non-equipment stacks get a random quantity starting at 1 and bounded by
                    // _dropQuantity.
                    _itemStruct._quantity = Random.Range(1, _itemDrops[i]._dropQuantity + 1);
                }
                // Unity's null test also treats a destroyed identity as missing, so a plain null
                // is passed as the tag in that case.
                if (!_netIDTag){ _GM.SpawnItemObject(_itemStruct, null, _spawnPos, 0, gameObject.scene); } else { _GM.SpawnItemObject(_itemStruct, _netIDTag, _spawnPos, 0, gameObject.scene); };
            }
        }
        // Both bounds are ints, so the maximum is exclusive: a median of 5 and a range of 3 give 2
        // to 7.
        _quantityOfCurrency = _currencyMedian + Random.Range(-_currencyRange, _currencyRange);
        if (_quantityOfCurrency > 0) 
        {
            // Currency spawns from an empty ItemStruct, and its amount is passed separately.
            if(!_netIDTag) { _GM.SpawnItemObject(_currencyStruct, null, _spawnPos, _quantityOfCurrency, gameObject.scene); } else {  _GM.SpawnItemObject(_currencyStruct, _netIDTag, _spawnPos, _quantityOfCurrency, gameObject.scene); }           
        }
    }
}
