/*
 * Animates a floating number. On enable it resets the inner container, gives the child LerpScale a
 * pop size and picks a spin direction. Each frame it loops the container around for a short time,
 * drifts it upward and eases the whole object toward a point 0.85 above _setFollowObject. After
 * _sineRotationTimer seconds an Invoke sets _disableSineRotation, and from then on Update sets the
 * LerpScale target to zero width on every frame.
 */
using UnityEngine;
using TMPro;

public class FloatingValue : MonoBehaviour
{
    [SerializeField] float _sineRotationRadius = 2.5f;
    [SerializeField] float _sineRotationTimer = .85f;
    /// <summary>
    /// Used as a countdown in seconds: it starts at _sineRotationSpeed and shrinks by the frame
    /// time, and the circular motion stops when it reaches zero.
    /// </summary>
    float _currentSineRotationSpeed;
    [SerializeField] float _sineRotationSpeed = .95f;
    [SerializeField] Transform _setNumberContainer = null;
    public Transform _setFollowObject = null;


    bool _disableSineRotation = false;
    void Disable_SineRotation() => _disableSineRotation = true;



    [Header("Float Value Gradients")]
    public TMP_ColorGradient[] _floatGradients = new TMP_ColorGradient[3];


    void OnEnable()
    {
        _setNumberContainer.transform.localPosition = Vector3.one;
        _disableSineRotation = false;
        _currentSineRotationSpeed = _sineRotationSpeed;
        Invoke("Disable_SineRotation", _sineRotationTimer);
        GetComponentInChildren<LerpScale>().setScale = Vector3.one * 3.5f;

        // Random.Range with ints leaves out the upper bound, so this yields -1 or 0. A -1 flips
        // the radius sign and reverses the loop, and because the field itself is changed, each
        // re-enable can flip it again.
        int _chance = Random.Range(-1, 1);

        if (_chance < 0)
        {
            _sineRotationRadius *= -1;
        }
        else
        {
            _sineRotationRadius *= 1;
        }
    }




    void Update()
    {
        HandleSineRotation();

        if (_disableSineRotation)
        {
            GetComponentInChildren<LerpScale>().setScale = new Vector3(0, 12.5f, 12.5f);
        }


        _setNumberContainer.Translate(Time.deltaTime * (8.5f * Vector3.up), Space.Self);


        if (!_setFollowObject)
            return;



        Vector3 a = _setFollowObject.position;

        a.y = _setFollowObject.position.y + .85f;

        // A factor of 7.95 × deltaTime closes about 13% of the gap per frame at 60 fps.
        transform.position = Vector3.Lerp(transform.position, a, Time.deltaTime * 7.95f);
    }

    void HandleSineRotation()
    {
        if (_currentSineRotationSpeed > 0f)
        {
            _currentSineRotationSpeed -= Time.deltaTime;
        }
        else
        {
            return;
        }




        // The circle offset is added to the current position instead of replacing it, so the
        // container moves along a drifting loop rather than a fixed circle.
        _setNumberContainer.transform.localPosition = new Vector3(
            _sineRotationRadius * Mathf.Cos(Time.time * _sineRotationSpeed) + _setNumberContainer.transform.localPosition.x,
            _sineRotationRadius * Mathf.Sin(Time.time * _sineRotationSpeed) + _setNumberContainer.transform.localPosition.y,
            _setNumberContainer.transform.localPosition.z
        );
    }
}
