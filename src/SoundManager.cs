/*
 * Plays the background music and one-shot effects through two AudioSources. It is reached through
 * the static instance and kept across scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource sfxSource;
    public AudioSource musicSource;
    public AudioClip gameMusic_1, gameMusic_2, soundButton, soundFail, soundMove;
    bool randomMusic;
 
    void Awake()
    {
        if(instance == null)
        {
            instance = this;

            // Integer Random.Range excludes 2, so this is a 50/50 pick that fixes which of the two
            // tracks GameMusic uses for the whole run.
            if(Random.Range(0, 2) == 1)
            {
                randomMusic = true;
            }
            else
            {
                randomMusic = false;
            }
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }
           
    public void GameMusic()
    {
        if(randomMusic)
            musicSource.clip = gameMusic_1;
        else
            musicSource.clip = gameMusic_2;

        // The clip is assigned on every call, but playback starts and looping is turned on only
        // when nothing is playing.
        if(!musicSource.isPlaying)
        {
            musicSource.loop = true;
            musicSource.Play();
        }      
    }

    public void StopMusic()
    {
        musicSource.loop = false;
        musicSource.Stop();
    }

    public void MuteSfx()
    {
        // Muting keeps the PlayOneShot calls but makes them silent, so the effect methods need no
        // other check.
        sfxSource.mute = true;
    }

    public void UnmuteSfx()
    {
        sfxSource.mute = false;
    }

    public void PlayButtonSound()
    {
        sfxSource.clip = soundButton;
        sfxSource.PlayOneShot(sfxSource.clip);
    }

    public void PlayFailSound()
    {
        sfxSource.clip = soundFail;
        sfxSource.PlayOneShot(sfxSource.clip);
    }

    public void PlayMoveSound()
    {
        sfxSource.clip = soundMove;
        sfxSource.PlayOneShot(sfxSource.clip);
    }

}
