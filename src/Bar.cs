using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shop bar: the stat as a filled share of its range, how far upgrades can take it, and the
/// upgrade's price and button.
/// </summary>
public class Bar : MonoBehaviour
{
    [SerializeField] Image valueFill;
    [SerializeField] Image upgradeFill;
    [SerializeField] Text priceText;
    [SerializeField] GameObject buyButton;

    float min;
    float max = 1;

    public float Value
    {
        set { valueFill.fillAmount = Share(value); }
    }

    public int Price
    {
        set { priceText.text = value.ToString(); }
    }

    public void SetBarRange(float min, float max, float upgradeMax)
    {
        this.min = min;
        this.max = max;
        upgradeFill.fillAmount = Share(upgradeMax);
    }

    public void ShowBuyButton(bool show)
    {
        buyButton.SetActive(show);
    }

    float Share(float value)
    {
        return (value - min) / (max - min);
    }
}
