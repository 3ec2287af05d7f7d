/*
 * Serializable holder for the item and creep prefab references.
 */
using System;
using UnityEngine;

[Serializable] public class NetworkObjectLibrary
{
    [Header("Networked Object Library")]
    public GameObject _itemObject;
    public GameObject _creepObject;
}
