/*
 * Keeps one persistent audio source for one-shot effects, with clip sets for blocks, menu clicks
 * and game events. Both static helpers do nothing when no instance exists. Muting follows the
 * "soundOff" PlayerPrefs key, where only 1 mutes.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public AudioClip[] perfectBlocks, normalBlocks, menuClicks;
    public AudioClip gameOver;
    public AudioClip towerUnlock;
    public AudioClip play;
    public AudioClip highscore;
    AudioSource src;
    private void Awake()
    {
        // The first instance registers itself; any later copy destroys its own GameObject.
        if (Instance == null)
        {
            Instance = this;
            src = GetComponent<AudioSource>();

        }
        else
            Destroy(gameObject);

        DontDestroyOnLoad(gameObject);

    }

    public static void PlaySound(AudioClip clip)
    {
        if (Instance)
            Instance.src.PlayOneShot(clip);

    }

    public static void UpdateSoundSettings()
    {
        if (Instance)
        {
            if (PlayerPrefs.GetInt("soundOff") == 1)
                Instance.src.mute = true;

            else
                Instance.src.mute = false;

        }
    }
}
