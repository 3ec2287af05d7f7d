/*
 * Abstract base for menu tabs. It caches its MenuElement and RectTransform in Awake, and each
 * frame it either destroys its rows (while no game manager or main player exists) or calls the
 * subclass's Handle_CellUpdate. It also owns the scroll-view row list and a short command buffer
 * that subclasses use to throttle player commands.
 */
using System;
using Mirror;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(MenuElement))]

public abstract class TabMenuCell : MonoBehaviour
{
    #region Variables

    [HideInInspector] public Player _mainPlayer;

    [Header("In Game Menu Cell")]
    public string _menuCell_tag = string.Empty;
    [HideInInspector] public MenuElement _menuCellElement = null;
    [HideInInspector] public RectTransform _menuCellRect = null;

    [Header("Menu Cell Scrollview List")]
    public GameObject _listDataObject_prefab = null;
    public Transform _cell_ScrollViewContent = null;
    public List<ListDataEntry> _listDataEntries = new List<ListDataEntry>();
    public bool _bufferCommandRequest = false;

    [Header("Menu Cell Prompt Window")]
    public MenuElement _menuCellPromptElement = null;
    public Button[] _menuCellPromptButtons = new Button[2];

    #endregion

    public abstract void Handle_CellUpdate();

    void Awake()
    {
        _menuCellElement = GetComponent<MenuElement>();
        _menuCellRect = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (GameManager._current == false || Player._mainPlayer == false)
        {
            Clear_ListData();
            return;
        }
        // The player is cached once before Handle_CellUpdate runs, so subclasses can use
        // _mainPlayer inside it.
        if (_mainPlayer == null)
        {
            _mainPlayer = Player._mainPlayer;
        }
        Handle_CellUpdate();
    }

    public void Clear_ListData()
    {
        if (_listDataEntries.Count <= 0) { return; }
        for (int i = 0; i < _listDataEntries.Count; i++)
        {
            Destroy(_listDataEntries[i].gameObject);
        }
        _listDataEntries.Clear();
    }
    public void Init_CommandBuffer(float time)
    {
        // A pending reset blocks new calls, so the window is not extended: after a 0.35 s buffer,
        // calling again at 0.2 s still leaves the flag clearing at 0.35 s.
        if (IsInvoking("Refresh_CommandBufferRequester") == true) { return; }
        _bufferCommandRequest = true;
        Invoke("Refresh_CommandBufferRequester", time);
    }
    void Refresh_CommandBufferRequester()
    {
        _bufferCommandRequest = false;
    }
}
