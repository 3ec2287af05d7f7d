/*
 * Runs the owning player's lexicon: the R key opens and closes a window showing the latest lexicon
 * text. Apply_LexiconInfo replaces that text and briefly enlarges an icon, with a chat note and a
 * bell sound. Handle_LexiconControl runs each frame and hides the icon or closes the window while
 * the player is buffering, chatting or in other UI. Remote players' icons are hidden in Update.
 */
using UnityEngine;
using UnityEngine.UI;
using Mirror;

public class PlayerLexicon : NetworkBehaviour
{
    Player _mainPlayer;
    PlayerSound _pSound;
    ChatBehaviour _chatBehaviour;

    [Header("Player Lexicon")]
    [SerializeField] Text _lexiconTextField = null;
    [SerializeField] GameObject _lexiconWindowObject = null;

    [SerializeField] GameObject _lexiconIcoObject = null;

    /// <summary>
    /// This is the text shown in the window, and it is reset to this default while the player is
    /// buffering.
    /// </summary>
    string _lexiconHeldString = "Universal Lexicon";

    void Awake()
    {
        // The window starts hidden on every player instance.
        _lexiconWindowObject.SetActive(false);
        _mainPlayer = GetComponent<Player>();
        _pSound = GetComponent<PlayerSound>();
        _chatBehaviour = GetComponent<ChatBehaviour>();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isLocalPlayer)
        {
            _lexiconIcoObject.SetActive(false);
        }

        Handle_LexiconControl();
    }

    [ClientCallback]
    void Handle_LexiconControl()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (isLocalPlayer)
        {
            // While buffering, any received lexicon text is dropped back to the default.
            if  (_mainPlayer._bufferingStatus == true)
            {
                _lexiconHeldString = "Universal Lexicon";
                _lexiconIcoObject.SetActive(false);

            } else
            {
                // Entering other UI closes an open lexicon window, which also plays its close
                // sound.
                if (_lexiconWindowObject.activeInHierarchy == true && _mainPlayer._inUI == true)
                {
                    Close_Lexicon();
                }

                if (_mainPlayer._inChat == true)
                {
                    _lexiconIcoObject.SetActive(false);

                } else
                {
                    if (_mainPlayer._inUI == false)
                    {
                        // The text field is refreshed each frame, so a new string shows even while
                        // the window is already open.
                        _lexiconTextField.text = _lexiconHeldString;

                        if (Input.GetKeyDown(KeyCode.R))
                        {
                            if (_lexiconWindowObject.activeInHierarchy == false)
                            {
                                Open_Lexicon();

                            } else
                            {
                                Close_Lexicon();
                            }
                        }
                    }
                }
            }
        }
    }

    [ClientCallback]
    public void Open_Lexicon()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        // The pitch varies slightly on each play, between about 0.985 and 1.099.
        _pSound._aSrcLexicon.pitch = UnityEngine.Random.Range(0.985364f, 1.09853f);
        _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconOpen, 0.45f);
        _lexiconWindowObject.SetActive(true);
    }

    [ClientCallback]
    public void Close_Lexicon()
    {
        if (!NetworkClient.active)
        {
            return;
        }

        _pSound._aSrcLexicon.pitch = UnityEngine.Random.Range(0.985364f, 1.09853f);
        _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconClose, 0.45f);
        _lexiconWindowObject.SetActive(false);
    }

    //This grants access to someone who has the Lexicon, based from discovery sequences
    [ClientCallback]
    public void Apply_LexiconInfo(string _stringInfo)
    {
        if (!NetworkClient.active)
        {
            return;
        }

        if (isLocalPlayer)
        {
            _lexiconHeldString = _stringInfo;

            _lexiconIcoObject.SetActive(true);
            _lexiconIcoObject.GetComponent<LerpScale>().setScale = Vector3.one * 3.5f;
            _chatBehaviour.Init_GameLogicMessage("Your lexicon glows... Press (R) to read.");
            _pSound._aSrcLexicon.pitch = UnityEngine.Random.Range(0.985364f, 1.09853f);
            _pSound._aSrcLexicon.PlayOneShot(_pSound._lexiconBell, 0.45f);

            // Restarting the timer keeps the icon enlarged for 1.25 s after the latest call, at
            // which point ResetLexiconIcon sets its setScale to zero.
            if (IsInvoking("ResetLexiconIcon"))
            {
                CancelInvoke("ResetLexiconIcon");
            }
            Invoke("ResetLexiconIcon", 1.25f);
        }
    }

    void ResetLexiconIcon()
    {
        _lexiconIcoObject.GetComponent<LerpScale>().setScale = Vector3.zero;
    }
}
