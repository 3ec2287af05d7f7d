// A player's locked-on target, its synced copy for the skills that need a target, and the target info display.
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class PlayerTargeting : NetworkBehaviour
{
    public StatusEntity _targetedEntity = null;
    /// <summary>
    /// ScriptableSkill.Init_SkillBehavior reads the network copy of this field to find the target
    /// of skills that need one.
    /// </summary>
    [SyncVar] public GameObject _syncSelectedEntity = null;

    void Update()
    {
        if (!isLocalPlayer) return;

        // A target whose health is zero or below is dropped.
        if (_targetedEntity && _targetedEntity._currentHealth <= 0) _targetedEntity = null;

        GameObject _selectedEntity = _targetedEntity ? _targetedEntity.gameObject : null;
        if (_syncSelectedEntity != _selectedEntity)
        {
            // The command is sent only when the selection changes. Setting the local field right
            // after stops the command from being sent every frame before the server's value syncs
            // back.
            Cmd_SelectEntity(_selectedEntity);
            _syncSelectedEntity = _selectedEntity;
        }

        TargetInfoDisplayManager._current._setStatusEntityTarget = _targetedEntity;
    }

    [Command]
    void Cmd_SelectEntity(GameObject _entity) => Network_syncSelectedEntity = _entity;

    public GameObject Network_syncSelectedEntity { get => _syncSelectedEntity; [param: In] set => GeneratedSyncVarSetter(value, ref _syncSelectedEntity, 1uL, null); }
}
