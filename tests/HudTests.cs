/*
 * Drives the HUD through Example.Build and Example.Command, then checks GameConstant, PlayerPrefs,
 * the created objects and engine statics such as Time.timeScale and AudioListener.volume. Each
 * test begins with Build, which clears prefs and resets the level number, so a test depends only
 * on what it passes to Build or sets itself. A module initializer starts AdServer on a free
 * loopback port and points http_proxy at it before any test runs, so the HUD's web requests are
 * answered from the temporary folder ads. The banner test writes the served files there.
 */
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The engine's state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class HudTests
{
    static string ads = Directory.CreateTempSubdirectory().FullName;

    // .NET reads the proxy once, before the first request: every scene asks the ad server stand-in.
    [ModuleInitializer]
    internal static void StartAdServer()
    {
        // Port 0 lets the OS choose a free port. The listener is stopped after its port is read,
        // so AdServer can bind that port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        AdServer.Serve(port, ads);
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    /// <summary>
    /// Searches the player's objects rather than using GameObject.Find, so tests can also check
    /// objects that are inactive.
    /// </summary>
    static GameObject Named(string name)
    {
        return Player.objects.Find(o => o.name == name);
    }

    static bool Shown(string name)
    {
        return Named(name).activeSelf;
    }

    [Theory]
    [InlineData(1, 1, -590, -700, "199")]
    [InlineData(3, 0, 400, 350, "179")]
    public void LevelStartSetsUpTheHudAndStartsTheCountdown(int level, int on, float x, float y, string timer)
    {
        // These flags are set to true before Build, so the asserts below show that the HUD's
        // start-up clears them.
        GameConstant.winner = GameConstant.wl4 = GameConstant.gameFinish = true;
        GameConstant.finishType = 2;
        VehicleUI ui = Example.Build("levelNo=" + level, "gameMode=" + on, "snd=" + on, "music=" + on);
        Assert.Equal(new Vector3(x, y, 0), ui.gearBtn.transform.localPosition);
        Assert.False(GameConstant.winner || GameConstant.wl4 || GameConstant.gameFinish);
        Assert.Equal(0, GameConstant.finishType);
        // After start-up, every clickable name must have an onClick handler.
        foreach (string button in "reset moregame garebase cameraBtn playBtn pauseBtn tryAgain nextBtn mainMenu img close sndOn sndOff".Split(' '))
        {
            Assert.NotNull(Named(button).GetComponent<UIEventListener>().onClick);
        }
        Assert.Equal(on == 1, ui.music.GetComponent<AudioSource>().enabled);
        Assert.Equal(on == 1, ui.engineSnd.GetComponent<AudioSource>().enabled);
        Assert.Equal(on == 1, ui.timeOutSnd.GetComponent<AudioSource>().enabled);
        Assert.False(Shown("frontCam"));
        // Exactly one obstacle set is active, the level's own; for example, level 3 activates
        // obsArr[2].
        Assert.Equal(level, Array.FindIndex(ui.obsArr, o => o.activeSelf) + 1);
        Assert.Equal(1, ui.obsArr.Count(o => o.activeSelf));
        Assert.Equal("Level  " + level, ui.lvlTxt.text);
        Assert.Equal(timer, ui.timerTxt.GetComponent<UILabel>().text);
    }

    [Fact]
    public void CountdownStopsWhilePausedAndTimesOutAtZero()
    {
        VehicleUI ui = Example.Build("levelNo=9", "snd=1");
        Example.Command("wait 2");
        Example.Command("pauseBtn");
        Example.Command("wait 5");
        // "117" after two running frames and five paused ones means the paused frames took nothing
        // off the timer.
        Assert.Equal("117", ui.timerTxt.GetComponent<UILabel>().text);
        Example.Command("playBtn");
        Example.Command("wait 117");
        Assert.Equal("0", ui.timerTxt.GetComponent<UILabel>().text);
        // At "0" the level is not over yet; the next frame ends it with finishType 3.
        Assert.False(GameConstant.gameFinish);
        Example.Command("wait 1");
        Assert.True(GameConstant.gameFinish);
        Assert.Equal(3, GameConstant.finishType);
        Assert.True(ui.currentvehicle.rigidbody.isKinematic);
        Assert.True(ui.timeOutSnd.GetComponent<AudioSource>().isPlaying);
        Assert.False(ui.engineSnd.GetComponent<AudioSource>().enabled);
        Assert.True(ui.scrPanel.activeSelf && ui.timeOutScr.activeSelf);
    }

    [Fact]
    public void LevelCompleteSavesTheRatingAndUnlocksTheNextLevelOnce()
    {
        // starData holds nine '|'-separated ratings, one per level. Level 3's entry starts at 1
        // and the level pref at 3.
        VehicleUI ui = Example.Build("levelNo=3", "level=3", "snd=1", "starData=1|2|1|1|2|3|1|2|3");
        Example.Command("finish");
        // Finishing twice must still raise the level pref only once, from 3 to 4.
        Example.Command("finish");
        Assert.Equal("1|2|3|1|2|3|1|2|3", PlayerPrefs.GetString("starData"));
        Assert.Equal(4, PlayerPrefs.GetInt("level"));
        Assert.Equal(4, GameConstant.levelNo);
        Assert.Equal("Level 3 Complete", ui.popUpLvlTxt.text);
        Assert.True(ui.levelUpSnd.GetComponent<AudioSource>().isPlaying);
        Assert.True(ui.NextLvlBtn.activeSelf && ui.scrPanel.activeSelf && ui.winnerScr.activeSelf);
        Assert.False(ui.tryAgainBtn.activeSelf);
        Assert.True(ui.currentvehicle.rigidbody.isKinematic);
        Assert.Equal(2, GameConstant.finishType);
        Assert.Equal(-1, Screen.sleepTimeout);

        // A level pref that is already ahead (7) is not lowered by finishing level 5.
        Example.Build("levelNo=5", "level=7");
        Example.Command("finish");
        Assert.Equal(7, PlayerPrefs.GetInt("level"));

        // Finishing the last level plays the game-finish sound instead of the level-up sound and
        // wraps levelNo back to 1.
        ui = Example.Build("levelNo=9", "snd=1");
        Example.Command("finish");
        Assert.True(ui.gameFinishSnd.GetComponent<AudioSource>().isPlaying);
        Assert.False(ui.levelUpSnd.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, GameConstant.levelNo);
    }

    // Level 1 has 200 seconds, so a third is 66; 199 are left at the start.
    [Theory]
    [InlineData(133, "1")]
    [InlineData(132, "2")]
    [InlineData(67, "2")]
    [InlineData(66, "3")]
    public void StarRatingFollowsThirdsOfTheLevelTime(int seconds, string stars)
    {
        Example.Build();
        // In this data, "wait 66" leaves 133 seconds and gives 3 stars, while "wait 67" leaves 132
        // and gives 2.
        Example.Command("wait " + seconds);
        Example.Command("finish");
        // Prefs were cleared, so only level 1's entry is filled and the other eight are empty.
        Assert.Equal(stars + "||||||||", PlayerPrefs.GetString("starData"));
    }

    [Theory]
    [InlineData(3, true)]
    [InlineData(2, false)]
    public void ResetMovesTheVehicleToTheStartAndSetsTheWeather(int level, bool rain)
    {
        VehicleUI ui = Example.Build("levelNo=" + level);
        Example.Command("reset");
        // Level 3 expects the start point (200, 2, 100); level 3 should show rain and level 2
        // snow.
        Assert.Equal(ui.levels[level - 1].transform.position, ui.currentvehicle.transform.position);
        Assert.Equal(32.7f, ui.currentvehicle.transform.rotation.eulerAngles.y);
        Assert.Equal(rain, ui.rain.activeSelf);
        Assert.Equal(!rain, ui.snow.activeSelf);
    }

    [Fact]
    public void GearSwitchesBetweenForwardAndReverse()
    {
        Example.Build();
        // "garebase" is the gearBtn object's name from Example's buttonNames.
        Example.Command("garebase");
        Assert.Equal(-1, GameConstant.moveDic);
        Assert.True(!Shown("front") && Shown("backBtn"));
        Example.Command("garebase");
        Assert.Equal(1, GameConstant.moveDic);
        Assert.True(Shown("front") && !Shown("backBtn"));
    }

    [Fact]
    public void CameraButtonSwapsBackAndFrontCameras()
    {
        Example.Build();
        Example.Command("cameraBtn");
        Assert.True(!Shown("backCam") && Shown("frontCam"));
        Example.Command("cameraBtn");
        Assert.True(Shown("backCam") && !Shown("frontCam"));
    }

    [Theory]
    [InlineData(1, 0f, 1f)]
    [InlineData(0, 0.5f, 0.5f)]
    public void PauseAndResumeMuteOnlyWhenSoundIsOn(int snd, float pausedVolume, float resumedVolume)
    {
        Example.Build("snd=" + snd);
        // Set after Build, so it shows whether pausing touches the volume: with snd 0, 0.5 stays
        // unchanged.
        AudioListener.volume = 0.5f;
        Example.Command("pauseBtn");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Shown("pauseCollider") && Shown("playBtn") && !Shown("pauseBtn"));
        Assert.Equal(pausedVolume, AudioListener.volume);
        Example.Command("playBtn");
        Assert.Equal(1, Time.timeScale);
        Assert.True(!Shown("pauseCollider") && !Shown("playBtn") && Shown("pauseBtn"));
        Assert.Equal(resumedVolume, AudioListener.volume);
    }

    [Fact]
    public void SoundButtonsTurnSoundOffAndOn()
    {
        VehicleUI ui = Example.Build("snd=1");
        // Clicking sndOn turns sound off and shows sndOff in its place.
        Example.Command("sndOn");
        Assert.True(!Shown("sndOn") && Shown("sndOff"));
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("snd"));
        Assert.False(ui.engineSnd.GetComponent<AudioSource>().enabled);
        Example.Command("sndOff");
        Assert.True(Shown("sndOn") && !Shown("sndOff"));
        Assert.Equal(1, AudioListener.volume);
        Assert.Equal(1, PlayerPrefs.GetInt("snd"));
        Assert.True(ui.engineSnd.GetComponent<AudioSource>().enabled);
    }

    [Fact]
    public void LeavingButtonsLoadTheirScenes()
    {
        Example.Build();
        foreach (string button in new[] { "tryAgain", "close", "finish", "nextBtn" })
        {
            // Loading mainMenu before each step makes every following assertion see a scene
            // change.
            Example.Command("mainMenu");
            Assert.Equal("mainMenu", Application.loadedLevel);
            Example.Command(button);
            // "finish" is a Command keyword, not a button, so the scene is expected to stay
            // mainMenu.
            Assert.Equal(button == "finish" ? "mainMenu" : "loadingPage", Application.loadedLevel);
        }
    }

    [Fact]
    public void MoreGamesOpensTheStoreSearch()
    {
        Example.Build();
        Example.Command("moregame");
        Assert.Equal("market://search?q=pub:Sample+Studio", Application.openedURL);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AdMobBannerShowsOnAndroidOnly(bool android)
    {
        // Passes a harmless default argument so both cases call Build with one argument.
        Example.Build(android ? "android" : "levelNo=1");
        Assert.Equal(android, GameObject.Find("AdmobVNTISObject").GetComponent<AdmobVNTIS>().bannerShown);
    }

    [Fact]
    public void BackgroundReleasesTheThrottleAndBrakes()
    {
        VehicleUI ui = Example.Build();
        VehicleControl control = ui.currentvehicle.GetComponent<VehicleControl>();
        // Start from full throttle and no brake, so the change made by going to the background is
        // visible.
        control.updateVert(1);
        control.updateBrake(0);
        Example.Command("background");
        Assert.Equal(0, control.throttle);
        Assert.Equal(1, control.brake);
    }

    [Fact]
    public void CrossPromotionBannerShowsTheServedAd()
    {
        // The HUD's ad request is answered with "package###image URL". Through the proxy, the
        // image URL's path maps to ads/banner.png.
        string xml = Path.Join(ads, "ads_xml", "xml.php");
        Directory.CreateDirectory(Path.GetDirectoryName(xml));
        File.WriteAllText(Path.Join(ads, "banner.png"), "image");
        File.WriteAllText(xml, "com.example.racer###http://ads.example/banner.png");
        VehicleUI ui = Example.Build();
        Example.Command("wait 2");
        Assert.NotNull(ui.img.GetComponent<UITexture>().mainTexture);
        Example.Command("img");
        // The store link uses the package written before "###".
        Assert.Equal("market://details?id=com.example.racer", Application.openedURL);

        // Without "###", no banner is shown and img is hidden.
        File.WriteAllText(xml, "com.example.racer");
        ui = Example.Build();
        Example.Command("wait 2");
        Assert.False(ui.img.activeSelf);

        // With the file removed, AdServer answers 404; the error goes to standard error, which is
        // captured here.
        File.Delete(xml);
        StringWriter log = new StringWriter();
        Console.SetError(log);
        ui = Example.Build();
        Example.Command("wait 2");
        Assert.Contains("WWW Error: Response status code does not indicate success: 404", log.ToString());
        Assert.False(ui.img.activeSelf);
    }
}
