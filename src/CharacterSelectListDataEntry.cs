/*
 * Shows one character save slot in a selection list and lets the player pick it.
 * Select_CharacterData hands this entry's list ID to the profile manager. Each frame, Update
 * compares this entry's file with the manager's current file to toggle the highlight image, then
 * rewrites the name and level text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Mirror;

public class CharacterSelectListDataEntry : ListDataEntry
{
    [Header("Character Select Data Entry")]
    public CharacterFile _characterFileData;

    [SerializeField] Text _characterNicknameText = null;
    [SerializeField] Text _characterInfoText = null;

    [SerializeField] public Button _characterFileSelectButton = null;
    [SerializeField] Image _selectedImage = null;

    // Data Methods

    public void Select_CharacterData()
    {
        ProfileDataManager._current.Set_FileIndex(this._dataID);
    }

    // Update Methods

    void Update()
    {
        _selectedImage.enabled = this._characterFileData == ProfileDataManager._current._characterFile ? true : false;

        // Empty slots show placeholder text and never read the nickname or stats profile.
        if (_characterFileData._isEmptySlot)
        {
            _characterNicknameText.text = "Empty Slot";
            _characterInfoText.text = "-";
        }

        else
        {
            _characterNicknameText.text = _characterFileData._nickName ?? "";
            _characterInfoText.text = "Lv. " + _characterFileData._statsProfile._currentLevel + " Freelancer";
        }
    }
}
