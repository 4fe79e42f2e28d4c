/*
 * Runs the car shop. Start spawns one hidden preview copy of each taxi prefab, marks which ones
 * are owned and restores their saved upgrade levels from the PlayerPrefs keys "Taxi_i_owned" and
 * "Taxi_i_<param>". Navigation moves currentIndex with wrap-around and redraws the shop panel.
 * Buying and upgrading spend GameManager.Instance.Scores, save the change and hand the chosen taxi
 * to GameController. A purchase, or every third upgrade, starts a timer that Update advances,
 * showing an ad 4.5 unscaled seconds later. Start must run before the other methods, since it
 * creates taxis and owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class Storage : MonoBehaviour
{
    [SerializeField] GameObject[] taxiPrefabs;
    /// <summary>
    /// Preview instances, index-aligned with taxiPrefabs and owned.
    /// </summary>
    GameObject[] taxis;

    [SerializeField] [Header("Cameras")] GameObject mainCamera;
    [SerializeField] GameObject previewCamera;

    [SerializeField] [Header("Shop UI")] Text ScoreText;
    [SerializeField] GameObject buyButton;
    [SerializeField] GameObject playButton;
    [SerializeField] GameObject carPrice;
    [SerializeField] Text taxiName;
    [SerializeField] Bar speedBar;
    [SerializeField] Bar brakeBar;
    [SerializeField] Bar steeringBar;
    [SerializeField] Bar prestigeBar;

    [SerializeField] int maxUpgradeLevel = 7;
    [SerializeField] int maxPrameterValue = 10;

    /// <summary>
    /// Index of the taxi on show, read from "CurrentTaxiIndex" and kept within 0 to taxis.Length-1
    /// by ShowNext and ShowPrevious.
    /// </summary>
    int currentIndex;

    private bool[] owned;
    private int upgradeAds = 0;

    private static Storage instance;

    /// <summary>
    /// Found in the scene on first access and cached; stays null if the scene has no Storage.
    /// </summary>
    public static Storage Instance
    {
        get
        {
            if (instance == null)
            {
                instance = Object.FindObjectOfType<Storage>();
            }
            return instance;
        }
    }

    /// <summary>
    /// gradeCounter counts successful upgrades for AdsCounter, while canShowAds and _time form the
    /// ad delay timer that Update drives.
    /// </summary>
    private int gradeCounter = 0;
    bool canShowAds = false;
    float _time = 0;
    void Start()
    {
        // Taxi 0 is always owned, and writing its key before the loop lets its saved upgrades load
        // like any other taxi's.
        PlayerPrefs.SetInt("Taxi_0_owned", 1);
        Transform previewParent = GameObject.Find("ShopPreview").transform;

        owned = new bool[taxiPrefabs.Length];
        taxis = new GameObject[taxiPrefabs.Length];
        Car tx = null;
        for (int i = 0; i < taxiPrefabs.Length; i++)
        {
            taxis[i] = Instantiate(taxiPrefabs[i], Vector3.zero, Quaternion.identity); // car no upgrade
            // Passing false keeps local values, so each copy sits at the ShopPreview origin.
            taxis[i].transform.SetParent(previewParent, false);
            taxis[i].SetActive(false);
            taxis[i].name = taxiPrefabs[i].name;

            // Only owned taxis take saved levels, while unowned ones keep the levels set on the
            // prefab.
            if (PlayerPrefs.HasKey("Taxi_" + i + "_owned"))
            {
                owned[i] = true;

                tx = taxis[i].GetComponent<Car>();
                tx.speed.level = PlayerPrefs.GetInt("Taxi_" + i + "_speed", 0);
                tx.brake.level = PlayerPrefs.GetInt("Taxi_" + i + "_brake", 0);
                tx.steering.level = PlayerPrefs.GetInt("Taxi_" + i + "_steering", 0);
                tx.prestige.level = PlayerPrefs.GetInt("Taxi_" + i + "_prestige", 0);
            }
            else
            {
                owned[i] = false;
            }

            taxis[i].GetComponent<RCCCarControllerV2>().mobileController = GameManager.Instance.isMobileInput;
        }
        owned[0] = true;

        currentIndex = PlayerPrefs.GetInt("CurrentTaxiIndex", 0);
    }

    void Update()
    {
        if (canShowAds) ADS();
    }

    public GameObject GetTaxiByIndex(int index)
    {
        return taxis[index];
    }

    void ShowPreviewbyIndex(int index)
    {
        // Only the two neighbours are hidden, with wrap-around, because navigation moves one step
        // at a time. For example, with 4 taxis, index 0 hides 3 and 1.
        if (index > 0)
            taxis[index - 1].SetActive(false);
        else
            taxis[taxis.Length - 1].SetActive(false);

        if (index < taxis.Length - 1)
            taxis[index + 1].SetActive(false);
        else
            taxis[0].SetActive(false);

        GameObject go = taxis[index];
        Car car = go.GetComponent<Car>();
        mainCamera.SetActive(false);
        previewCamera.SetActive(true);
        go.SetActive(true);
        bool ownedTaxi = owned[index];
        // An upgrade button appears only for an owned taxi below maxUpgradeLevel.
        speedBar.ShowBuyButton(ownedTaxi && car.speed.level < maxUpgradeLevel);
        // The last argument is the base value plus UpgradeMod for every level up to
        // maxUpgradeLevel. For example, val 3 and UpgradeMod 0.5 with 7 levels gives 6.5.
        speedBar.SetBarRange(0, maxPrameterValue, car.speed.val + car.UpgradeMod * maxUpgradeLevel);
        speedBar.Price = car.speed.upgradePrice;
        speedBar.Value = car.Speed;

        brakeBar.ShowBuyButton(ownedTaxi && car.brake.level < maxUpgradeLevel);
        brakeBar.SetBarRange(0, maxPrameterValue, car.brake.val + car.UpgradeMod * maxUpgradeLevel);
        brakeBar.Price = car.brake.upgradePrice;
        brakeBar.Value = car.Brake;

        steeringBar.ShowBuyButton(ownedTaxi && car.steering.level < maxUpgradeLevel);
        steeringBar.SetBarRange(0, maxPrameterValue, car.steering.val + car.UpgradeMod * maxUpgradeLevel);
        steeringBar.Price = car.steering.upgradePrice;
        steeringBar.Value = car.Steering;

        prestigeBar.ShowBuyButton(ownedTaxi && car.prestige.level < maxUpgradeLevel);
        prestigeBar.SetBarRange(0, maxPrameterValue, car.prestige.val + car.UpgradeMod * maxUpgradeLevel);
        prestigeBar.Price = car.prestige.upgradePrice;
        prestigeBar.Value = car.Prestige;

        playButton.SetActive(ownedTaxi);
        buyButton.SetActive(!ownedTaxi);

        taxiName.text = car.nameInShop;
        ScoreText.text = GameManager.Instance.Scores.ToString();
        // The price label is filled and shown only for a taxi not yet bought.
        if (!ownedTaxi)
        {
            carPrice.transform.Find("Text").GetComponent<Text>().text = car.price.ToString();
        }
        carPrice.SetActive(!ownedTaxi);
    }

    public void ShowPreview()
    {
        ShowPreviewbyIndex(currentIndex);
        // The gameplay taxi model is hidden so that only the preview copy is visible.
        GameController.Instance.EnableTaxiModel(false);
    }

    public void ShowNext()
    {
        currentIndex++;
        // Wraps to the first taxi, so with 3 taxis, index 2 moves to 0.
        if (currentIndex > taxis.Length - 1)
        {
            currentIndex = 0;
        }
        ShowPreviewbyIndex(currentIndex);
    }

    public void ShowPrevious()
    {
        currentIndex--;
        if (currentIndex < 0)
        {
            currentIndex = taxis.Length - 1;
        }
        ShowPreviewbyIndex(currentIndex);
    }

    public void HidePreview()
    {
        mainCamera.SetActive(true);
        previewCamera.SetActive(false);
        taxis[currentIndex].SetActive(false);

        GameController.Instance.EnableTaxiModel(true);
    }

    public void BuyTaxi()
    {
        // The check uses <=, so a score exactly equal to the price is enough.
        if (taxis[currentIndex].GetComponent<Car>().price <= GameManager.Instance.Scores)
        {
            GameManager.Instance.Scores -= taxis[currentIndex].GetComponent<Car>().price;
            owned[currentIndex] = true;
            PlayerPrefs.SetInt("Taxi_" + currentIndex + "_owned", 1);
            ShowPreview();
            GameController.Instance.ChangeTaxi(currentIndex, false);
            GameController.Instance.EnableTaxiModel(false);
            AudioController.Instance.PlayBuyCar();
            // Starts the ad timer, and Update calls ADS until 4.5 seconds have passed.
            canShowAds = true;
            _time = 0f;
        }
        else AudioController.Instance.PlayNotEnougthMoney();
    }

    public void PlayButton()
    {
        GameController.Instance.ChangeTaxi(currentIndex, false);
        GameController.Instance.EnableTaxiModel(true);
    }

    /// <summary>
    /// param must be "speed", "brake", "steering" or "prestige", which also serves as the
    /// PlayerPrefs key suffix; any other value changes nothing.
    /// </summary>
    public void Upgrade(string param)
    {
        bool upgraded = true;
        int price = 0;
        Car car = taxis[currentIndex].GetComponent<Car>();
        switch (param)
        {
            case "speed":
                price = car.speed.upgradePrice;
                // An unaffordable upgrade leaves the level unchanged and charges nothing.
                if (car.speed.upgradePrice > GameManager.Instance.Scores)
                {
                    upgraded = false;
                    break;
                }
                // The level is incremented first and clamped back if it passes the cap. For
                // example, at level 7 with a cap of 7 it becomes 8, returns to 7, and nothing is
                // charged or saved.
                if (++car.speed.level > maxUpgradeLevel)
                {
                    car.speed.level = maxUpgradeLevel;
                    upgraded = false;
                }
                break;
            case "brake":
                price = car.brake.upgradePrice;
                if (car.brake.upgradePrice > GameManager.Instance.Scores)
                {
                    upgraded = false;
                    break;
                }
                if (++car.brake.level > maxUpgradeLevel)
                {
                    car.brake.level = maxUpgradeLevel;
                    upgraded = false;
                }
                break;
            case "steering":
                price = car.steering.upgradePrice;
                if (car.steering.upgradePrice > GameManager.Instance.Scores)
                {
                    upgraded = false;
                    break;
                }
                if (++car.steering.level > maxUpgradeLevel)
                {
                    car.steering.level = maxUpgradeLevel;
                    upgraded = false;
                }
                break;
            case "prestige":
                price = car.prestige.upgradePrice;
                if (car.prestige.upgradePrice > GameManager.Instance.Scores)
                {
                    upgraded = false;
                    break;
                }
                if (++car.prestige.level > maxUpgradeLevel)
                {
                    car.prestige.level = maxUpgradeLevel;
                    upgraded = false;
                }
                break;
            default:
                upgraded = false;
                break;
        }
        if (upgraded)
        {
            // save
            PlayerPrefs.SetInt("Taxi_" + currentIndex + "_" + param, PlayerPrefs.GetInt("Taxi_" + currentIndex + "_" + param, 0) + 1);
            GameManager.Instance.Scores -= price;
            // update RCCCarController body
            car.UpdateRCC();
            // update shop controls
            ShowPreview();
            // Records the upgrade as a "Buy Item" event named after param.
            LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Upgrade " + param);
            AdsCounter();
        }
    }

    public void UseCurrentTaxi()
    {
        GameController.Instance.ChangeTaxi(currentIndex, false);
        GameController.Instance.EnableTaxiModel(true);
    }

    /// <summary>
    /// Every third successful upgrade (counts 3, 6, 9 and so on) restarts the ad timer, and
    /// resetting _time also postpones an ad that is already pending.
    /// </summary>
    public void AdsCounter()
    {
        gradeCounter++;
        if (gradeCounter % 3 == 0)
        {
            canShowAds = true;
            _time = 0f;
        }
    }

    private void ADS()
    {
        // Unscaled time keeps the delay running even while the time scale is 0.
        _time += Time.unscaledDeltaTime;
        if (_time >= 4.5f)
        {
            Object.FindObjectOfType<GBNHZshow>().ShowNow();
            canShowAds = false;
        }
    }
}
