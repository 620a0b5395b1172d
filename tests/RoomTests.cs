/*
 * Exercises the room's systems through scene loads and simulated input: the audio manager that
 * survives loads, furniture placement and its saved state, the player's walking and animator
 * flags, the orbiting and zooming camera, and the beam's generated cone mesh. Input is set through
 * Host before the frames that read it, and most checks wait Run(3f) so that smoothed motion has
 * settled.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RoomTests : SceneTest
{
    static int Hash(string name) => Animator.StringToHash(name);

    [Fact]
    public void Audio_SurvivesLoads_PlaysMusicOutsideTheMenu_AndWavesOnlyIndoors()
    {
        LoadRoom();
        var audio = AudioManager.Instance;
        var sources = Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None)
            .Where(s => s.gameObject == audio.gameObject).ToArray();
        // The two sources are taken in the order the search returns them, music first and then
        // waves.
        AudioSource music = sources[0], waves = sources[1];
        Assert.True(music.isPlaying && waves.isPlaying);

        SceneManager.LoadScene("LighthouseInterior");
        // LoadScene completes within the call, so the audio state is checked right after it: the
        // music keeps playing while the waves stop indoors.
        Assert.Same(audio, Assert.Single(Object.FindObjectsByType<AudioManager>(FindObjectsSortMode.None)));
        Assert.True(music.isPlaying);
        Assert.False(waves.isPlaying);

        SceneManager.LoadScene("MainMenu");
        Assert.False(music.isPlaying);
        SceneManager.LoadScene("Balcony");
        Assert.True(music.isPlaying && waves.isPlaying);
    }

    [Fact]
    public void Furniture_PlacedThroughTheButton_IsSpent_Saved_AndRestoredOnLoad()
    {
        LoadRoom();
        var placement = PlacementManager.Instance;
        Game.AddItem("chair", 1);
        // Asked for at (1900, 10), the button's centre is pulled in to (1920 − 100, 0 + 40), which
        // keeps the whole button on a 1920-pixel-wide screen.
        placement.TryPlace("chair", new Vector2(1900f, 10f));
        // Kept on screen: the 200 x 80 button's centre stays half its size from the edges.
        Assert.Equal(new Vector3(1820f, 40f, 0f), placement.placeButton.transform.position);
        SampleScene.Click("Поставить");
        Assert.False(placement.placeButton.activeSelf);
        Assert.True(placement.placeables[0].model.activeSelf);
        // The placement spent the only chair, so another one can't be consumed.
        Assert.False(Game.ConsumeItem("chair", 1));

        LoadRoom();
        // The placed state outlives the reload, and the new PlacementManager shows the model
        // again.
        Assert.True(PlacementManager.Instance.placeables[0].model.activeSelf);
    }

    [Fact]
    public void Placement_NoItemNoPlacement_TheWallpaper_AndDevModeSkipsRestoring()
    {
        LoadRoom();
        var placement = PlacementManager.Instance;
        placement.TryPlace("chair", Vector2.zero);
        SampleScene.Click("Поставить");
        Assert.False(placement.placeables[0].model.activeSelf);

        Game.AddItem("wallpaper", 1);
        placement.TryPlace("wallpaper", Vector2.zero);
        SampleScene.Click("Поставить");
        Assert.All(placement.wallRenderers, r => Assert.Same(placement.wallpaperMaterial, r.material));

        Game.devMode = true;
        LoadRoom();
        // In dev mode the saved wallpaper isn't restored, so the walls have no material; turning
        // dev mode off again brings the saved one back.
        Assert.All(PlacementManager.Instance.wallRenderers, r => Assert.Null(r.material));
        Game.devMode = false;
        LoadRoom();
        Assert.All(PlacementManager.Instance.wallRenderers, r => Assert.NotNull(r.material));
    }

    [Fact]
    public void Player_WalksToAPoint_UsesInteractablesOnArrival_AndStartsAtTheSpawnPoint()
    {
        LoadRoom();
        var player = SampleScene.Find<PlayerController>("Player");
        var anim = player.GetComponent<Animator>();
        player.MoveTo(new Vector3(2f, 0f, 0f));
        Frames(3);
        Assert.True(anim.GetFloat(Hash("Speed")) > 1f);
        // Together with the three earlier frames, about 1.2 s in all brings the player within 0.01
        // of the 2 m point.
        Run(1f);
        Assert.True(Vector3.Distance(new Vector3(2f, 0f, 0f), player.transform.position) < 0.01f);

        WalkTo("Lever");
        Assert.True(anim.GetBool(Hash("TurnOn")));
        Assert.True(LighthouseBeam.IsActive);
        // Marked collectible, the radio makes the keeper play Lifting on arrival, and it still
        // offers its listen button.
        SampleScene.Find<Interactable>("Radio").isCollectible = true;
        WalkTo("Radio");
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Lifting"));
        Assert.True(RadioManager.Instance.listenButton.activeSelf);
        player.MoveTo(Vector3.zero);
        // A new move order returns the animator to Idle within the same call, before any frame
        // runs.
        Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"));

        FishingMinigame.IsFishing = true;
        TradeManager.IsTrading = true;
        Frames(1);
        Assert.True(anim.GetBool(Hash("IsFishing")) && anim.GetBool(Hash("IsTrading")));

        SceneTransitionManager.TargetSpawnId = "bed";
        SceneManager.LoadScene("LighthouseInterior");
        Frames(1);
        // The "bed" spawn id places the player at the BedSpawn point that the base class adds to
        // the interior.
        Assert.Equal(new Vector3(-4f, 0f, 5f), SampleScene.Find<PlayerController>("Player").transform.position);
    }

    [Fact]
    public void Camera_OrbitsOnDrag_ZoomsForFishing_AndRisesWithTheWater()
    {
        LoadRoom();
        var cam = SampleScene.Find<CameraFollow>("Camera");
        var player = cam.target;
        Quaternion before = cam.transform.rotation;
        Host.SetMouse(new Vector2(500f, 500f), true);
        Frames(1);
        Host.SetMouse(new Vector2(600f, 500f), true);
        // Moved 100 pixels while held, the press counts as a drag, and the Mouse X axis turns the
        // camera.
        Host.SetAxis("Mouse X", 5f);
        Frames(1);
        Assert.True(cam.WasDrag);
        Assert.NotEqual(before, cam.transform.rotation);
        Host.SetMouse(new Vector2(600f, 500f), false);
        Frames(1);
        Assert.False(cam.WasDrag);

        Run(3f);
        float far = Vector3.Distance(cam.transform.position, player.position);
        cam.EnterFishingView();
        Run(3f);
        // The fishing view scales the settled distance by fishingZoom, and leaving it brings back
        // the original distance.
        Assert.Equal(far * cam.fishingZoom, Vector3.Distance(cam.transform.position, player.position), 2);
        cam.ExitFishingView();
        Run(3f);
        Assert.Equal(far, Vector3.Distance(cam.transform.position, player.position), 2);

        float y = cam.transform.position.y;
        Game.Sleep();
        Game.Sleep();
        Run(3f);
        // Two sleeps raise the water by two days' worth, and the camera's height follows by 2 ×
        // risePerDay.
        Assert.Equal(y + 2f * SampleScene.Find<WaterRise>("Water").risePerDay, cam.transform.position.y, 2);
    }

    [Fact]
    public void Camera_ShortPressIsNoDrag_ZoomIsClamped_AndTradingBlocksInput()
    {
        LoadRoom();
        var cam = SampleScene.Find<CameraFollow>("Camera");
        float Distance() => Vector3.Distance(cam.transform.position, cam.target.position);
        Run(3f);
        float baseDistance = Distance();
        Quaternion before = cam.transform.rotation;
        Host.SetMouse(new Vector2(500f, 500f), true);
        Frames(1);
        Host.SetMouse(new Vector2(510f, 500f), true);
        Host.SetAxis("Mouse X", 5f);
        Frames(1);
        // A 10-pixel move stays a click, so the drag threshold lies between 10 pixels and the
        // other test's 100.
        Assert.False(cam.WasDrag);
        Assert.Equal(before, cam.transform.rotation);
        Host.SetMouse(new Vector2(510f, 500f), false);

        Host.SetAxis("Mouse ScrollWheel", -10f);
        Run(3f);
        // A large outward scroll is clamped, so the distance stops at maxZoom times the base
        // distance.
        Assert.Equal(baseDistance * cam.maxZoom, Distance(), 2);

        TradeManager.IsTrading = true;
        Host.SetAxis("Mouse ScrollWheel", 10f);
        Run(3f);
        Assert.Equal(baseDistance * cam.maxZoom, Distance(), 2);

        // Fingers spreading 900 pixels apart zoom in, down to the limit.
        TradeManager.IsTrading = false;
        Host.SetTouches(new Touch { position = new Vector2(0f, 0f), phase = TouchPhase.Began },
            new Touch { position = new Vector2(100f, 0f), phase = TouchPhase.Began });
        Frames(1);
        Host.SetTouches(new Touch { position = new Vector2(0f, 0f), phase = TouchPhase.Stationary },
            new Touch { position = new Vector2(1000f, 0f), phase = TouchPhase.Moved });
        Run(3f);
        Assert.Equal(baseDistance * cam.minZoom, Distance(), 2);
    }

    [Fact]
    public void Beam_LitShowsItsCone_AnApexOverAClosedRim()
    {
        LoadRoom();
        var beam = SampleScene.Find<LighthouseBeam>("LighthouseBeam");
        // The cone starts hidden and shows once the beam is turned on and a frame has run.
        Assert.False(beam.beam.activeSelf);
        beam.TurnOn();
        Frames(1);
        Assert.True(beam.beam.activeSelf);

        var cone = beam.beam.GetComponent<ConeMesh>();
        var mesh = beam.beam.GetComponent<MeshFilter>().mesh;
        int sides = cone.sides;
        // The vertices are the apex, one rim vertex per side and a cap centre, sides + 2 in all;
        // each side has one wall triangle and one cap triangle, 2 × 3 indices.
        Assert.Equal(sides + 2, mesh.vertices.Length);
        Assert.Equal(sides * 6, mesh.triangles.Length);
        Assert.Equal(Vector3.zero, mesh.vertices[0]);
        Assert.All(mesh.vertices.Skip(1), v => Assert.Equal(-cone.height, v.y));
        Assert.Equal(cone.radius, new Vector2(mesh.vertices[1].x, mesh.vertices[1].z).magnitude, 4);
        // The last side and the last cap triangle wrap round to the first rim vertex.
        Assert.Equal(new[] { 0, 1, sides }, mesh.triangles.Skip((sides - 1) * 3).Take(3));
        Assert.Equal(new[] { sides + 1, sides, 1 }, mesh.triangles.Skip(sides * 6 - 3));
        // Every face turns away from the inside, as a back-face culled material needs.
        Vector3 inside = new Vector3(0f, -cone.height / 2f, 0f);
        for (int t = 0; t < mesh.triangles.Length; t += 3)
        {
            Vector3 a = mesh.vertices[mesh.triangles[t]];
            Vector3 u = mesh.vertices[mesh.triangles[t + 1]] - a, w = mesh.vertices[mesh.triangles[t + 2]] - a;
            Vector3 normal = new Vector3(u.y * w.z - u.z * w.y, u.z * w.x - u.x * w.z, u.x * w.y - u.y * w.x);
            Vector3 outward = a - inside;
            // A positive dot product between the edge cross product and the offset from the inside
            // point means the face points outward under this winding.
            Assert.True(normal.x * outward.x + normal.y * outward.y + normal.z * outward.z > 0f);
        }
    }
}
