/*
 * Shows lexicon text to the local player when a player trigger collider enters the sphere, with a
 * 1.25 s cooldown between entries and an optional once-only limit.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class LexiconTrigger : MonoBehaviour
{
    [TextArea(4, 10)]
    [SerializeField] private string _lexiconInfo = "There is nothing of interest here.";

    [SerializeField] private bool _onlyTriggerOnce = false;
    private readonly float _triggerBuffer = 1.25f;
    private bool _wasTriggered;
    private float _currentBuffer;

    void Awake()
    {
        GetComponent<SphereCollider>().isTrigger = true;
        gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    private void Update()
    {
        // Counts the cooldown down and stops at exactly 0.
        if(_currentBuffer > 0)
        {
            _currentBuffer -= Time.deltaTime;
        }
        if(_currentBuffer < 0)
        {
            _currentBuffer = 0;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(_currentBuffer > 0) { return; }

        if (_wasTriggered == true)
        {
            if (_onlyTriggerOnce == true)
            {
                return;
            }
        }

        if (other.gameObject.layer == LayerMask.NameToLayer("Player_TriggerCollider"))
        {
            PlayerLexicon _pLexicon = other.gameObject.GetComponentInParent<PlayerLexicon>();
            // Any player's entry starts the cooldown and uses up a once-only trigger, but only the
            // local player's lexicon receives the text.
            if (_pLexicon.isLocalPlayer)
            {
                _pLexicon.Apply_LexiconInfo(_lexiconInfo);
            }
            _wasTriggered = true;
            _currentBuffer = _triggerBuffer;
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "_lexiconIco", false);
    }
}
