/*
 * Shows the death prompt for the local player after a delay and lets them recall to the hub. While
 * the player is dead, a buffer counts down from _deathPromptOpenBuffer, and once it reaches zero
 * the prompt opens and its release button becomes clickable. Init_ReleaseSoul sends the recall
 * command, restarts the buffer and keeps the prompt closed until the player is no longer dead, at
 * which point all state resets.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathPromptManager : MonoBehaviour
{
    [Header("Death Prompt UI")]
    [SerializeField] MenuElement _deathPromptElement = null;
    [SerializeField] float _deathPromptOpenBuffer = 1.25f;
    [SerializeField] Button _releaseSoulButton = null;

    float _currentPromptBuffer = 0;
    bool _requestedRecall = false;


    void Update()
    {
        if (!Player._mainPlayer)
        {
            _currentPromptBuffer = _deathPromptOpenBuffer;
            _requestedRecall = false;

            _releaseSoulButton.interactable = false;
            return;
        }


        if (Player._mainPlayer._currentPlayerCondition == PlayerCondition.Dead)
        {
            Handle_DeathPromptWindow();
        }
        else
        {
            _requestedRecall = false;

            _deathPromptElement.isEnabled = false;
            _releaseSoulButton.interactable = false;
            _currentPromptBuffer = _deathPromptOpenBuffer;
        }
    }


    void Handle_DeathPromptWindow()
    {
        // With a buffer of 1.25, the prompt opens about 1.25 seconds after death; the value can
        // end slightly below zero, which still counts as elapsed.
        if (_currentPromptBuffer > 0)
        {
            _currentPromptBuffer -= Time.deltaTime;
        }


        // After a recall request the prompt stays closed, but the button becomes clickable again
        // once the restarted buffer runs out.
        _deathPromptElement.isEnabled = _currentPromptBuffer <= 0 && !_requestedRecall;
        _releaseSoulButton.interactable = _currentPromptBuffer <= 0;
    }

    public void Init_ReleaseSoul()
    {
        Player._mainPlayer.Cmd_Recall_ToHubMap();
        _currentPromptBuffer = _deathPromptOpenBuffer;
        _requestedRecall = true;
    }
}
