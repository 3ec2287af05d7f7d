/*
 * Unity component holding an Inspector-assigned array of display GameObjects.
 */
using UnityEngine;

public class EquipDisplayArray : MonoBehaviour { public GameObject[] _displayArray; }
