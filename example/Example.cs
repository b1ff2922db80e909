// The Unity player's part: builds the level's scene, runs its frames and clicks its buttons.
using System.Reflection;
using UnityEngine;

/// <summary>
/// Static harness that keeps one HUD in ui; Build must run before Command or Status, because both
/// read ui and Status dereferences it at once.
/// </summary>
public static class Example
{
    /// <summary>
    /// Replaced on every Build call, so Command and Status always act on the most recent build.
    /// </summary>
    static VehicleUI ui;

    // Buttons are named as VehicleUI.OnBtnClick's cases; other objects as their fields.
    static Dictionary<string, string> buttonNames = new Dictionary<string, string>
    {
        { "resetss", "reset" }, { "gearBtn", "garebase" }, { "camChangeBtn", "cameraBtn" },
        { "homeBtn", "mainMenu" }, { "topLeftBtn", "close" }, { "NextLvlBtn", "nextBtn" },
        { "tryAgainBtn", "tryAgain" }, { "moreGameBtn", "moregame" }, { "sndOnBtn", "sndOn" }, { "sndOffBtn", "sndOff" }
    };

    // What the game shows later.
    static string[] hidden = { "backBtn", "playBtn", "pauseCollider", "scrPanel", "crashScr", "winnerScr",
        "timeOutScr", "loading", "NextLvlBtn", "sndOffBtn", "rain", "snow" };

    /// <summary>
    /// Status lists, in this order, each of these names for which GameObject.Find returns an
    /// object; any other object never appears under "shown".
    /// </summary>
    static string[] toggled = ("front backBtn playBtn pauseBtn pauseCollider sndOn sndOff scrPanel winnerScr"
        + " timeOutScr nextBtn tryAgain img rain snow backCam frontCam").Split(' ');

    // Arguments: levelNo=N, android, pref=value.
    public static VehicleUI Build(params string[] args)
    {
        // Clears the player's objects, every pref, the level number and the platform first, so
        // nothing carries over from an earlier Build call.
        Player.Forget();
        PlayerPrefs.DeleteAll();
        GameConstant.levelNo = 1;
        Application.platform = RuntimePlatform.LinuxPlayer;
        // Each argument is split on '='; for example "snd=1" sets the int pref snd to 1,
        // "levelNo=3" sets GameConstant.levelNo, and "android" alone switches the platform. Any
        // other word without '=' has no arg[1] and throws IndexOutOfRangeException.
        foreach (string[] arg in args.Select(a => a.Split('=')))
        {
            if (arg[0] == "android")
            {
                Application.platform = RuntimePlatform.Android;
            }
            else if (arg[0] == "levelNo")
            {
                // int.Parse throws FormatException if the value is not a number.
                GameConstant.levelNo = int.Parse(arg[1]);
            }
            else if (int.TryParse(arg[1], out int value))
            {
                PlayerPrefs.SetInt(arg[0], value);
            }
            else
            {
                PlayerPrefs.SetString(arg[0], arg[1]);
            }
        }

        // Reflection creates one object for each public GameObject field declared on VehicleUI
        // itself; component-typed fields are skipped here and filled in below.
        ui = new GameObject("HUD").AddComponent<VehicleUI>();
        foreach (FieldInfo field in typeof(VehicleUI).GetFields()
            .Where(f => f.FieldType == typeof(GameObject) && f.DeclaringType == typeof(VehicleUI)))
        {
            // The object is named from buttonNames when the field is listed there. For example,
            // the field gearBtn becomes "garebase", which is the name Command must be given to
            // click it.
            GameObject go = new GameObject(buttonNames.GetValueOrDefault(field.Name, field.Name));
            // hidden is checked by field name, not object name, so NextLvlBtn (the object
            // "nextBtn") starts inactive.
            go.SetActive(!hidden.Contains(field.Name));
            field.SetValue(ui, go);
        }
        // Each sound object gets an AudioSource, so Status's sound lists and the tests'
        // GetComponent<AudioSource> calls find one.
        foreach (GameObject sound in new[] { ui.music, ui.soundAcc, ui.breaksnd, ui.engineSnd, ui.crashSnd,
            ui.timeOutSnd, ui.levelUpSnd, ui.gameFinishSnd })
        {
            sound.AddComponent<AudioSource>();
        }
        ui.music.GetComponent<AudioSource>().enabled = false; // Start turns it on from the pref
        // Status reads the UILabel on timerTxt and the UITexture on img, so without these two
        // components it would throw.
        ui.timerTxt.AddComponent<UILabel>();
        ui.img.AddComponent<UITexture>();
        // These fields hold components rather than GameObjects, so the reflection loop left them
        // unset.
        ui.lvlTxt = new GameObject("lvlTxt").AddComponent<UILabel>();
        ui.popUpLvlTxt = new GameObject("popUpLvlTxt").AddComponent<UILabel>();
        ui.dlog = new GameObject("dlog").AddComponent<UILabel>();
        ui.arrowObj = new GameObject("arrow").AddComponent<ArrowDirection>();
        ui.lightArr = new[] { new GameObject("light") };
        ui.leftPivat = new GameObject("leftPivat").transform;
        ui.leftPivat.localPosition = new Vector3(-600, 700, 0);
        ui.rightPivat = new GameObject("rightPivat").transform;
        ui.rightPivat.localPosition = new Vector3(600, -300, 0);
        // Status reads this Rigidbody's isKinematic and this VehicleControl's throttle and brake.
        ui.currentvehicle.AddComponent<Rigidbody>();
        ui.currentvehicle.AddComponent<VehicleControl>();
        // The front camera is not a field; it is found by its name "frontCam", which matches the
        // entry in toggled.
        new GameObject("frontCam").AddComponent<Camera>().transform.parent = ui.currentvehicle.transform;
        ui.cm = new GameObject("backCam").AddComponent<Camera>();
        // Status looks this object up by this exact name, so renaming it breaks Status.
        new GameObject("AdmobVNTISObject").AddComponent<AdmobVNTIS>();
        // Nine obstacle sets start inactive. Status reports the index of the first active one plus
        // 1, which gives 0 when none is active.
        ui.obsArr = new GameObject[9];
        ui.levels = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            ui.obsArr[i] = new GameObject("obstacles" + (i + 1));
            ui.obsArr[i].SetActive(false);
            ui.levels[i] = new GameObject("start" + (i + 1));
            // Start points are spaced by level; for example, level 3 uses levels[2] at (200, 2,
            // 100).
            ui.levels[i].transform.position = new Vector3(100 * i, 2, 50 * i);
        }
        // Runs the first frame with 0 where "wait" passes 1; the tests read the HUD's start-up
        // results right after this (level 1 shows timer "199").
        Player.Frame(0);
        return ui;
    }

    // A button's name clicks it; "wait N", "finish", "background" and "foreground" do the rest.
    public static string Command(string line)
    {
        // Main trims each line before it gets here, so "wait 5" splits into "wait" and "5". "wait"
        // with no count throws.
        string[] words = line.Split(' ');
        if (words[0] == "wait")
        {
            // In the tests, each Frame(1) lowers the timer by one: at "117", "wait 117" reaches
            // "0".
            for (int i = 0; i < int.Parse(words[1]); i++)
            {
                Player.Frame(1);
            }
        }
        else if (line == "finish")
        {
            // Only raises the flag; the HUD reacts during the frame that follows.
            GameConstant.winner = true;
            Player.Frame(0);
        }
        else if (line == "background" || line == "foreground")
        {
            // Sends true for "background" and false for "foreground"; the tests expect
            // "background" to release the throttle and set the brake.
            ui.gameObject.SendMessage("OnApplicationPause", line == "background");
        }
        else
        {
            // Any other line is taken as an object name. An object that is not found, or that has
            // no UIEventListener, returns a message instead of the status.
            GameObject button = GameObject.Find(line);
            UIEventListener listener = button == null ? null : button.GetComponent<UIEventListener>();
            if (listener == null)
            {
                return "no button '" + line + "' is shown";
            }
            // Invoking onClick throws NullReferenceException if the HUD never registered a handler
            // for this object.
            listener.onClick(button);
        }
        return Status();
    }

    /// <summary>
    /// Builds one line of fields joined by " | ", read after each command and by the tests' console
    /// runs.
    /// </summary>
    public static string Status()
    {
        Transform vehicle = ui.currentvehicle.transform;
        VehicleControl control = ui.currentvehicle.GetComponent<VehicleControl>();
        // A lazy query over the player's objects; it is enumerated twice, once for enabled sources
        // and once for playing ones.
        var sounds = Player.objects.Select(o => o.GetComponent<AudioSource>()).Where(a => a != null);
        return ui.lvlTxt.text + " | timer " + ui.timerTxt.GetComponent<UILabel>().text
            + " | obstacles " + (Array.FindIndex(ui.obsArr, o => o.activeSelf) + 1)
            + $" | gear at {ui.gearBtn.transform.localPosition.x},{ui.gearBtn.transform.localPosition.y} moveDic {GameConstant.moveDic}"
            + " | shown: " + string.Join(" ", toggled.Where(n => GameObject.Find(n) != null))
            + $" | finishType {GameConstant.finishType} gameFinish {GameConstant.gameFinish} kinematic {ui.currentvehicle.rigidbody.isKinematic}"
            + $" | popup '{ui.popUpLvlTxt.text}' starData '{PlayerPrefs.GetString("starData")}' level {PlayerPrefs.GetInt("level")} levelNo {GameConstant.levelNo}"
            + $" | vehicle at {vehicle.position.x},{vehicle.position.y},{vehicle.position.z} yaw {vehicle.rotation.eulerAngles.y}"
            + $" | timeScale {Time.timeScale} volume {AudioListener.volume} snd {PlayerPrefs.GetInt("snd")}"
            + " | sound on: " + string.Join(" ", sounds.Where(a => a.enabled).Select(a => a.gameObject.name))
            + " | played: " + string.Join(" ", sounds.Where(a => a.isPlaying).Select(a => a.gameObject.name))
            + $" | loaded {Application.loadedLevel} opened {Application.openedURL}"
            + $" | banner texture {ui.img.GetComponent<UITexture>().mainTexture != null}"
            + $" AdMob {GameObject.Find("AdmobVNTISObject").GetComponent<AdmobVNTIS>().bannerShown}"
            + $" | throttle {control.throttle} brake {control.brake} | sleepTimeout {Screen.sleepTimeout}";
    }

    /// <summary>
    /// Builds from the command-line arguments, prints the starting status, then runs one command
    /// per input line until end of input.
    /// </summary>
    static void Main(string[] args)
    {
        Build(args);
        Console.WriteLine(Status());
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine(Command(line.Trim()));
        }
    }
}
