/*
 * Drives the main menu. Its buttons swap the menu panel with the settings, info, scores or quit
 * pop-up panels through Utils animations, and currentMenuIndex records which panel is open. The
 * Escape key, which is also the Android back button, reads that index to run the matching close
 * action, or shows the quit pop-up from the main menu. Start fills the score list from saved keys.
 */
using GalmeLin;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    public RectTransform menu, settings, info, scores, quitPopUp;
    public Text highScoreText;
    public Text[] scoreTexts;
    private int currentMenuIndex; // 0 for menu, 1 for settings, 2 for info, 3 for scores, 4 for quit pop up

    // Start is called before the first frame update
    void Start()
    {
        // Reads the keys "scores0", "scores1" and so on, one per label; a missing key shows 0.
        for (int i = 0; i < scoreTexts.Length; i++)
        {
            int value = PlayerPrefs.GetInt("scores" + i, 0);
            scoreTexts[i].text = value.ToString();
        }

        currentMenuIndex = 0;
        highScoreText.text = "Highest Score: " + PlayerPrefs.GetInt("highScore", 0).ToString();
    }
 
    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CurrentBackFunction();
        }
    }

    public void Play()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene(1);
    }

    public void Scores()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleUp(menu, scores);
        currentMenuIndex = 3;
    }

    public void Settings()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleUp(menu, settings);
        currentMenuIndex = 1;
    }

    public void Info()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleUp(menu, info);
        currentMenuIndex = 2;
    }

    public void QuitGame()
    {
        SoundManager.instance.PlayButtonSound();
        Application.Quit();
    }

    public void CloseSettings()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleDown(settings, menu);
        currentMenuIndex = 0;
    }

    public void CloseInfo()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleDown(info, menu);
        currentMenuIndex = 0;
    }

    public void CloseScores()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleDown(scores, menu);
        currentMenuIndex = 0;
    }

    public void CancelQuit()
    {
        SoundManager.instance.PlayButtonSound();
        Utils.ScaleDown(quitPopUp, menu);
        currentMenuIndex = 0;
    }

    private void ShowQuitPopUp()
    {
        Utils.ScaleUp(menu, quitPopUp);
        currentMenuIndex = 4;
    }

    /// <summary>
    /// Every close action sets the index back to 0, so one Escape returns to the menu and a second
    /// one opens the quit pop-up. Only indexes 0 to 4 have a case.
    /// </summary>
    private void CurrentBackFunction()
    {
        switch (currentMenuIndex)
        {
            case 0:
                // ShowQuitPopUp plays no sound of its own, so the click is played here.
                SoundManager.instance.PlayButtonSound();
                ShowQuitPopUp();
                break;
            case 1:
                CloseSettings();
                break;
            case 2:
                CloseInfo();
                break;
            case 3:
                CloseScores();
                break;
            case 4:
                CancelQuit();
                break;
        }
    }
}
