using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The engine stand-in keeps one world in static state, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts on a clear world and a new run's statics, with SampleScene registered.
/// </summary>
public abstract class SceneTest
{
    protected const float FrameTime = 0.05f;

    protected SceneTest()
    {
        Host.Clear();
        DayNightCycle.ResetTimeForNewDay();
        EndingManager.Active = EndingManager.IsRescueEnding = EndingManager.BalconyUnlocked = false;
        EndingManager.FinalText = null;
        LighthouseBeam.IsActive = RadarManager.IsRadarOpen = PhoneManager.IsPhoneOpen = false;
        FishingMinigame.IsFishing = TradeManager.IsTrading = false;
        SceneTransitionManager.TargetSpawnId = "";
        Host.RegisterScene(SampleScene.Name, SampleScene.Build);
        // The interior is the room with the bed's spawn point, enough for the flood's return.
        Host.RegisterScene("LighthouseInterior", () =>
        {
            SampleScene.Build();
            var bed = new GameObject("BedSpawn");
            bed.transform.position = new Vector3(-4f, 0f, 5f);
            bed.AddComponent<SpawnPoint>().id = "bed";
        });
    }

    protected static GameManager Game => GameManager.Instance;

    /// <summary>
    /// Loads SampleScene and runs its first frame.
    /// </summary>
    protected static void LoadRoom()
    {
        SceneManager.LoadScene(SampleScene.Name);
        Host.Frame(FrameTime);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Host.Frame(FrameTime);
    }

    protected static void Run(float seconds)
    {
        Frames((int)(seconds / FrameTime) + 1);
    }

    /// <summary>
    /// Moves the clock forward to the hour through the game's own Tick.
    /// </summary>
    protected static void SetHour(float hour)
    {
        float ahead = (hour - DayNightCycle.CurrentTime * 24f + 24f) % 24f;
        DayNightCycle.Tick(ahead / 24f * DayNightCycle.DayDuration);
    }

    protected static void WalkTo(string objectName)
    {
        var target = SampleScene.Find<Interactable>(objectName);
        SampleScene.Find<PlayerController>("Player").GoToInteract(target, target.transform.position);
        Run(2f);
    }

    protected static T[] Named<T>(string objectName) where T : Component
    {
        return Object.FindObjectsByType<T>(FindObjectsSortMode.None).Where(c => c.gameObject.name == objectName).ToArray();
    }

    protected static string Scene => SceneManager.GetActiveScene().name;
}
