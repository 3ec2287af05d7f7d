/*
 * Keeps the two weapon quick swap slots in step with the local player's combat state every frame.
 * The slot for the weapon in use is enabled through its MenuElement, both icons grey out while
 * swapping is blocked, and each icon shows its equipped weapon's sprite or hides when none is
 * equipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuickSwapWeaponGUI : MonoBehaviour
{
    [Header("Weapon Quick Swapper")]
    [SerializeField] MenuElement _weaponQuickSwapSlot;
    [SerializeField] MenuElement _altWeaponQuickSwapSlot;
    [SerializeField] Image _weaponQuickSwapIcon;
    [SerializeField] Image _altWeaponQuickSwapIcon;

    void Update() => Handle_WeaponQuickSwapDisplay();

    void Handle_WeaponQuickSwapDisplay()
    {
        if (Player._mainPlayer == false)
        {
            return;
        }

        Player _p = Player._mainPlayer;
        // The combat component is fetched each frame rather than cached, so a replaced player is
        // picked up at once.
        PlayerCombat _pCombat = _p.GetComponent<PlayerCombat>();

        // Both flags come from one bool, so exactly one slot is enabled at a time.
        _altWeaponQuickSwapSlot.isEnabled = _pCombat._isUsingAltWeapon == true;
        _weaponQuickSwapSlot.isEnabled = _pCombat._isUsingAltWeapon == false;

        if (_p._currentPlayerAction != PlayerAction.Idle || _p._currentPlayerCondition != PlayerCondition.Active || _pCombat._isChargingWeapon == true)
        {
            _weaponQuickSwapIcon.color = Color.gray;
            _altWeaponQuickSwapIcon.color = Color.gray;
        }

        else
        {
            _weaponQuickSwapIcon.color = Color.white;
            _altWeaponQuickSwapIcon.color = Color.white;
        }

        if (_weaponQuickSwapSlot.isEnabled == true)
        {
            // Moves the enabled slot to sibling index 1; Unity UI draws later siblings on top, so
            // this changes its draw order relative to the other slot.
            _weaponQuickSwapSlot.transform.SetSiblingIndex(1);             //Depth Display Priority
        }

        if (_altWeaponQuickSwapSlot.isEnabled == true)
        {
            _altWeaponQuickSwapSlot.transform.SetSiblingIndex(1);          //Depth Display Priority
        }

        //Weapon Icons

        if (_pCombat._foundWeaponEquip._scriptableEquip)
        {
            _weaponQuickSwapIcon.enabled = true;
            _weaponQuickSwapIcon.sprite = _pCombat._foundWeaponEquip._scriptableEquip._itemIcon;
        }

        else
        {
            _weaponQuickSwapIcon.enabled = false;
        }



        if(_pCombat._foundAltWeaponEquip._scriptableEquip)
        {
            _altWeaponQuickSwapIcon.enabled = true;
            _altWeaponQuickSwapIcon.sprite = _pCombat._foundAltWeaponEquip._scriptableEquip._itemIcon;
        }

        else
        {
            _altWeaponQuickSwapIcon.enabled = false;
        }
    }
}
