using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent scene changes behind a fade panel. The first instance survives scene loads and any
/// later copy destroys itself.
/// </summary>
public class SceneTransitionManager : MonoBehaviour
{
    public static SceneTransitionManager Instance;

    /// <summary>
    /// The SpawnPoint id the player starts at in the next scene; PlayerController clears it.
    /// </summary>
    public static string TargetSpawnId = "";

    public GameObject fadePanel;
    public float fadeTime = 0.5f;

    void Awake()
    {
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        if (fadePanel != null)
            fadePanel.SetActive(false);
    }

    public void GoToScene(string sceneName)
    {
        StartCoroutine(Transition(sceneName, null));
    }

    /// <summary>
    /// Sleeps in place: fade out, onSlept, fade in.
    /// </summary>
    public void SleepFade(System.Action onSlept)
    {
        StartCoroutine(Transition(null, onSlept));
    }

    /// <summary>
    /// Sleeps into another scene; onSlept runs after the load so it acts on the new scene.
    /// </summary>
    public void SleepAndGoToScene(string sceneName, System.Action onSlept)
    {
        StartCoroutine(Transition(sceneName, onSlept));
    }

    IEnumerator Transition(string sceneName, System.Action onSlept)
    {
        if (fadePanel != null) fadePanel.SetActive(true);
        yield return new WaitForSeconds(fadeTime);

        if (!string.IsNullOrEmpty(sceneName))
        {
            SceneManager.LoadScene(sceneName);
            // One frame lets the new scene's Start run before onSlept touches its objects.
            yield return null;
        }
        onSlept?.Invoke();

        yield return new WaitForSeconds(fadeTime);
        if (fadePanel != null) fadePanel.SetActive(false);
    }
}
