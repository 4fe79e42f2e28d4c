/*
 * Runs the main menu. On Awake it seeds and repairs saved progress in PlayerPrefs, unlocks each
 * level that follows a starred one, clones the level-select button once per level and restores the
 * sound toggle. Button handlers then either load the "Game" scene with "levelCurrent" set to the
 * chosen level, or switch from the main popup to the level popup. "levelMax" is rewritten from
 * LevelMax on every load, so btnStart goes straight into level 1 only when the inspector value is
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{
    [Header("GUI")]
    public GameObject popupMainMenu;
    public GameObject popupLevels;
    public GameObject popupOptions;
    public GameObject textLoading;
    public GameObject textLoadingLevel;

    [Header("Button Audio On/Off")]
    public Image imageSoundButton;
    public Sprite soundEnabled;
    public Sprite soundDisabled;

    [Header("Buttons Select Level")]
    public GameObject panelLevels;
    public GameObject levelButton;
    /// <summary>
    /// Filled by PlayerPrefsLoad, where index k holds the button for level k+1.
    /// </summary>
    public LevelButton[] levelButtons;

    [Header("Main Camera")]
    public Camera cameraMain;
    public AudioListener cameraAudioListener;
    [Header("Sounds")]
    public AudioSource soundEffects;
    public AudioSource music;

    [Header("Game Parameters")]
    public int LevelMax = 6;

    [Header("Cheats")]
    public GameObject btnAddMoney;
    public GameObject btnDelPP;

    void Awake()
    {
        PlayerPrefsLoad();
        // The cheat buttons are hidden at startup whatever their state in the scene.
        btnAddMoney.SetActive(false);
        btnDelPP.SetActive(false);
    }

    float ftimer = 0f;
    void Update()
    {
        ftimer += Time.unscaledDeltaTime;
    }

    public void OpenGameURL(string sURL)
    {
        Application.OpenURL(sURL);
    }

    public void btnQuit()
    {
        Application.Quit();
    }



    public void btnStart()
    {
        // Resets the time scale so the loaded scene does not keep a paused time scale.
        Time.timeScale = 1;
        // With a single level there is nothing to choose, so level 1 is stored and loaded at once.
        if (PlayerPrefs.GetInt("levelMax") == 1)
        {
            PlayerPrefs.SetInt("levelCurrent", 1);
            textLoading.SetActive(true);
            Application.LoadLevel("Game");
        }
        else
        {
            popupMainMenu.SetActive(false);
            popupLevels.SetActive(true);
        }
    }

    public void btnLevel(int n)
    {
        Debug.Log("<color=yellow><b>Уровень " + n.ToString() + " загружен</b></color>");
        Time.timeScale = 1;
        // The chosen level reaches the Game scene only through the "levelCurrent" pref.
        PlayerPrefs.SetInt("levelCurrent", n);
        textLoadingLevel.SetActive(true);
        Application.LoadLevel("Game");
    }


    public void PlayerPrefsLoad()
    {
        PlayerPrefs.SetInt("levelMax", LevelMax);

        if (!PlayerPrefs.HasKey("sound")) { PlayerPrefs.SetInt("sound", 1); }
        if (!PlayerPrefs.HasKey("scores")) { PlayerPrefs.SetInt("scores", 0); }
        if (!PlayerPrefs.HasKey("levelCurrent")) { PlayerPrefs.SetInt("levelCurrent", 0); }
        if (!PlayerPrefs.HasKey("levelStars1")) { PlayerPrefs.SetInt("levelStars1", 0); }

        // A missing star key is written as -1 and raised to 0 once the previous level has stars.
        // For example, levelStars1 = 2 and levelStars2 = -1 turns levelStars2 into 0. levelStars1
        // is seeded at 0 just above, so level 1 is always open.
        for (int i = 1; i <= LevelMax; i++)
        {
            if (!PlayerPrefs.HasKey("levelStars" + i.ToString())) { PlayerPrefs.SetInt("levelStars" + i.ToString(), -1); }
            else
            {
                // Skipping the last level keeps the loop from writing a key past LevelMax.
                if (PlayerPrefs.GetInt("levelStars" + i.ToString()) > 0 && i != PlayerPrefs.GetInt("levelMax"))
                {
                    if (PlayerPrefs.GetInt("levelStars" + (i + 1).ToString()) == -1) { PlayerPrefs.SetInt("levelStars" + (i + 1).ToString(), 0); }
                }
            }
        }

        // With one level no selection panel is needed, so no buttons are built.
        if (LevelMax != 1)
        {
            // Создаем кнопки выбора уровня
            levelButtons = new LevelButton[LevelMax];
            // The template button already in the scene serves as level 1, and the clones for
            // levels 2 to LevelMax go to index i-1.
            levelButtons[0] = levelButton.GetComponent<LevelButton>(); // заносим первую кнопку в массив кнопок

            for (int i = 2; i <= LevelMax; i++)
            {
                GameObject obj = Instantiate(levelButton); // создаем копию кнопки
                obj.transform.parent = panelLevels.transform; // устанавливаем основной панелью размещения "Panel_LevelSelect"
                obj.name = "btnLevel" + i.ToString();
                obj.GetComponent<LevelButton>().levelNumber = i;
                obj.GetComponent<LevelButton>().textLevelNumber.text = i.ToString();
                // Setting transform.parent keeps the world scale, so the local scale is reset to 1
                // to match the template.
                obj.transform.localScale = new Vector3(1f, 1f, 1f);
                levelButtons[i - 1] = obj.GetComponent<LevelButton>();
            }

            LoadLevelButtons();
        }

        cameraAudioListener.enabled = (PlayerPrefs.GetInt("sound") == 1) ? true : false;
        imageSoundButton.sprite = cameraAudioListener.enabled ? soundEnabled : soundDisabled;
    }

    /// <summary>
    /// Pushes each level's stored star value onto its button, so levelButtons must hold all
    /// LevelMax entries first.
    /// </summary>
    public void LoadLevelButtons()
    {
        // Подгружаем картинки звезд на кнопки выбора уровня
        for (int i = 0; i < LevelMax; i++)
        {
            levelButtons[i].SetStars(PlayerPrefs.GetInt("levelStars" + (i + 1).ToString()));
        }
    }


    /// <summary>
    /// Flips the "sound" pref between 1 and 0 and mirrors it on the button sprite and the camera
    /// AudioListener, the same pair PlayerPrefsLoad restores at startup.
    /// </summary>
    public void btnSoundOnOff()
    {
        bool sound;
        if (PlayerPrefs.GetInt("sound") == 0)
        {
            PlayerPrefs.SetInt("sound", 1);
            sound = true;
            imageSoundButton.sprite = soundEnabled;
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
            sound = false;
            imageSoundButton.sprite = soundDisabled;
        }

        GameObject.Find("Main Camera").GetComponent<AudioListener>().enabled = sound;
    }

    public void GreedIsGood()
    {
        PlayerPrefs.SetInt("Scores", PlayerPrefs.GetInt("Scores") + 50000);
    }

    /// <summary>
    /// Wipes all saved progress and settings, then quits so the next start seeds the defaults
    /// again.
    /// </summary>
    public void PPDeleter()
    {
        PlayerPrefs.DeleteAll();
        Application.Quit();
    }
}
