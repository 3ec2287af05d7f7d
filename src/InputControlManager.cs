/*
 * Keeps the player's key bindings in a JSON file under Application.dataPath and turns the stored
 * key names into KeyCode fields. Each frame it polls input into movement, look, d-pad and trigger
 * values that other scripts read. Awake sets the file path, then Start either loads the file or
 * builds mouse-and-keyboard defaults, saves them and loads them back. Every change of defaults
 * goes through the same save-then-load round trip, so the KeyCode fields change only by being
 * reparsed from the profile. Update reads keys or named input axes according to axisType.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Serializable so it can appear in the Inspector and inside ControlInputProfile's JsonUtility
/// output.
/// </summary>
[System.Serializable]
public class InputKey
{
    public string _tagName;
    public string _input;
    public KeyCode _keyCode;
}

/// <summary>
/// The on-disk form of the bindings. JsonUtility writes its public fields, and each key is stored
/// as a string holding a KeyCode name, which LoadInputData turns back into a KeyCode value.
/// </summary>
[System.Serializable]
public class ControlInputProfile
{
    public AnalogAxisType axisType;
    public float altAxisSensitivity;
    public InputKey[] _inputs;
    public string jumpInput, forwardInput, backwardInput, leftInput, rightInput, dashInput; // Standard Keyset
    public string lockDirection;                            // Lock direction to forward direction.
    public bool isLockDirectionToggled;
    public string attackInput, interactInput;               // Interaction & Combat Keyset
    public string gamepad_actionBarInitializeInput,
        actionBarInput_0, actionBarInput_1, actionBarInput_2, actionBarInput_3, actionBarInput_4, actionBarInput_5; // Abilities & Actionbar Keyset
    public string healthPotionInput, manaPotionInput;       // Items Keyset
    public string statMenuInput, disconnectInput;           // UI Keyset
    public string enterChatInput, hideChatInput, scaleChatInput;    // Chat UI Keyset
}

public class InputControlManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance's Awake; later instances destroy themselves and leave it
    /// unchanged.
    /// </summary>
    public static InputControlManager current;

    [Header("Input Control Management")]
    [SerializeField] private string dataPath = string.Empty;
    /// <summary>
    /// Replaced by a new object on each load. SetDefaults and NewProfile write straight into it, so
    /// it must exist before they run.
    /// </summary>
    public ControlInputProfile inputProfile = null;
    public InputKey[] _inputs;
    //Key input that is being used as an input request
    public AnalogAxisType axisType = AnalogAxisType.Axis_Mouse;
    //Input selected input axis
    public bool isLockDirectionToggled = false;
    //Forward Direction Lock Command
    public bool isGamePad_Actionbar = false;
    //Activates GamePad Actionbar mode.


    [Header("Standard Inputs")]
    public KeyCode forward;
    public KeyCode backward;
    public KeyCode left;
    public KeyCode right;
    public KeyCode jump;
    public KeyCode dash;
    public KeyCode lockDirection;

    [Header("Interaction / Combat")]
    public KeyCode interact;
    public KeyCode attack;

    [Header("Abilities / Actionbar")]
    public KeyCode actionBar_0;
    public KeyCode actionBar_1;
    public KeyCode actionBar_2;
    public KeyCode actionBar_3;
    public KeyCode actionBar_4;
    public KeyCode actionBar_5;
    public KeyCode gamepad_InitActionbar;

    [Header("Items")]
    public KeyCode healthPotion;
    public KeyCode manaPotion;

    [Header("UI")]
    public KeyCode statMenu;
    public KeyCode disconnect;
    public KeyCode enterChat;
    public KeyCode hideChatbox;
    public KeyCode scaleChatbox;

    [Header("Input Axis")]
    public float horiz_input;
    public float vert_input;
    [Space]
    public float altAxis_Sensitivity = 1.0f;
    public float altHoriz_input = 0;
    public float altVert_input = 0;
    [Space]
    public float dPadHoriz_input = 0;
    public float dPadVert_input = 0;
    [Space]
    public float analogTriggerL_input = 0, analogTriggerR_input = 0;

    /// <summary>
    /// Only the surviving instance goes on to set dataPath; the return stops a duplicate that is
    /// being destroyed from doing anything more.
    /// </summary>
    private void Awake()
    {
        if (current == null)
        {
            DontDestroyOnLoad(this);
            current = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        this.dataPath = Application.dataPath + "/profileCollections/inputControl/";
    }

    private void Start()
    {
        // A missing folder or a missing file both lead to a fresh default profile; otherwise the
        // stored profile is loaded as it is.
        if (!Directory.Exists(dataPath) || !File.Exists(dataPath + "/inputProfile.json"))
        {
            Debug.Log("Directory 'profileCollections/inputControl' not found. Creating directory...");
            Directory.CreateDirectory(dataPath);
            // NewProfile already saves and loads through SetDefaults, but it changes
            // isLockDirectionToggled and altAxisSensitivity afterwards. The save below is what
            // writes those values to disk, and the load copies them back.
            InputProfile_NewProfile();
            SaveInputData();
            LoadInputData();
        }
        else LoadInputData();
    }

    /// <summary>
    /// Resets the profile to mouse-and-keyboard bindings. It needs inputProfile to be non-null,
    /// because it writes into it directly.
    /// </summary>
    public void InputProfile_NewProfile()
    {
        inputProfile.axisType = AnalogAxisType.Axis_Mouse;
        InputProfile_SetDefaults(AnalogAxisType.Axis_Mouse);
        inputProfile.isLockDirectionToggled = false;
        inputProfile.altAxisSensitivity = 1.0f;
    }

    /// <summary>
    /// Writes one preset into inputProfile, then saves it. Fields that a branch does not assign
    /// keep whatever the profile already held; the Xbox and Playstation presets leave the forward,
    /// backward, left and right names and actionBarInput_4 and _5 unchanged. An axisType with no
    /// branch writes nothing but is still saved and reloaded.
    /// </summary>
    public void InputProfile_SetDefaults(AnalogAxisType axisType)
    {
        if (axisType == AnalogAxisType.Axis_Mouse)
        {
            inputProfile.axisType = AnalogAxisType.Axis_Mouse;
            inputProfile.altAxisSensitivity = 1.0f;

            inputProfile.jumpInput = KeyCode.Space.ToString();
            inputProfile.forwardInput = KeyCode.W.ToString();
            inputProfile.backwardInput = KeyCode.S.ToString();
            inputProfile.leftInput = KeyCode.A.ToString();
            inputProfile.rightInput = KeyCode.D.ToString();
            inputProfile.dashInput = KeyCode.E.ToString();
            inputProfile.lockDirection = KeyCode.LeftShift.ToString();

            inputProfile.interactInput = KeyCode.F.ToString();
            inputProfile.attackInput = KeyCode.Mouse0.ToString();

            inputProfile.actionBarInput_0 = KeyCode.Alpha1.ToString();
            inputProfile.actionBarInput_1 = KeyCode.Alpha2.ToString();
            inputProfile.actionBarInput_2 = KeyCode.Alpha3.ToString();
            inputProfile.actionBarInput_3 = KeyCode.Alpha4.ToString();
            inputProfile.actionBarInput_4 = KeyCode.Alpha5.ToString();
            inputProfile.actionBarInput_5 = KeyCode.Alpha6.ToString();

            inputProfile.healthPotionInput = KeyCode.Z.ToString();
            inputProfile.manaPotionInput = KeyCode.X.ToString();

            inputProfile.statMenuInput = KeyCode.Tab.ToString();
            inputProfile.disconnectInput = KeyCode.F2.ToString();

            inputProfile.enterChatInput = KeyCode.Return.ToString();
            inputProfile.hideChatInput = KeyCode.N.ToString();
            inputProfile.scaleChatInput = KeyCode.B.ToString();
        }

        if (axisType == AnalogAxisType.Axis_Xbox)
        {
            inputProfile.axisType = AnalogAxisType.Axis_Xbox;
            inputProfile.altAxisSensitivity = 1.0f;

            inputProfile.jumpInput = KeyCode.Joystick1Button0.ToString();
            inputProfile.dashInput = KeyCode.Joystick1Button2.ToString();
            inputProfile.lockDirection = KeyCode.Joystick1Button1.ToString();
            inputProfile.interactInput = KeyCode.Joystick1Button3.ToString();
            inputProfile.attackInput = KeyCode.Joystick1Button5.ToString();
            inputProfile.gamepad_actionBarInitializeInput = KeyCode.Joystick1Button4.ToString();

            inputProfile.actionBarInput_0 = KeyCode.Joystick1Button2.ToString();
            inputProfile.actionBarInput_1 = KeyCode.Joystick1Button3.ToString();
            inputProfile.actionBarInput_2 = KeyCode.Joystick1Button0.ToString();
            inputProfile.actionBarInput_3 = KeyCode.Joystick1Button1.ToString();

            // Enum.TryParse also accepts numeric strings, so on load these entries become KeyCode
            // values by number rather than by name.
            inputProfile.healthPotionInput = (1).ToString();
            inputProfile.manaPotionInput = (-1).ToString();

            inputProfile.statMenuInput = KeyCode.Joystick1Button6.ToString();
            inputProfile.disconnectInput = KeyCode.F2.ToString();

            inputProfile.enterChatInput = KeyCode.Return.ToString();
            inputProfile.hideChatInput = KeyCode.N.ToString();
            inputProfile.scaleChatInput = KeyCode.B.ToString();
        }

        if (axisType == AnalogAxisType.Axis_Playstation)
        {
            inputProfile.axisType = AnalogAxisType.Axis_Playstation;
            inputProfile.altAxisSensitivity = 1.0f;

            inputProfile.jumpInput = KeyCode.Joystick1Button1.ToString();
            inputProfile.dashInput = KeyCode.Joystick1Button2.ToString();
            inputProfile.lockDirection = KeyCode.Joystick1Button5.ToString();
            inputProfile.interactInput = KeyCode.Joystick1Button3.ToString();
            inputProfile.attackInput = KeyCode.Joystick1Button2.ToString();
            inputProfile.gamepad_actionBarInitializeInput = KeyCode.Joystick1Button4.ToString();

            inputProfile.actionBarInput_0 = KeyCode.Joystick1Button0.ToString();
            inputProfile.actionBarInput_1 = KeyCode.Joystick1Button3.ToString();
            inputProfile.actionBarInput_2 = KeyCode.Joystick1Button1.ToString();
            inputProfile.actionBarInput_3 = KeyCode.Joystick1Button2.ToString();

            inputProfile.healthPotionInput = (1).ToString();
            inputProfile.manaPotionInput = (-1).ToString();

            inputProfile.statMenuInput = KeyCode.Joystick1Button8.ToString();
            inputProfile.disconnectInput = KeyCode.F2.ToString();

            inputProfile.enterChatInput = KeyCode.Return.ToString();
            inputProfile.hideChatInput = KeyCode.N.ToString();
            inputProfile.scaleChatInput = KeyCode.B.ToString();
        }

        // Saving and then loading is what updates the KeyCode fields, since in this class they are
        // set only from the parsed profile.
        SaveInputData();
        LoadInputData();
    }

    /// <summary>
    /// Recreates the folder if it is missing, then overwrites the file with the current profile as
    /// serialized by JsonUtility.
    /// </summary>
    public void SaveInputData()
    {
        if (!Directory.Exists(dataPath))
        {
            Directory.CreateDirectory(dataPath);
        }

        string data = JsonUtility.ToJson(inputProfile);
        File.WriteAllText(dataPath + "/inputProfile.json", data);
    }

    public void LoadInputData()
    {
        if (!Directory.Exists(dataPath) || !File.Exists(dataPath + "/inputProfile.json"))
        {
            // With no file the method returns early, and every field keeps its current value.
            return;
        }
        else
        {
            var data = File.ReadAllText(dataPath + "/inputProfile.json");
            // JsonUtility builds a new ControlInputProfile object, which replaces the previous
            // one.
            inputProfile = JsonUtility.FromJson<ControlInputProfile>(data);

            // Only axisType and the sensitivity are copied as plain values; every binding below
            // goes through Get_KeyCode.
            axisType = inputProfile.axisType;
            altAxis_Sensitivity = inputProfile.altAxisSensitivity;

            forward = Get_KeyCode(inputProfile.forwardInput);
            backward = Get_KeyCode(inputProfile.backwardInput);
            left = Get_KeyCode(inputProfile.leftInput);
            right = Get_KeyCode(inputProfile.rightInput);
            jump = Get_KeyCode(inputProfile.jumpInput);
            dash = Get_KeyCode(inputProfile.dashInput);
            lockDirection = Get_KeyCode(inputProfile.lockDirection);
            interact = Get_KeyCode(inputProfile.interactInput);
            attack = Get_KeyCode(inputProfile.attackInput);
            actionBar_0 = Get_KeyCode(inputProfile.actionBarInput_0);
            actionBar_1 = Get_KeyCode(inputProfile.actionBarInput_1);
            actionBar_2 = Get_KeyCode(inputProfile.actionBarInput_2);
            actionBar_3 = Get_KeyCode(inputProfile.actionBarInput_3);
            actionBar_4 = Get_KeyCode(inputProfile.actionBarInput_4);
            actionBar_5 = Get_KeyCode(inputProfile.actionBarInput_5);
            gamepad_InitActionbar = Get_KeyCode(inputProfile.gamepad_actionBarInitializeInput);
            healthPotion = Get_KeyCode(inputProfile.healthPotionInput);
            manaPotion = Get_KeyCode(inputProfile.manaPotionInput);
            statMenu = Get_KeyCode(inputProfile.statMenuInput);
            disconnect = Get_KeyCode(inputProfile.disconnectInput);
            enterChat = Get_KeyCode(inputProfile.enterChatInput);
            hideChatbox = Get_KeyCode(inputProfile.hideChatInput);
            scaleChatbox = Get_KeyCode(inputProfile.scaleChatInput);
        }
    }

    /// <summary>
    /// Parses a KeyCode name such as "Space" or "Mouse0". Null, empty or unknown text yields
    /// KeyCode.None, so a bad entry turns that binding off instead of throwing.
    /// </summary>
    KeyCode Get_KeyCode(string _input) => System.Enum.TryParse(_input, out KeyCode _key) ? _key : KeyCode.None;
    /// <summary>
    /// Casts the integer to AnalogAxisType with no range check and applies that preset. The preset
    /// reloads the profile, so axisType ends as whatever the profile stores after the reload.
    /// </summary>
    public void ChangeAxisType(int type)
    {
        axisType = (AnalogAxisType)type;
        InputProfile_SetDefaults((AnalogAxisType)type);
    }

    /// <summary>
    /// Refreshes the public input values once per frame. The keyboard branch keeps state between
    /// frames, while the gamepad branch overwrites both movement axes every frame.
    /// </summary>
    private void Update()
    {
        // Later checks win: holding forward and backward together gives -1, and holding left and
        // right gives 1. A release sets the axis to 0 for that frame even if the opposite key is
        // still held, and the next frame's GetKey restores it.
        if (axisType == AnalogAxisType.Axis_Mouse) // [Mouse Input]
        {
            if (Input.GetKey(this.forward))
            {
                vert_input = 1.0f;
            }

            if (Input.GetKey(this.backward))
            {
                vert_input = -1.0f;
            }

            if (Input.GetKey(this.left))
            {
                horiz_input = -1.0f;
            }

            if (Input.GetKey(this.right))
            {
                horiz_input = 1.0f;
            }

            if (Input.GetKeyUp(this.forward))
            {
                vert_input = 0.0f;
            }

            if (Input.GetKeyUp(this.backward))
            {
                vert_input = 0.0f;
            }

            if (Input.GetKeyUp(this.left))
            {
                horiz_input = 0.0f;
            }

            if (Input.GetKeyUp(this.right))
            {
                horiz_input = 0.0f;
            }

            // Gamepad action bar mode is forced off while on mouse input.
            isGamePad_Actionbar = false;
        }

        else // [Non-Mouse Input]
        {
            // These are read fresh every frame, so this branch needs none of the release handling
            // that the key branch uses.
            horiz_input = Input.GetAxisRaw("Horizontal");
            vert_input = Input.GetAxisRaw("Vertical");

            // Action bar mode lasts only while its button is held.
            isGamePad_Actionbar = Input.GetKey(this.gamepad_InitActionbar);
        }

        // Look input comes from axes named per controller type. Those names must exist in the
        // project's Input Manager settings, or Unity throws when reading them.
        switch (axisType)
        {
            case AnalogAxisType.Axis_Mouse:
                // Mouse deltas are scaled by the sensitivity. The d-pad and trigger fields are not
                // written in this case or in Axis_Misc, so they keep their last values.
                altHoriz_input = Input.GetAxisRaw("Mouse X") * altAxis_Sensitivity;
                altVert_input = Input.GetAxisRaw("Mouse Y") * altAxis_Sensitivity;
                break;

            case AnalogAxisType.Axis_Xbox:
                // Sticks use the smoothed GetAxis while the d-pad and triggers use GetAxisRaw, so
                // only look input eases in and out.
                altHoriz_input = Input.GetAxis("Xbox_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Xbox_AxisY") * altAxis_Sensitivity;
                dPadHoriz_input = Input.GetAxisRaw("Xbox_DpadX");
                dPadVert_input = Input.GetAxisRaw("Xbox_DpadY");
                analogTriggerL_input = Input.GetAxisRaw("Xbox_LTrigger");
                analogTriggerR_input = Input.GetAxisRaw("Xbox_RTrigger");
                break;

            case AnalogAxisType.Axis_Playstation:
                altHoriz_input = Input.GetAxis("Playstation_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Playstation_AxisY") * altAxis_Sensitivity;
                dPadHoriz_input = Input.GetAxisRaw("Playstation_DpadX");
                dPadVert_input = Input.GetAxisRaw("Playstation_DpadY");
                analogTriggerL_input = Input.GetAxisRaw("Playstation_LTrigger");
                analogTriggerR_input = Input.GetAxisRaw("Playstation_RTrigger");
                break;
                
            case AnalogAxisType.Axis_Misc:
                altHoriz_input = Input.GetAxis("Misc_AxisX") * altAxis_Sensitivity;
                altVert_input = Input.GetAxis("Misc_AxisY") * altAxis_Sensitivity;
                break;
        }
    }
}
