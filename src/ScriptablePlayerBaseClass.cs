/*
 * Holds only a display name for a player base class, created through the asset menu.
 */
using UnityEngine;

// A player's base class.
[CreateAssetMenu(fileName = "baseClass_", menuName = "ScriptableObjects/Player/Base Class", order = 1)]
public class ScriptablePlayerBaseClass : ScriptableObject
{
    [Header("Base Class")]
    public string _baseClassName = "New Class";
}
