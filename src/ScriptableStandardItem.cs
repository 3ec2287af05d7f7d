/*
 * Plain item asset with no fields beyond ScriptableItem.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "item_", menuName = "ScriptableObjects/Item/Standard", order = 1)]
public class ScriptableStandardItem : ScriptableItem
{
}
