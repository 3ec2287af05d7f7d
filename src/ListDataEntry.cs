/*
 * Shared base for list rows, holding a name label, a list index and a hover flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public abstract class ListDataEntry : MonoBehaviour
{
    [Header("List Data Entry")]
    public Text _dataNameText = null;
    public int _dataID = 0;
    public bool _isHighlighted = false;
}
