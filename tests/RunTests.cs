/*
 * Checks the run-wide state kept by GameManager and its neighbours: energy and item spending,
 * sleeping into the next morning, resetting for a new game, the clock in a scene without a cycle,
 * the energy bar, both finales and the scenes that close them, and faded scene changes. Tests that
 * need a working BalconyEnding or EndingTextScreen build that scene inline with Host.RegisterScene
 * before loading it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RunTests : SceneTest
{
    [Fact]
    public void SpendEnergy_RefusesWhenShort_AndSpendsNothing()
    {
        LoadRoom();
        Assert.True(Game.SpendEnergy(Game.maxEnergy - 1));
        // A refused spend takes nothing, so the single point left is kept.
        Assert.False(Game.SpendEnergy(2));
        Assert.Equal(1, Game.energy);
    }

    [Fact]
    public void Items_AreConsumedOnlyWhenEnoughAreHeld()
    {
        LoadRoom();
        Assert.False(Game.ConsumeItem("chair", 1));
        Game.AddItem("chair", 1);
        // Asking for more than is held fails without touching the one chair, which the next call
        // then takes.
        Assert.False(Game.ConsumeItem("chair", 2));
        Assert.True(Game.ConsumeItem("chair", 1));
        Assert.False(Game.ConsumeItem("chair", 1));
    }

    [Fact]
    public void Sleep_StartsTheNextMorningRested_AndTheFloodDayBringsTheFinale()
    {
        LoadRoom();
        Game.SpendEnergy(3);
        SetHour(22f);
        LighthouseBeam.IsActive = true;
        // Sleeping from 22:00 with energy spent and the beam lit gives a fresh morning: the next
        // day, full energy, 07:00 and the beam off.
        Game.Sleep();
        Assert.Equal(2, Game.day);
        Assert.Equal(Game.maxEnergy, Game.energy);
        Assert.Equal(7f, DayNightCycle.CurrentTime * 24f, 3);
        Assert.False(LighthouseBeam.IsActive || EndingManager.Active);

        Game.day = WaterRise.FloodDay - 1;
        // Sleeping into the flood day starts the finale and freezes time.
        Game.Sleep();
        Assert.True(EndingManager.Active && DayNightCycle.TimeFrozen);
    }

    [Fact]
    public void ResetForNewGame_ClearsTheRun()
    {
        LoadRoom();
        Game.day = 4;
        Game.karma = 9;
        Game.SpendEnergy(2);
        Game.AddItem("chair", 1);
        // A saved placement flag, which the reset must clear along with the inventory.
        PlayerPrefs.SetInt("placed_chair", 1);
        // Triggering the finale here sets the statics that the reset must clear.
        EndingManager.Instance.TriggerFinale();
        EndingManager.FinalText = "Конец.";
        LighthouseBeam.IsActive = true;

        Game.ResetForNewGame();
        Assert.Equal((1, 0, Game.maxEnergy), (Game.day, Game.karma, Game.energy));
        Assert.False(Game.ConsumeItem("chair", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("placed_chair", 0));
        Assert.False(EndingManager.Active || LighthouseBeam.IsActive || DayNightCycle.TimeFrozen);
        Assert.Null(EndingManager.FinalText);
    }

    [Fact]
    public void Clock_IsAdvancedByTheGameManager_WhereNoCycleIsInTheScene()
    {
        LoadRoom();
        SceneManager.LoadScene("Boat");
        float before = DayNightCycle.CurrentTime;
        Frames(20);
        // Frames(20) is exactly 1 s, so the time fraction grows by 1 / DayDuration, checked to
        // five decimal places.
        Assert.Equal(before + 1f / DayNightCycle.DayDuration, DayNightCycle.CurrentTime, 5);
    }

    [Fact]
    public void EnergyBar_ShowsAnIconAPoint_HidesWhileAPanelIsOpen_AndACallIsRefusedWhenShort()
    {
        LoadRoom();
        var icons = SampleScene.Find<EnergyBar>("EnergyBar").icons;
        Game.SpendEnergy(2);
        Frames(1);
        // The bar shows one icon per energy point, so 3 remain after spending 2 from full.
        Assert.Equal(3, icons.Count(i => i.activeSelf));

        var phone = PhoneManager.Instance;
        phone.Begin();
        Frames(1);
        Assert.DoesNotContain(icons, i => i.activeSelf);
        Game.SpendEnergy(3);
        // With no energy left the call is refused, so the dial panel stays and no call panel
        // opens.
        SampleScene.Click("Позвонить маме");
        Assert.True(phone.dialPanel.activeSelf);
        Assert.False(phone.callPanel.activeSelf);

        SampleScene.Click("Положить трубку");
        Game.Sleep();
        Frames(1);
        Assert.Equal(Game.maxEnergy, icons.Count(i => i.activeSelf));
    }

    [Fact]
    public void Finale_BelowTheThreshold_GivesTheLightEnding_ThatLightsTheBeamAndLeaves()
    {
        LoadRoom();
        var ending = EndingManager.Instance;
        // One point under the threshold selects the light ending.
        Game.karma = ending.rescueThreshold - 1;
        Game.day = WaterRise.FloodDay - 1;
        Game.Sleep();
        Assert.True(EndingManager.Active && !EndingManager.IsRescueEnding);
        Assert.Equal(ending.lightMessage, Game.noticeText.text);
        Assert.True(Game.noticeText.gameObject.activeSelf && ending.lightHint.activeSelf);
        float frozenAt = DayNightCycle.CurrentTime;
        // Run(3.5f) is 71 frames; time stays frozen through them, and the notice is hidden by the
        // end.
        Run(3.5f);
        Assert.Equal(frozenAt, DayNightCycle.CurrentTime);
        Assert.False(Game.noticeText.gameObject.activeSelf);

        ending.PlayLightEnding();
        Assert.True(LighthouseBeam.IsActive);
        // 13 frames, or 0.65 s, are enough for the load into EndingLight.
        Run(0.6f);
        Assert.Equal("EndingLight", Scene);
        Assert.Equal(ending.lightText, EndingManager.FinalText);
    }

    [Fact]
    public void Finale_AtTheThreshold_GivesTheRescue_AndRunsOnce()
    {
        LoadRoom();
        var ending = EndingManager.Instance;
        Game.karma = ending.rescueThreshold;
        ending.TriggerFinale();
        Assert.True(EndingManager.IsRescueEnding && EndingManager.BalconyUnlocked);
        Assert.True(ending.balconyHint.activeSelf);
        Assert.Equal(ending.rescueMessage, Game.noticeText.text);

        Game.karma = 0;
        // A second trigger with zero karma changes nothing: the ending stays rescue and the light
        // hint stays hidden.
        ending.TriggerFinale();
        Assert.True(EndingManager.IsRescueEnding);
        Assert.False(ending.lightHint.activeSelf);
    }

    [Fact]
    public void Balcony_ShipShowsInTheRescue_AndItsDialogueLeadsToTheEndingText()
    {
        Host.RegisterScene("Balcony", () =>
        {
            var root = new GameObject("Balcony");
            // The root is built inactive and switched on last, so BalconyEnding starts with its
            // fields already set.
            root.SetActive(false);
            var balcony = root.AddComponent<BalconyEnding>();
            balcony.ship = SampleScene.Child("Ship", root.transform);
            balcony.dialoguePanel = SampleScene.Child("Dialogue", root.transform);
            balcony.dialogueText = SampleScene.Text("DialogueText", balcony.dialoguePanel.transform, "");
            balcony.lines = new[] { "Эй, на маяке!", "Прыгай в лодку!" };
            root.SetActive(true);
        });
        LoadRoom();
        SceneManager.LoadScene("Balcony");
        Frames(1);
        // Without the rescue ending the ship stays hidden.
        Assert.False(BalconyEnding.Instance.ship.activeSelf);

        LoadRoom();
        Game.karma = EndingManager.Instance.rescueThreshold;
        EndingManager.Instance.TriggerFinale();
        SceneManager.LoadScene("Balcony");
        Frames(1);
        var balconyEnding = BalconyEnding.Instance;
        Assert.True(balconyEnding.ship.activeSelf);
        balconyEnding.OnShipTapped();
        // One second in, the first line is shown, and seven more seconds carry the dialogue
        // through to EndingText.
        Run(1f);
        Assert.Equal("Эй, на маяке!", balconyEnding.dialogueText.text);
        Run(7f);
        Assert.Equal("EndingText", Scene);
        Assert.Equal(balconyEnding.rescueText, EndingManager.FinalText);
    }

    [Fact]
    public void EndingText_TypesTheFinalTextOrTheFallback_ThenTheMenuStartsANewRun()
    {
        Host.RegisterScene("EndingText", () =>
        {
            var root = new GameObject("EndingText");
            root.SetActive(false);
            var screen = root.AddComponent<EndingTextScreen>();
            screen.text = SampleScene.Text("Text", root.transform, "");
            screen.menuButton = SampleScene.Button("В меню", root.transform, screen.OnMenuButton).gameObject;
            screen.fallbackText = "Конец.";
            root.SetActive(true);
        });
        LoadRoom();
        // A day past 1 lets the menu button's reset be seen.
        Game.day = 5;
        EndingManager.FinalText = "Свет горит.";
        SceneManager.LoadScene("EndingText");
        Frames(1);
        var screen = SampleScene.Find<EndingTextScreen>("EndingText");
        Assert.False(screen.menuButton.activeSelf);
        // Run(2.5f) is 51 frames; by then the text is fully typed and the menu button is shown.
        Run(2.5f);
        Assert.Equal("Свет горит.", screen.text.text);
        Assert.True(screen.menuButton.activeSelf);

        SampleScene.Click("В меню");
        Assert.Equal("MainMenu", Scene);
        Assert.Equal(1, Game.day);
        Assert.Null(EndingManager.FinalText);

        // The menu has cleared FinalText, so the screen types its fallback instead.
        SceneManager.LoadScene("EndingText");
        Run(2.5f);
        Assert.Equal("Конец.", SampleScene.Find<EndingTextScreen>("EndingText").text.text);
    }

    [Fact]
    public void GoToScene_FadesOut_Loads_AndFadesIn()
    {
        LoadRoom();
        var transition = SceneTransitionManager.Instance;
        transition.GoToScene("Balcony");
        // The fade panel shows at once, while the old scene stays active until the fade-out ends.
        Assert.True(transition.fadePanel.activeSelf);
        Assert.Equal(SampleScene.Name, Scene);
        // 11 frames, or 0.55 s, load Balcony; the panel stays up for the fade-in and is gone after
        // 13 more.
        Run(0.5f);
        Assert.Equal("Balcony", Scene);
        Assert.True(transition.fadePanel.activeSelf);
        Run(0.6f);
        Assert.False(transition.fadePanel.activeSelf);
        // The same manager instance carries on after the load.
        Assert.Same(transition, SceneTransitionManager.Instance);
    }
}
