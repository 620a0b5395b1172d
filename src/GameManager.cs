using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Persistent run state: day, karma, energy and items. The first instance survives scene loads and
/// any later copy destroys itself.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    public int day = 1;
    public int karma;
    public int maxEnergy = 5;
    public int energy;
    public bool devMode;

    [Header("Уведомление")]
    public TMP_Text noticeText;
    public float noticeDuration = 3f;

    Dictionary<string, int> items = new Dictionary<string, int>();
    Coroutine noticeCoroutine;

    void Awake()
    {
        if (Instance != null) { Destroy(gameObject); return; }
        Instance = this;
        DontDestroyOnLoad(gameObject);

        energy = maxEnergy;
        if (noticeText != null)
            noticeText.gameObject.SetActive(false);
    }

    void Update()
    {
        // A scene with a DayNightCycle runs the clock itself; elsewhere it is ticked here so time
        // keeps passing.
        if (DayNightCycle.Instance == null)
            DayNightCycle.Tick(Time.deltaTime);
    }

    /// <summary>
    /// Spends energy, or refuses and spends nothing when there is not enough.
    /// </summary>
    public bool SpendEnergy(int cost)
    {
        if (energy < cost) return false;
        energy -= cost;
        return true;
    }

    public void AddKarma(int amount)
    {
        karma += amount;
    }

    public void AddItem(string itemId, int count)
    {
        items.TryGetValue(itemId, out int held);
        items[itemId] = held + count;
    }

    /// <summary>
    /// Takes count of the item, or refuses and takes nothing when fewer are held.
    /// </summary>
    public bool ConsumeItem(string itemId, int count)
    {
        if (!items.TryGetValue(itemId, out int held) || held < count) return false;
        items[itemId] = held - count;
        return true;
    }

    public void ShowNotice(string text)
    {
        if (noticeText == null) return;
        // A newer notice replaces the one on screen and gets its full time.
        if (noticeCoroutine != null) StopCoroutine(noticeCoroutine);
        noticeCoroutine = StartCoroutine(NoticeRoutine(text));
    }

    IEnumerator NoticeRoutine(string text)
    {
        noticeText.text = text;
        noticeText.gameObject.SetActive(true);
        yield return new WaitForSeconds(noticeDuration);
        noticeText.gameObject.SetActive(false);
        noticeCoroutine = null;
    }

    /// <summary>
    /// Ends the day: the next one starts at morning with full energy and the light out; on the
    /// flood day the finale begins.
    /// </summary>
    public void Sleep()
    {
        day++;
        energy = maxEnergy;
        DayNightCycle.ResetTimeForNewDay();
        LighthouseBeam.IsActive = false;

        // After the clock reset, so the finale's frozen clock is not unfrozen again.
        if (day >= WaterRise.FloodDay && EndingManager.Instance != null)
            EndingManager.Instance.TriggerFinale();
    }

    /// <summary>
    /// Clears the run for a new game, saved placements and ship flags included.
    /// </summary>
    public void ResetForNewGame()
    {
        day = 1;
        karma = 0;
        energy = maxEnergy;
        items.Clear();
        PlayerPrefs.DeleteAll();
        DayNightCycle.ResetTimeForNewDay();

        EndingManager.Active = false;
        EndingManager.BalconyUnlocked = false;
        EndingManager.IsRescueEnding = false;
        EndingManager.FinalText = null;
        LighthouseBeam.IsActive = false;
    }
}
