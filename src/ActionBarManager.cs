/*
 * Drives the six-slot skill action bar for the local player each frame. Update fetches the
 * player's casting, combat, movement and status components, then refreshes the cast bar, the
 * hotkey labels, the mana counters, the icon tints and the cooldown overlays, and then polls the
 * bound keys. Icon colour is the state shared between that display pass and input handling: an
 * icon left at _defaultIconColor means every check passed, and OnActionkeyPress reads that colour
 * to choose its sound. OnActionKeyClick and the tooltip methods are public entry points that use
 * the component references set by Update, so they depend on Update having run with a main player
 * present.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionBarManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so whichever instance woke last is the one other code reaches.
    /// </summary>
    public static ActionBarManager _current;
    private Player _player;
    
    private PlayerCasting _pCast;
    private PlayerCombat _pCombat;
    private PlayerMove _pMove;
    private StatusEntity _statusEntity;

    /// <summary>
    /// castBarFill counts seconds since the current cast began and goes back to 0 whenever no cast
    /// is running; with a cast time of 2 it reads 0.5 after 1 second, giving a fill of 0.25 of the
    /// bar per half second.
    /// </summary>
    private float castBarFill;
    private float castBarMaxFill;

    [Header("Actionbar Manager")]
    public RectTransform[] _actionSlotTransforms = new RectTransform[6];
    [SerializeField] private Image[] _skillIcons = new Image[6];
    [SerializeField] private Text[] _actionSlotHotkeys = new Text[6];
    [SerializeField] private Text[] _actionSlotManaCounters = new Text[6];
    [SerializeField] private Image[] _skillCoolDowns = new Image[6];
    [SerializeField] private GameObject _castBarObject = null;
    [SerializeField] private Image _castBarImage = null;
    [SerializeField] private Text _castBarTag = null;
    [SerializeField] Sprite _emptySkillIcon = null;
    [SerializeField] Color _defaultIconColor = Color.white;

    float _globalCoolDownFillAmount;

    [Header("Tooltip Config")]
    [SerializeField] private Vector3 _skillToolTipAnchor = new Vector3(0, 160, 0f);

    /// <summary>
    /// Init_SkillToolTip sets this when a slot is hovered, while Disable_SkillToolTip clears only
    /// _isHighlightingSlot and leaves the index at the last hovered slot.
    /// </summary>
    public int _currentHighlightedSlotIndex = 0;
    public bool _isHighlightingSlot = false;

    [Header("Audio")]
    [SerializeField] private AudioSource _aSrc = null;
    [SerializeField] private AudioClip _actionSlotPress;
    [SerializeField] private AudioClip _actionSlotCancel;




    void Awake()
    {
        _current = this;
    }

    void Update()
    {
        // Nothing is drawn or polled until a main player exists, and the component lookups below
        // then run again on every frame.
        if (!Player._mainPlayer)
            return;

        _player = Player._mainPlayer;
        _pCast = _player.GetComponent<PlayerCasting>();
        _pCombat = _player.GetComponent<PlayerCombat>();
        _pMove = _player.GetComponent<PlayerMove>();
        _statusEntity = _player.GetComponent<StatusEntity>();

        // Handle_Actionkeys only switches cooldown overlays on, and Handle_GlobalCoolDownDisplay
        // runs after it to set their fill and final enabled state.
        Handle_CastBar();
        Handle_Actionkeys();
        Handle_GlobalCoolDownDisplay();
    }

    void Handle_Actionkeys()
    {
        // The method continues only when the axis type is mouse, or when it isn't but gamepad
        // action-bar mode is on; otherwise it returns before updating anything.
        if (InputControlManager.current.axisType != AnalogAxisType.Axis_Mouse)
            if (!InputControlManager.current.isGamePad_Actionbar)
                return;

        // Labels are the KeyCode names of the current bindings, so they follow rebinding on the
        // next frame.
        _actionSlotHotkeys[0].text = InputControlManager.current.actionBar_0.ToString();
        _actionSlotHotkeys[1].text = InputControlManager.current.actionBar_1.ToString();
        _actionSlotHotkeys[2].text = InputControlManager.current.actionBar_2.ToString();
        _actionSlotHotkeys[3].text = InputControlManager.current.actionBar_3.ToString();
        _actionSlotHotkeys[4].text = InputControlManager.current.actionBar_4.ToString();
        _actionSlotHotkeys[5].text = InputControlManager.current.actionBar_5.ToString();


        // KeyCode names for the top-row digits read like "Alpha3", and these are shortened to the
        // bare digit "3"; every other key name, such as "Q", stays as it is.
        for (int i = 0; i < _actionSlotHotkeys.Length; i++)
        {
            if (_actionSlotHotkeys[i].text == "Alpha1")
                _actionSlotHotkeys[i].text = "1";
            if (_actionSlotHotkeys[i].text == "Alpha2")
                _actionSlotHotkeys[i].text = "2";
            if (_actionSlotHotkeys[i].text == "Alpha3")
                _actionSlotHotkeys[i].text = "3";
            if (_actionSlotHotkeys[i].text == "Alpha4")
                _actionSlotHotkeys[i].text = "4";
            if (_actionSlotHotkeys[i].text == "Alpha5")
                _actionSlotHotkeys[i].text = "5";
            if (_actionSlotHotkeys[i].text == "Alpha6")
                _actionSlotHotkeys[i].text = "6";
            if (_actionSlotHotkeys[i].text == "Alpha7")
                _actionSlotHotkeys[i].text = "7";
            if (_actionSlotHotkeys[i].text == "Alpha8")
                _actionSlotHotkeys[i].text = "8";
            if (_actionSlotHotkeys[i].text == "Alpha9")
                _actionSlotHotkeys[i].text = "9";
            if (_actionSlotHotkeys[i].text == "Alpha0")
                _actionSlotHotkeys[i].text = "0";
        }


        for (int i = 0; i < _actionSlotManaCounters.Length; i++)
        {
            if (_pCast._skillLoadoutSlots[i]._scriptSkill != null)
            {
                // Rank is stored one-based, so rank 1 reads _skillRanks[0].
                int _rankIndex = _pCast._skillLoadoutSlots[i]._skillStruct._rank - 1;

                _actionSlotManaCounters[i].text = string.Format("{0}", _pCast._skillLoadoutSlots[i]._scriptSkill._skillRanks[_rankIndex]._manaCost);

                // The counter turns red when current mana is below the rank's cost, for example 20
                // mana against a cost of 25, and cyan otherwise, including when the two are equal.
                if (_statusEntity._currentMana < _pCast._skillLoadoutSlots[i]._scriptSkill._skillRanks[_rankIndex]._manaCost)
                {
                    _actionSlotManaCounters[i].color = Color.red;
                }
                else
                {
                    _actionSlotManaCounters[i].color = Color.cyan;
                }
            }
            else
            {
                _actionSlotManaCounters[i].text = string.Empty;
            }
        }




        // The tint is built in layers: it starts at the default colour, or grey for an empty slot,
        // and each blocking condition below can only overwrite it with grey. An icon therefore
        // keeps _defaultIconColor only when every check passes.
        for (int s = 0; s < _skillIcons.Length; s++)
        {
            if (_pCast._skillLoadoutSlots[s]._scriptSkill != null)
            {
                _skillIcons[s].sprite = _pCast._skillLoadoutSlots[s]._scriptSkill._skillIcon;
                _skillIcons[s].color = _defaultIconColor;
            }
            else //NULL SKILL
            {
                _skillIcons[s].sprite = _emptySkillIcon;
                _skillIcons[s].color = Color.grey;
            }


            // OTHER CANT USE THIS SKILL CONDITIONS
            if (_pCast._underGlobalCooldown)
                _skillIcons[s].color = Color.grey;

            if (_player._currentPlayerAction != PlayerAction.Idle)
                _skillIcons[s].color = Color.grey;

            if (_pCombat._isChargingWeapon)
                _skillIcons[s].color = Color.grey;

            if (_pMove._movementLockType != MovementLockType.None)
                _skillIcons[s].color = Color.grey;

            if (_pMove._currentMovementAction == MovementAction.Climbing || _pMove._currentMovementAction == MovementAction.OnLedge)
                _skillIcons[s].color = Color.grey;


            // SKILL RELATED CHECKS
            if (_pCast._skillLoadoutSlots[s]._scriptSkill != null)
            {
                int _rankIndex = _pCast._skillLoadoutSlots[s]._skillStruct._rank - 1;

                if (_statusEntity._currentMana < _pCast._skillLoadoutSlots[s]._scriptSkill._skillRanks[_rankIndex]._manaCost)
                {
                    _skillIcons[s].color = Color.grey;
                }

                if (_statusEntity._currentHealth < _pCast._skillLoadoutSlots[s]._scriptSkill._skillRanks[_rankIndex]._healthCost)
                {
                    _skillIcons[s].color = Color.grey;
                }
            }


            // This only switches the overlay on; its fill and its switching off happen in
            // Handle_GlobalCoolDownDisplay.
            if (_pCast._skillCoolDowns[s] > 0)
            {
                _skillIcons[s].color = Color.grey;
                _skillCoolDowns[s].enabled = true;
            }

            if (_player._currentPlayerCondition != PlayerCondition.Active)
                _skillIcons[s].color = Color.grey;
        }


        // While the player is in a UI with a free cursor, the display still refreshes but key
        // presses are ignored, and slot clicks arrive through OnActionKeyClick instead.
        if (_player._inUI && Cursor.lockState == CursorLockMode.None)
            return;

        // GetKeyDown is true only on the frame the key goes down, and several keys pressed in the
        // same frame each trigger their own slot.
        if (Input.GetKeyDown(InputControlManager.current.actionBar_0))
            OnActionkeyPress(0);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_1))
            OnActionkeyPress(1);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_2))
            OnActionkeyPress(2);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_3))
            OnActionkeyPress(3);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_4))
            OnActionkeyPress(4);

        if (Input.GetKeyDown(InputControlManager.current.actionBar_5))
            OnActionkeyPress(5);
    }


    /// <summary>
    /// Gives feedback only. A usable slot plays the press sound and shrinks to 0.75 scale, a greyed
    /// slot plays the cancel sound at 0.95 scale, and no skill is selected or cast from here.
    /// </summary>
    public void OnActionkeyPress(int index)
    {
        if (_player._currentPlayerCondition != PlayerCondition.Active)
            return;

        if (_player._bufferingStatus)
            return;

        if (_player._inChat)
            return;


        // The comparison is exact, so it relies on the display pass having assigned
        // _defaultIconColor to usable icons on this frame.
        if (_skillIcons[index].color == _defaultIconColor) // active color is white
        {
            _aSrc.PlayOneShot(_actionSlotPress, .45f);
            _actionSlotTransforms[index].localScale = new Vector2(0.75f, 0.75f);
        }
        else
        {
            _aSrc.PlayOneShot(_actionSlotCancel, .45f);
            _actionSlotTransforms[index].localScale = new Vector2(.95f, .95f);
        }
    }


    /// <summary>
    /// This is the mouse path. It repeats the key-press guards and also requires the player to be
    /// in a UI, then plays the feedback and asks PlayerCasting to select the skill in that slot,
    /// whatever the icon's tint.
    /// </summary>
    public void OnActionKeyClick(int _index)
    {
        if (_player._currentPlayerCondition != PlayerCondition.Active)
            return;

        if (_player._bufferingStatus)
            return;

        if (_player._inChat)
            return;

        if (!_player._inUI)
            return;

        OnActionkeyPress(_index);

        _pCast.Client_SelectSkill(_index);
    }
    





    /// <summary>
    /// For each slot, the fill is the remaining cooldown divided by the rank's full cooldown, so 3
    /// of 6 seconds gives 0.5; empty slots and slots with no remaining cooldown hide the overlay.
    /// </summary>
    void Handle_GlobalCoolDownDisplay()
    {
        for (int i = 0; i < _skillCoolDowns.Length; i++)
        {
            // This uses Unity's object truth test, so a missing or destroyed skill asset counts as
            // an empty slot.
            if (!_pCast._skillLoadoutSlots[i]._scriptSkill)
            {
                _globalCoolDownFillAmount = 1f;
                _skillCoolDowns[i].enabled = false;
            }
            else if (_pCast._skillCoolDowns[i] > 0)
            {
                _skillCoolDowns[i].fillAmount = _pCast._skillCoolDowns[i] / _pCast._skillLoadoutSlots[i]._scriptSkill._skillRanks[_pCast._skillLoadoutSlots[i]._skillStruct._rank - 1]._coolDown;
                _skillCoolDowns[i].enabled = true;
            }
            else
            {
                _globalCoolDownFillAmount = 1f;
                _skillCoolDowns[i].enabled = false;
            }
        }
    }



    void Handle_CastBar()
    {
        // Being hurt hides the bar but leaves castBarFill unchanged, so if the cast goes on, the
        // fill resumes from where it stopped.
        if (_player._isHurt)
        {
            _castBarObject.SetActive(false);
            return;
        }


        if (_pCast._isCasting)
        {
            _castBarObject.SetActive(true);
            _castBarTag.text = _pCast._currentCastSkill._skillName;
            // The maximum is read again each frame from the current cast skill, and
            // _currentCastRank is used directly as the index, with no minus one.
            castBarMaxFill = _pCast._currentCastSkill._skillRanks[_pCast._currentCastRank]._castTime;
            castBarFill += Time.deltaTime;
            // If a cast outlasts its cast time, the ratio passes 1, and Unity clamps fillAmount to
            // the range 0 to 1.
            _castBarImage.fillAmount = castBarFill / castBarMaxFill;
        }
        else
        {
            castBarFill = 0;
            _castBarObject.SetActive(false);
        }
    }





    /// <summary>
    /// On hover, this fills the shared tooltip from the slot's skill and rank, anchors it at
    /// _skillToolTipAnchor, shows it, records the slot as highlighted and enlarges the slot to 1.45
    /// scale.
    /// </summary>
    public void Init_SkillToolTip(int _index)
    {
        if (!_player)
            return;

        if (_player._bufferingStatus)
            return;


        if (_pCast._skillLoadoutSlots[_index] == null)
        {
            ToolTipManager._current._skillToolTip.Disable_ToolTip();
        }
        else
        {
            ToolTipManager._current.Apply_SkillDataToolTip(_pCast._skillLoadoutSlots[_index]._scriptSkill, _pCast._skillLoadoutSlots[_index]._skillStruct);
            ToolTipManager._current._skillToolTip._displayNextRankInfo = false;
            ToolTipManager._current._skillToolTip.Set_TooltipAnchorPos(_skillToolTipAnchor);
            ToolTipManager._current._skillToolTip.Enable_ToolTip();

            _isHighlightingSlot = true;
            _currentHighlightedSlotIndex = _index;

            _actionSlotTransforms[_currentHighlightedSlotIndex].localScale = new Vector2(1.45f, 1.45f);
        }
    }

    /// <summary>
    /// Hides the tooltip and clears the highlight flag, but leaves the slot's enlarged scale as it
    /// is.
    /// </summary>
    public void Disable_SkillToolTip()
    {
        ToolTipManager._current._skillToolTip.Disable_ToolTip();
        _isHighlightingSlot = false;
    }
}
