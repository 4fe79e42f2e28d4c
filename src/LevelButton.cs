using UnityEngine;
using UnityEngine.UI;
// Класс кнопки выбора уровня.
public class LevelButton : MonoBehaviour
{
    public int levelNumber = 0;
    
    public Text textLevelNumber;

    public Sprite spriteButtonLocked;

    public Sprite spriteButtonOpened;

    public GameObject[] starsLocked;

    public GameObject[] starsOpened;

    // Метод для загрузки уровня.
    public void LoadLevel()
    {
        Time.timeScale = 1.0f;
        PlayerPrefs.SetInt("levelCurrent", levelNumber); // Записываем в реестр PlayerPrefs номер текущего уровня.
        Debug.Log("<color=yellow><b>Уровень " + levelNumber.ToString() + " загружен</b></color>");
        Application.LoadLevel("Game");
    }
    // Метод, устанавливающий кнопку в актуальное состояние.
    // int n - количество зажженных звезд (-1 - кнопка заблокирована, 0..3 - разблокирована, n - количество зажженных звёзд).
    public void SetStars(int n)
    {
        // Locked buttons hide every star, disable the button and clear the label.
        if (n == -1) {
            GetComponent<Image>().sprite = spriteButtonLocked; // Ставим спрайт заблокированной кнопки.

            for (int i = 0; i < 3; i++) {
                starsOpened[i].SetActive(false);
                starsLocked[i].SetActive(false);
            }

            // Выключаем активность компонентов кнопки: Button и Text.
            GetComponent<Button>().enabled = false;
            textLevelNumber.text = string.Empty;

        } else {
            GetComponent<Image>().sprite = spriteButtonOpened; // Ставим спрайт доступной кнопки.

            // Each lit star replaces its unlit slot; slots from n up to 3 stay unlit and
            // unchanged.
            for(int i = 0; i <= n - 1; i++ )
            {
                starsLocked[i].SetActive(false);
            }

            for(int i = 0; i < n; i++ )
            {
                starsOpened[i].SetActive(true); 
            }

            for(int i = n; i < 3; i++ )
            {
                starsOpened[i].SetActive(false); 
            }

            textLevelNumber.text = levelNumber.ToString();
        } 
    }
}
