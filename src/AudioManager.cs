/*
 * Keeps one persistent audio object that plays looping music and a looping waves ambience,
 * starting and stopping each by scene name whenever a scene loads. The first instance survives
 * scene loads, and any later copy destroys itself in Awake before it creates any sources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    public AudioClip musicClip;
    public AudioClip wavesClip;
    public float musicVolume = 0.5f;
    public float wavesVolume = 0.5f;

    AudioSource musicSource;
    AudioSource wavesSource;

    void Awake()
    {
        // A duplicate returns here, before it subscribes to sceneLoaded, so only the surviving
        // instance reacts to scene changes.
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.clip = musicClip;
        musicSource.loop = true;
        musicSource.volume = musicVolume;
        musicSource.playOnAwake = false;

        wavesSource = gameObject.AddComponent<AudioSource>();
        wavesSource.clip = wavesClip;
        wavesSource.loop = true;
        wavesSource.volume = wavesVolume;
        wavesSource.playOnAwake = false;

        SceneManager.sceneLoaded += OnSceneLoaded;
        // Sets the state for the current scene right away. A repeat call does no harm, because
        // Apply only starts sources that are stopped and only stops sources that are playing.
        Apply(SceneManager.GetActiveScene().name);
    }

    void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Apply(scene.name);
    }

    void Apply(string sceneName)
    {
        // Music plays everywhere except the main menu, and waves play only in the two listed
        // scenes. Loading "Balcony" starts both, and loading "MainMenu" stops both.
        bool menu = sceneName == "MainMenu";
        bool indoor = sceneName == "SampleScene" || sceneName == "Balcony";

        if (menu)
        {
            if (musicSource.isPlaying) musicSource.Stop();
        }
        else if (musicClip != null && !musicSource.isPlaying)
        {
            musicSource.Play();
        }

        if (indoor)
        {
            if (wavesClip != null && !wavesSource.isPlaying) wavesSource.Play();
        }
        else
        {
            if (wavesSource.isPlaying) wavesSource.Stop();
        }
    }
}
