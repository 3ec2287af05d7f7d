/*
 * Animates one UI element between an enabled and a disabled state, chosen by the public isEnabled
 * flag, using its anchored position, its scale or a CanvasGroup's alpha. Start snaps straight to
 * the current state's target, and LateUpdate then eases toward whichever target isEnabled selects,
 * so other scripts only need to flip the flag.
 */
using UnityEngine;

public class MenuElement : MonoBehaviour
{
    public bool isEnabled;
    RectTransform menuRect = null;

    /// <summary>
    /// Index 0 is the enabled target and index 1 the disabled one, read as a position or a scale
    /// depending on lerpType.
    /// </summary>
    [SerializeField] Vector2[] rectValue = new Vector2[2];

    enum LerpType { Positional, Scale, Fade}

    /// <summary>
    /// Lerp factor per second: at 10 and 60 FPS each frame covers about 17% of the remaining gap, a
    /// factor of 1 or more snaps in one frame because Lerp clamps, and 0 leaves the element still.
    /// </summary>
    [SerializeField] float lerpSpeed = 0;

    [SerializeField] CanvasGroup _canvasGroup = null;
    [SerializeField] LerpType lerpType = LerpType.Positional;
    
    public void EnableElement(bool isTrue)
    {
        this.isEnabled = isTrue;
    }

    void Start()
    {
        menuRect = GetComponent<RectTransform>();

        switch (this.lerpType)
        {
            case LerpType.Positional:

            if (isEnabled == true)
            {
                menuRect.anchoredPosition = rectValue[0];
            }

            else
            {
                menuRect.anchoredPosition = rectValue[1];
            }

            break;

            case LerpType.Scale:

            if (isEnabled == true)
            {
                // Vector2 widens to a Vector3 with z set to 0, so only x and y of the scale come
                // from rectValue.
                menuRect.localScale = rectValue[0];
            }

            else
            {
                menuRect.localScale = rectValue[1];
            }

            break;

            case LerpType.Fade:

            if (isEnabled == true)
            {
                _canvasGroup.alpha = 1;
            }

            else
            {
                _canvasGroup.alpha = 0;
            }

            break;

            default:
            break;
        }
    }

    void LateUpdate()
    {
        switch (this.lerpType)
        {
            case LerpType.Positional:

                if (isEnabled == true)
                {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[0], lerpSpeed * Time.deltaTime);        
                }

                else
                {
                    menuRect.anchoredPosition = Vector2.Lerp(menuRect.anchoredPosition, rectValue[1], lerpSpeed * Time.deltaTime);
                }
            
            break;


            case LerpType.Scale:

                if (isEnabled == true)
                {
                    menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[0], lerpSpeed * Time.deltaTime);        
                }

                else
                {
                    menuRect.localScale = Vector2.Lerp(menuRect.localScale, rectValue[1], lerpSpeed * Time.deltaTime);
                }
            
            break;

            case LerpType.Fade:

                if (isEnabled == true)
                {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 1, lerpSpeed * Time.deltaTime);        
                }

                else
                {
                    _canvasGroup.alpha = Mathf.Lerp(_canvasGroup.alpha, 0, lerpSpeed * Time.deltaTime);
                }

            break;
        }
    }
}
