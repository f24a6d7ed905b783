/*
 * Backs the settings panel: three on/off toggles are stored in PlayerPrefs, and a sprite shows
 * each one's state. Start applies the stored music and sound-effect choices to SoundManager. Each
 * button flips its stored value between 0 and 1 and updates its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour
{
    public Image musicImg, sfxImg, reverseImg;
    public Sprite toggleOn, toggleOff;

    void Start()
    {
        // Music and effects default to on (1) when nothing is stored; reverse defaults to off (0).
        if(PlayerPrefs.GetInt("music", 1) == 0)
        {
            SoundManager.instance.StopMusic();
            musicImg.sprite = toggleOff;
        }
        else
        {
            SoundManager.instance.GameMusic();
            musicImg.sprite = toggleOn;
        }

        if (PlayerPrefs.GetInt("sfx", 1) == 0)
        {
            SoundManager.instance.MuteSfx();
            sfxImg.sprite = toggleOff;
        }
        else
        {
            SoundManager.instance.UnmuteSfx();
            sfxImg.sprite = toggleOn;
        }

        if(PlayerPrefs.GetInt("reverse", 0) == 0)
        {
            reverseImg.sprite = toggleOff;
        }
        else
        {
            reverseImg.sprite = toggleOn;
        }
    }

    public void Music()
    {
        SoundManager.instance.PlayButtonSound();
        // Example: a stored 1 becomes 0, which stops the music and shows toggleOff; the new value
        // is saved afterwards.
        int value = PlayerPrefs.GetInt("music", 1);

        if(value == 0)
        {
            value = 1;
            SoundManager.instance.GameMusic();
            musicImg.sprite = toggleOn;
        }
        else
        {
            value = 0;
            SoundManager.instance.StopMusic();
            musicImg.sprite = toggleOff;
        }

        PlayerPrefs.SetInt("music", value);
    }

    public void Sfx()
    {
        SoundManager.instance.PlayButtonSound();
        int value = PlayerPrefs.GetInt("sfx", 1);

        if(value == 0)
        {
            value = 1;
            SoundManager.instance.UnmuteSfx();
            sfxImg.sprite = toggleOn;
        }
        else
        {
            value = 0;
            SoundManager.instance.MuteSfx();
            sfxImg.sprite = toggleOff;
        }

        PlayerPrefs.SetInt("sfx", value);
    }

    public void ReverseFlow()
    {
        SoundManager.instance.PlayButtonSound();
        // Only the value and the sprite change here. MoveObject, ObjectPool and ReverseTransform
        // read "reverse" in their Start, so the new direction applies from the next scene load.
        int value = PlayerPrefs.GetInt("reverse", 0);

        if(value == 0)
        {
            value = 1;
            reverseImg.sprite = toggleOn;
        }
        else
        {
            value = 0;
            reverseImg.sprite = toggleOff;
        }

        PlayerPrefs.SetInt("reverse", value);
    }
}
