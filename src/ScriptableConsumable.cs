/*
 * Base for usable items, with class, subclass and level requirements, a cooldown and a town-only
 * flag; Awake raises the consumable flag.
 */
using Mirror;
using UnityEngine;

public class ScriptableConsumable : ScriptableItem
{
    public ScriptablePlayerBaseClass _baseClassRequirement;
    public ScriptablePlayerSubClass _subClassRequirement;

    [Header("Scriptable Consumable")]
    public int _levelRequirement = 0;

    [Space]
    public float _consumableCooldown = 1.5f;
    public bool _useOnlyInTown = false;

    /// <summary>
    /// Has no effect here. ScriptableConsumableEdible overrides it and calls this first.
    /// </summary>
    public virtual void Use_Consumable(StatusEntity _statusEntity)
    {
    }

    void Awake()
    {
        _isConsumableItem = true;
    }
}
