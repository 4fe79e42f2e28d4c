/*
 * Makes a set of UI graphics blink by flipping their enabled flag on a fixed interval. Setting
 * IsBlinking to true schedules the first flip one blinkDelay ahead. FixedUpdate then flips every
 * graphic and schedules the next flip. Setting IsBlinking to false forces all graphics back on.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlinkUI : MonoBehaviour
{
    [SerializeField]
    private float blinkDelay = 0.5f;
    [SerializeField]
    private MaskableGraphic[] blinkingUiComponents;
    private bool isBlinking;
    private float nextToggleTime;

    public bool IsBlinking
    {
        get { return isBlinking; }
        set
        {
            isBlinking = value;
            if (isBlinking)
            {
                nextToggleTime = Time.time + blinkDelay;
            }
            else
            {
                // Switching off re-enables every graphic, so none is left hidden halfway through a
                // blink.
                foreach (var uiComp in blinkingUiComponents)
                {
                    uiComp.enabled = true;
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        if (blinkingUiComponents.Length < 1)
        {
            Debug.LogError("Не указан компонент, который должен мигать");
        }
    }
	
    void FixedUpdate()
    {
        if (isBlinking && nextToggleTime < Time.time)
        {
            foreach (var uiComp in blinkingUiComponents)
            {
                uiComp.enabled = !uiComp.enabled;
            }
            nextToggleTime = Time.time + blinkDelay;
        }
    }
}
