/*
 * Button handlers that play the click sound, then load scene index 0 or reload the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameUI : MonoBehaviour
{
    public void Menu()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene(0);
    }

    public void PlayAgain()
    {
        SoundManager.instance.PlayButtonSound();
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
}
