/*
 * Moves this object each frame toward one of a list of waypoint transforms, at constant speed or
 * with an easing lerp, and optionally rotates it too. Waypoints come from the inspector list and,
 * by default, every child transform, detached at load. Apply_PositionIndex and Next_PositionIndex
 * pick the target and start the move audio. On arrival the loop stops, the end clip plays and the
 * linked InteractTrigger is switched off so it can be used again.
 */
using System.Collections.Generic;
using UnityEngine;

public class LerpPosition : MonoBehaviour
{
    [Header("Lerp Transform")]
    [SerializeField] private float _lerpSpeed = 12.65f;
    [SerializeField] private int _startingIndex = 0;
    [SerializeField] private List<Transform> _positionIndex = new List<Transform>(0);
    [SerializeField] private bool _isSmoothLerp = false;
    [SerializeField] private bool _collectChildPoints = true;
    [SerializeField] private bool _lerpRotation = false;

    [Header("Audio")]
    [SerializeField] private AudioClip _beginMove;
    [SerializeField] private AudioClip _moveLoop;
    [SerializeField] private AudioClip _endMove;

    [Header("Trigger Relation")]
    [SerializeField] private InteractTrigger _interactTrigger = null;
    private bool _isMoving;

    private AudioSource _aSrc = null;
    private int _currentIndex;
    public int _CurrentIndex 
    { 
        get { return _currentIndex; }
        set 
        {
            if(value <= 0)
            {
                value = 0;
            }
            // Out-of-range values fall back to 0 instead of clamping, so Next_PositionIndex wraps:
            // with 3 points, index 2 plus one becomes 0.
            if(value > _positionIndex.Count - 1)
            {
                value = 0;
            }

            _currentIndex = value;
        }
    }

    private void Awake()
    {
        Init_ExtractPositionIndex();

        _aSrc = GetComponent<AudioSource>();
        // An AudioSource is added only when none exists and at least one clip is assigned.
        if (!_aSrc && (!(!_beginMove && !_moveLoop) || _endMove))
        {
            _aSrc = gameObject.AddComponent<AudioSource>();
        }

        if (_aSrc)
        {
            _aSrc.clip = _moveLoop;
            _aSrc.loop = true;
            _aSrc.volume = 0.45f;
            _aSrc.spatialBlend = 1f;
            _aSrc.rolloffMode = AudioRolloffMode.Linear;
            _aSrc.maxDistance = 65f;
            _aSrc.dopplerLevel = 0f;
            _aSrc.playOnAwake = false;

            _aSrc.Stop();
        }
    }

    private void Init_ExtractPositionIndex()
    {
        if (_collectChildPoints == false) { _CurrentIndex = _startingIndex; return; }

        // GetComponentsInChildren includes this transform, so it is skipped; children are appended
        // after any inspector points, in hierarchy order.
        Transform[] _transformIndex = GetComponentsInChildren<Transform>();
        for(int i = 0; i < _transformIndex.Length; i++)
        {
            if(_transformIndex[i] != transform)
            {
                _positionIndex.Add(_transformIndex[i]);
            }
        }

        // Unparenting keeps the points fixed in the world while this object moves toward them.
        for (int i = 0; i < _positionIndex.Count; i++)
        {
            _positionIndex[i].SetParent(null);
        }

        _CurrentIndex = _startingIndex;
    }
    public void Apply_PositionIndex(int _index)
    {
        if(_index == _currentIndex)
        {
            return;
        }
        if (_isMoving == true)
        {
            return;
        }
        _CurrentIndex = _index;

        // _isMoving is set only when an AudioSource exists; without one the object still moves,
        // but retargeting is never blocked and ResetMove never runs.
        if (_aSrc)
        {
            _aSrc.PlayOneShot(_beginMove, 0.45f);
            _aSrc.Play();
            _isMoving = true;
        }
    }

    public void Next_PositionIndex()
    {
        if(_isMoving == true)
        {
            return;
        }
        _CurrentIndex++;

        if (_aSrc)
        {
            _aSrc.PlayOneShot(_beginMove, 0.45f);
            _aSrc.Play();
            _isMoving = true;
        }
    }

    public void Set_LerpSpeed(float _speed) => _lerpSpeed = _speed;

    private void Update() => Handle_LerpToPosition();
    /// <summary>
    /// Needs at least one point, since the current one is read every frame.
    /// </summary>
    void Handle_LerpToPosition()
    {
        if (_isSmoothLerp == false)
        {
            // MoveTowards covers _lerpSpeed units per second, and the same value is used as
            // degrees per second for rotation.
            transform.position = Vector3.MoveTowards(transform.position, _positionIndex[_currentIndex].position, _lerpSpeed * Time.deltaTime);
            if (_lerpRotation) transform.rotation = Quaternion.RotateTowards(transform.rotation, _positionIndex[_currentIndex].rotation, _lerpSpeed * Time.deltaTime);
        }
        else
        {
            // Lerp closes _lerpSpeed × deltaTime of the remaining gap each frame, so it slows near
            // the target and never quite arrives; hence the looser 0.12 arrival distance below.
            transform.position = Vector3.Lerp(transform.position, _positionIndex[_currentIndex].position, _lerpSpeed * Time.deltaTime);
            if (_lerpRotation) transform.rotation = Quaternion.Lerp(transform.rotation, _positionIndex[_currentIndex].rotation, _lerpSpeed * Time.deltaTime);
        }

        if(_isMoving == false) { return; }

        float _distApart = Vector3.Distance(transform.position, _positionIndex[_currentIndex].position);

            if (_isSmoothLerp == false)
            {
                if (_distApart <= 0.001f && _isMoving == true)
                {
                    ResetMove();
                }
            }
            else
            {
                if (_distApart <= 0.12f && _isMoving == true)
                {
                    ResetMove();
                }
            }
    }

    void ResetMove()
    {
        // Clearing the synced flag on the server lets the linked trigger be activated again once
        // the move has finished.
        if(_interactTrigger && _interactTrigger.isServer)
        {
            _interactTrigger._triggerEnabled = false;
        }
        _aSrc.Stop();
        _aSrc.PlayOneShot(_endMove, 0.45f);
        _isMoving = false;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        // After Awake the points are detached, so at runtime only this object's cube is drawn.
        Transform[] _transformIndex = GetComponentsInChildren<Transform>();

        for (int i = 0; i < _transformIndex.Length; i++)
        {
            Gizmos.matrix = _transformIndex[i].localToWorldMatrix;
            Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
        }
    }
}
