/*
 * Runs the loading screen: a fade into a separate render camera with particle effects and a
 * physics cursor the player can push with movement input. Init_LoadScreen fades in, swaps to the
 * effects after 0.45 s and hands over the cursor after 1.25 s. Disable_LoadScreen stops everything
 * and leaves a full fade that drains away. The static _current points at the last instance to
 * wake.
 */
using UnityEngine;

public class LoadSceneManager : MonoBehaviour
{
    [Header("Load Scene Management")]
    [SerializeField] private Camera _renderLoadSceneCamera = null;
    [SerializeField] private GameObject _loadConeEffectObject = null;
    [SerializeField] private ParticleSystem _loadSwirlEffect;
    [SerializeField] private ParticleSystem _loadIcoEffect;
    [SerializeField] private ParticleSystem _loadCursorEffect;
    [SerializeField] private Rigidbody _loadCursorRb;
    [SerializeField] private float _loadCursorSpeed = 35.65f;

    [Header("Fade In / Out")]
    public bool _isLoadingScreen = false;
    [SerializeField] private CanvasGroup _fadeGroup = null;
    private bool _fadeIn;

    [SerializeField] private AudioSource _aSrc = null;
    private bool _canControlCursor = false;

    public static LoadSceneManager _current { get; private set; }

    private void Awake()
    {
        _current = this;

        _fadeGroup.alpha = 0f;
        // Ends with alpha 1, so each scene starts with a fade that clears at 3.65 per second.
        Disable_LoadScreen();
    }

    private void Update()
    {
        // With no active network client the loading state is forced off.
        if(!Mirror.NetworkClient.active)
        {
            _isLoadingScreen = false;
            _loadConeEffectObject.SetActive(false);
        }

        Handle_FadeEffect();
    }

    private void FixedUpdate()
    {
        if (_isLoadingScreen)
        {
            if (_canControlCursor)
            {
                Vector3 push = new Vector3(InputControlManager.current.horiz_input, InputControlManager.current.vert_input, 0f) * _loadCursorSpeed;
                _loadCursorRb.AddForce(push);
                // In FixedUpdate Time.deltaTime is the fixed step, so these volume ramps advance
                // per physics step.
                _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0.65f, 1.5f * Time.deltaTime);
            }
            _loadConeEffectObject.SetActive(true);
        }
        else
        {
            // Outside loading the cursor is parked, stopped and made kinematic, so it starts from
            // the same point next time.
            _loadCursorRb.position = new Vector3(0, 0, 8.75f);
            _loadCursorRb.velocity = Vector3.zero;
            _aSrc.volume = Mathf.Lerp(_aSrc.volume, 0f, 3.5f * Time.deltaTime);
            _loadConeEffectObject.SetActive(false);
        }
        _loadCursorRb.isKinematic = !_isLoadingScreen;
    }

    private void Handle_FadeEffect()
    {
        if(_isLoadingScreen == false) 
        { 
            _fadeGroup.alpha -= 3.65f * Time.deltaTime; 
        }

        if (_fadeIn == true)
        {
            _fadeGroup.alpha += 3.65f * Time.deltaTime;
        }
    }

    public void Init_LoadScreen()
    {
        _fadeIn = true;
        _fadeGroup.alpha = 0f;
        _isLoadingScreen = true;

        Invoke("LoadScreen_Effect", 0.45f);
        Invoke("AllowCursorMove", 1.25f);
    }
    private void LoadScreen_Effect()
    {
        _fadeIn = false;
        // Ends the fade-in at 0 while _isLoadingScreen stays true, so it stays at 0 until the load
        // screen is disabled.
        _fadeGroup.alpha = 0f;

        _renderLoadSceneCamera.enabled = true;
        _loadSwirlEffect.Play();
        _loadCursorEffect.Play();
        _loadIcoEffect.Play();
        GetComponent<Animator>().CrossFade("_animCtrl_loadScreenInit", 0f, 0);
        _loadCursorRb.velocity = Vector3.zero;
    }

    void AllowCursorMove() => _canControlCursor = true;

    public void Disable_LoadScreen()
    {
        // Cancels the pending effect and cursor hand-over, so a load that ends early doesn't start
        // them afterwards.
        CancelInvoke();
        _loadSwirlEffect.Stop();
        _loadCursorEffect.Stop();
        _loadIcoEffect.Stop();
        _renderLoadSceneCamera.enabled = false;
        _isLoadingScreen = false;
        _canControlCursor = false;

        _fadeGroup.alpha = 1f;
    }
}
