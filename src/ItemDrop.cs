/*
 * One drop entry: an item, a weight from 0 to 100 and a quantity from 1 to 20.
 */
using UnityEngine;

[System.Serializable]
public class ItemDrop
{
    public ScriptableItem _item;
    [Range(0, 100)] public int _dropWeight = 100;
    [Range(1, 20)] public int _dropQuantity = 1;
}
