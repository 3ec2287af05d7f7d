/*
 * Shows a single error message on a canvas group, holds it at full opacity for
 * _errorPromptStayTime, then fades it out frame by frame. Init_ErrorPrompt replaces any message
 * already showing and restarts the timer, and the prompt is also hidden on any frame where the
 * network manager reports the network as inactive. The static current is set in Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ErrorPromptTextManager : MonoBehaviour
{
    [Header("Error Prompt UI Params")]
    [SerializeField] private CanvasGroup errorPromptGroup = null;
    [SerializeField] private Text errorPromptText = null;
    [SerializeField] float errorPromptFadeTime = 0.85f;
    [SerializeField] float _errorPromptStayTime = 1.0f;

    private bool isFadingPrompt = false;


    public static ErrorPromptTextManager current;





    void Start()
    {
        errorPromptGroup.alpha = 0;
        current = this;
    }




    public void Init_ErrorPrompt(string text)
    {
        errorPromptText.text = text;
        errorPromptGroup.alpha = 1;
        isFadingPrompt = false;

        // Stopping the earlier coroutines keeps an older timer from starting the fade too early on
        // the new message.
        StopAllCoroutines();
        StartCoroutine(TextDisplayTime());
    }




    void Update()
    {
        if (isFadingPrompt)
        {
            // Each frame this removes a share of the remaining alpha, about 0.85 × 0.016 ≈ 1.4% at
            // 60 fps, so the fade slows as it goes and only approaches zero.
            errorPromptGroup.alpha = Mathf.Lerp(errorPromptGroup.alpha, 0f, errorPromptFadeTime * Time.deltaTime);
        }


        // fade error when network falls
        if (!AtlyssNetworkManager._current.isNetworkActive)
        {
            errorPromptGroup.alpha = 0;
        }
    }


    IEnumerator TextDisplayTime()
    {
        yield return new WaitForSeconds(_errorPromptStayTime);
        isFadingPrompt = true;
    }
}
