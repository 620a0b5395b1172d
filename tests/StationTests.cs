/*
 * Walks the keeper to each station and drives its panels through button clicks and frames: the
 * radio's static and typed day message, the phone's scripted calls with their day-dependent
 * fallbacks, and the radar's scan, ship capture, reply log and the course minigame played with the
 * mouse. Energy costs are read from Game.energy after each paid action, starting from full energy
 * at load.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StationTests : SceneTest
{
    [Fact]
    public void Radio_PlaysStatic_ThenTypesTheDaysMessage_ThenHidesIt()
    {
        LoadRoom();
        var radio = RadioManager.Instance;
        WalkTo("Radio");
        Assert.True(radio.listenButton.activeSelf);
        SampleScene.Click("Слушать");
        // Listening costs one point from full, which leaves 4.
        Assert.Equal(4, Game.energy);
        Assert.False(radio.listenButton.activeSelf);
        Assert.True(radio.GetComponent<AudioSource>().isPlaying);
        Assert.False(radio.radioText.gameObject.activeSelf);
        // Run(3.3f) is 67 frames, or 3.35 s: the static is over and day 1's message, at index 0,
        // is typed out.
        Run(3.3f);
        Assert.Equal(radio.dayMessages[0], radio.radioText.text);
        Run(3f);
        Assert.False(radio.radioText.gameObject.activeSelf);
    }

    [Fact]
    public void Radio_RefusedWithoutEnergy_AndRepeatsTheLastMessagePastTheList()
    {
        LoadRoom();
        var radio = RadioManager.Instance;
        Game.SpendEnergy(Game.energy);
        radio.Begin();
        SampleScene.Click("Слушать");
        // Without energy the button still hides, but no message appears.
        Assert.False(radio.listenButton.activeSelf);
        Run(1.5f);
        Assert.False(radio.radioText.gameObject.activeSelf);

        Game.Sleep();
        // A day two past the end of the list still gets the list's last message.
        Game.day = radio.dayMessages.Count + 2;
        radio.Begin();
        SampleScene.Click("Слушать");
        Run(3.3f);
        Assert.Equal(radio.dayMessages[radio.dayMessages.Count - 1], radio.radioText.text);
    }

    [Fact]
    public void Phone_CallsMom_AndHerLineFollowsTheReply()
    {
        LoadRoom();
        var phone = PhoneManager.Instance;
        WalkTo("Phone");
        Assert.True(phone.dialPanel.activeSelf && PhoneManager.IsPhoneOpen);
        SampleScene.Click("Позвонить маме");
        Assert.Equal("Мама", phone.callerNameText.text);
        Run(1f);
        // Mom's first line appears within a second of placing the call.
        Assert.Equal("Сынок, как ты там?", phone.messageLog.text);
        SampleScene.Click("PhoneReply1");
        Run(1.5f);
        // The log then holds only her answer to reply 1.
        Assert.Equal("Уезжай оттуда, прошу тебя!", phone.messageLog.text);
        SampleScene.Click("Положить трубку");
        Assert.False(phone.phonePanel.activeSelf || PhoneManager.IsPhoneOpen);
    }

    [Fact]
    public void Phone_FallbackLine_CallWithoutTurns_NoConnectionDay_AndADayPastTheList()
    {
        LoadRoom();
        var phone = PhoneManager.Instance;
        // A reply with no line of its own gets the caller's first line.
        phone.days[0].momCall.turns[1].callerMessages = new[] { "Вот и славно." };
        phone.Begin();
        SampleScene.Click("Позвонить маме");
        Run(1f);
        SampleScene.Click("PhoneReply1");
        Run(1f);
        Assert.Equal("Вот и славно.", phone.messageLog.text);
        SampleScene.Click("Положить трубку");

        // A call with no turns opens with an empty log.
        phone.days[0].randomCall.turns = new PhoneTurnDef[0];
        phone.Begin();
        SampleScene.Click("Случайный номер");
        Assert.Equal("", phone.messageLog.text);
        SampleScene.Click("Положить трубку");

        Game.day = 2;
        phone.Begin();
        // On day 2 only the no-connection message shows, with no dialer and no replies.
        Assert.Equal("Нет связи.", phone.messageLog.text);
        Assert.False(phone.dialPanel.activeSelf || phone.replyButtons[0].gameObject.activeSelf);
        SampleScene.Click("Положить трубку");

        Game.day = 3;
        phone.Begin();
        // Past the list neither panel opens, yet hanging up still closes the phone.
        Assert.False(phone.dialPanel.activeSelf || phone.callPanel.activeSelf);
        SampleScene.Click("Положить трубку");
        Assert.False(PhoneManager.IsPhoneOpen);
    }

    [Fact]
    public void Radar_ScanFindsTheDaysShip_CaptureOpensTheLog_AndTheFirstReplyOffersTheCourse()
    {
        LoadRoom();
        var radar = RadarManager.Instance;
        WalkTo("Radar");
        Assert.True(radar.radarPanel.activeSelf && RadarManager.IsRadarOpen);
        SampleScene.Click("Поиск");
        // A scan costs two points from full, which leaves 3.
        Assert.Equal(3, Game.energy);
        Assert.NotEmpty(Named<Image>("NoiseDot"));
        Run(4.5f);
        // Run(4.5f) is 91 frames: the scan's noise dots are gone and day 1's ship has been found.
        Assert.Empty(Named<Image>("NoiseDot"));
        Assert.True(radar.shipBlip.activeSelf);
        Assert.Equal(radar.ships[0].shipMessage, radar.newMessageText.text);

        SampleScene.Click("Захват");
        Frames(2);
        Assert.Equal("Чайка", radar.shipNameText.text);
        // StartsWith takes the expected prefix first, so this checks that the log, still being
        // typed, is a prefix of the ship's message.
        Assert.StartsWith(radar.messageLog.text, radar.ships[0].shipMessage);
        Assert.False(radar.plotCourseButton.gameObject.activeSelf);
        // A reply before the ship's message is typed out keeps all of it.
        SampleScene.Click("RadarReply0");
        Run(3f);
        // The finished log joins the ship's message, the reply and the ship's answer, each after a
        // blank line and each reply line led by its speaker's name.
        Assert.Equal(radar.ships[0].shipMessage + "\n\nВы: Держитесь, прокладываю курс.\n\nЧайка: Спасибо, маяк!", radar.messageLog.text);
        Assert.True(radar.plotCourseButton.gameObject.activeSelf);
    }

    [Fact]
    public void Radar_RefusedScan_KarmaOnceADay_FollowUpOnce_AndNoCaptureWithoutAShip()
    {
        LoadRoom();
        var radar = RadarManager.Instance;
        Game.SpendEnergy(Game.energy - 1);
        radar.Begin();
        SampleScene.Click("Поиск");
        // With one point left the two-point scan is refused; the button stays usable and nothing
        // is spent.
        Assert.True(radar.searchButton.interactable);
        Assert.Equal(1, Game.energy);
        Game.energy = Game.maxEnergy;
        SampleScene.Click("Поиск");
        Run(4.5f);

        radar.CompleteCourse();
        radar.CompleteCourse();
        // Completing the course twice pays rescueKarma only once.
        Assert.Equal(radar.rescueKarma, Game.karma);

        // The radar stays alive overnight; the new day's scan starts afresh.
        Game.Sleep();
        radar.OnClosePanelButton();
        radar.Begin();
        Assert.True(radar.searchButton.interactable);
        Assert.False(radar.shipBlip.activeSelf || radar.captureButton.gameObject.activeSelf);
        // On the next day the reopened radar shows the ship's follow-up instead of a blip or a
        // capture button.
        Assert.Equal(radar.ships[0].nextDayMessage, radar.newMessageText.text);
        Run(4.5f);
        Assert.False(radar.newMessagePanel.activeSelf);
        radar.OnClosePanelButton();
        radar.Begin();
        // The follow-up shows once, and reopening after it hides doesn't bring it back.
        Assert.False(radar.newMessagePanel.activeSelf);

        // Day 2 has no ship: the blip shows, but there is nothing to capture.
        SampleScene.Click("Поиск");
        Run(4.5f);
        Assert.True(radar.shipBlip.activeSelf);
        Assert.False(radar.captureButton.gameObject.activeSelf);
    }

    [Fact]
    public void Course_DraggedToThePort_LeavesATrail_AndCompletesTheCourse()
    {
        LoadRoom();
        var radar = RadarManager.Instance;
        radar.Begin();
        radar.OnPlotCourseButton();
        var game = radar.coursePanel.GetComponent<CourseMiniGame>();
        // The route points and the port are offsets from the play area's position.
        Vector2 area = game.playArea.position;
        // Round the obstacles' side of the field, which they cannot reach in these frames.
        Vector2[] route = { new Vector2(0f, -170f), new Vector2(-320f, -170f), new Vector2(-320f, 0f), new Vector2(-320f, 170f) };
        foreach (var point in route)
        {
            Host.SetMouse(area + point, true);
            Frames(1);
        }
        // Each held frame at a new point drops one trail dot, so 4 points leave 4 dots.
        Assert.Equal(route.Length, Named<RectTransform>("TrailDot").Length);

        Host.SetMouse(area + game.port.anchoredPosition, true);
        Frames(1);
        // Reaching the port closes the course panel, pays the karma and appends the course note to
        // the log.
        Assert.False(radar.coursePanel.activeSelf);
        Assert.Equal(radar.rescueKarma, Game.karma);
        Assert.EndsWith("[Курс проложен. Корабль движется в безопасное место.]", radar.messageLog.text);
    }

    [Fact]
    public void Course_ObstaclesBounceInside_AHitLoses_RetryStartsAFreshRound_AndExitClosesTheRadar()
    {
        LoadRoom();
        var radar = RadarManager.Instance;
        radar.Begin();
        radar.OnPlotCourseButton();
        var game = radar.coursePanel.GetComponent<CourseMiniGame>();
        Run(10f);
        Rect field = game.playArea.rect;
        // After 201 frames every obstacle is still inside the field's rect.
        Assert.All(Named<RectTransform>("Obstacle"), o =>
        {
            Assert.InRange(o.anchoredPosition.x, field.xMin, field.xMax);
            Assert.InRange(o.anchoredPosition.y, field.yMin, field.yMax);
        });

        // A very large collision radius turns any movement into a hit, so the 20-pixel move loses
        // at once.
        game.collisionRadius = 10000f;
        Vector2 start = game.ship.anchoredPosition;
        Host.SetMouse((Vector2)game.playArea.position + start + new Vector2(20f, 0f), true);
        Frames(1);
        Assert.True(game.resultPanel.activeSelf);
        Assert.Equal("Маршрут не проложен", game.resultText.text);

        SampleScene.Click("Ещё раз");
        Assert.False(game.resultPanel.activeSelf);
        Assert.Equal(start, game.ship.anchoredPosition);
        Assert.Equal(game.obstacleCount, Named<RectTransform>("Obstacle").Length);
        // Retry puts the ship back at its start, respawns the full obstacle count and clears the
        // trail.
        Assert.Empty(Named<RectTransform>("TrailDot"));

        SampleScene.Click("Выход");
        Assert.False(radar.coursePanel.activeSelf || RadarManager.IsRadarOpen);
    }
}
