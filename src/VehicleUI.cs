/*
 * Runs one driving level's in-game HUD: it sets up buttons, audio and cameras from saved
 * preferences, counts down a per-level timer, and shows the win or time-out panel. Shared
 * GameConstant flags link it to the rest of the game. LateUpdate watches GameConstant.winner, and
 * the timer coroutine sets gameFinish on time-out, which also stops it. On a win, the star rating
 * is saved before the level number advances. A separate web request fetches a package id and an
 * image URL for a clickable promo picture.
 */
using UnityEngine;
using System.Collections;
using System;

public class VehicleUI : MonoBehaviour
{
    public GameObject img;
    /// <summary>
    /// Package id from the first "###"-separated piece of the web response; the promo image click
    /// opens it in the store.
    /// </summary>
    string package;
    public GameObject rain;
    public GameObject snow;
    public GameObject currentvehicle;
    public GameObject gearBtn;
    public GameObject front;
    public GameObject backBtn;
    public GameObject playBtn;
    public GameObject pauseBtn;
    public GameObject camChangeBtn;
    public GameObject pauseCollider;
    public GameObject resetss;
    public GameObject timerTxt;
    RaycastHit hit;
    public Camera cm;
   private VehicleControl vhCtr;
    public UILabel dlog;
    GameObject firstCam;
    GameObject secondCam;
    public GameObject music;
    public GameObject soundAcc;
    public GameObject breaksnd;
    public GameObject engineSnd;
    public GameObject crashSnd;
    public GameObject timeOutSnd;
    public GameObject levelUpSnd;
    public GameObject gameFinishSnd;
    public GameObject scrPanel;
    public GameObject crashScr;
    public GameObject winnerScr;
    public GameObject timeOutScr;
    public GameObject loading;
    public GameObject homeBtn;

    public GameObject moreGameBtn;
    public GameObject tryAgainBtn;
    public GameObject NextLvlBtn;
    public GameObject[] obsArr;
   
    bool mouseIsUp = true;
    /// <summary>
    /// Finger ids use -1 for "no finger tracked"; OnApplicationPause resets them to that value.
    /// </summary>
    int acciFingId = -1;
    int steerFingId = -1;
    int brkFingId = -1;
    public UILabel lvlTxt;
    public UILabel popUpLvlTxt;
    public ArrowDirection arrowObj;
    public GameObject[] lightArr;
    public Transform rightPivat;
    public Transform leftPivat;
    public GameObject sndOffBtn;
    public GameObject sndOnBtn;
    /// <summary>
    /// Seconds on the countdown before the per-level cut in Start, 10 seconds for each level after
    /// the first.
    /// </summary>
    int baseTime = 200;
   
    public GameObject topLeftBtn;
    public GameObject[] levels;

    AdmobVNTIS admobBanner;
    AdmobVNTIS_Interstitial admobInterstitial;

    float angle;

    /// <summary>
    /// Saves a 1 to 3 star rating for the current level into the "|"-separated "starData"
    /// preference. Every other slot is written back unchanged. Level 1 has a base of 200 seconds
    /// and onestar 66. A remTime of 50 gives "1", 100 gives "2" and 150 gives "3", so more time
    /// left never means fewer stars.
    /// </summary>
    void postStarData(int remTime)
    {
        // With nothing saved yet, the nine null slots add as empty text, so level 3 with two stars
        // is saved as "||2||||||".
        string[] starSlots = new string[9];
        string savedStarData = PlayerPrefs.GetString("starData");
        if (savedStarData != string.Empty)
        {
            starSlots = savedStarData.Split('|');
            Debug.Log(starSlots.Length);
        }
          
        int baseLvlTime=200-(10*(GameConstant.levelNo-1));
        // baseLvlTime / 3 is integer division done before rounding, so 190 gives 63.
        int onestar = Mathf.RoundToInt(baseLvlTime / 3);
        string latestStarData = string.Empty;
        if (onestar >= remTime)
        {
            latestStarData = "1";
        }
        else if (onestar*2 >= remTime && onestar<remTime)
        {
            latestStarData = "2";
        }
        else if (onestar*3 >= remTime &&onestar*2<remTime)
        {
            latestStarData = "3";
        }

       
        string newStarData=string.Empty;
        // The slot count follows whatever was saved, so the rebuilt string keeps the same number
        // of separators.
        for (int i = 0; i < starSlots.Length; i++)
        {
            if (i == GameConstant.levelNo-1)
            {
                newStarData += latestStarData;
            }
            else
            {
                newStarData += starSlots[i];
            }

            if (i < starSlots.Length - 1)
            {
                newStarData += "|";
            }

        }
        Debug.Log("result" + newStarData);
       PlayerPrefs.SetString("starData", newStarData);
    }
 
    
	void Start ()
	{
        if (Application.platform == RuntimePlatform.Android)
        {
            // The banner object is looked up and shown only on Android; on other platforms
            // admobBanner stays unset.
            admobBanner = (AdmobVNTIS) GameObject.Find("AdmobVNTISObject").GetComponent("AdmobVNTIS");
          
            admobBanner.showBanner();
        }
         // gameMode 1 puts the gear button near the left pivot, and any other mode puts it near
         // the right pivot.
         if (PlayerPrefs.GetInt("gameMode") == 1)
        {
            gearBtn.transform.localPosition=new Vector3(leftPivat.transform.localPosition.x + 10, leftPivat.transform.localPosition.y -1400,leftPivat.transform.localPosition.z);
        }
        else
        {
            gearBtn.transform.localPosition = new Vector3(rightPivat.transform.localPosition.x - 200, rightPivat.transform.localPosition.y + 650, rightPivat.transform.localPosition.z);
        }

        // These flags are static and outlive scene loads, so they are cleared here before the
        // level can end.
        GameConstant.winner = false;
        GameConstant.wl1 = false;
        GameConstant.wl2 = false;
        GameConstant.wl3 = false;
        GameConstant.wl4 = false;
        GameConstant.gameFinish = false;

        // All buttons share one handler, which switches on the GameObject's name, so each name
        // must match a case in OnBtnClick.
        UIEventListener.Get(topLeftBtn).onClick += OnBtnClick;
        
        UIEventListener.Get(playBtn).onClick +=OnBtnClick;
        UIEventListener.Get(pauseBtn).onClick +=OnBtnClick;
        UIEventListener.Get(camChangeBtn).onClick +=OnBtnClick;
        UIEventListener.Get(gearBtn).onClick +=OnBtnClick;
        UIEventListener.Get(homeBtn).onClick +=OnBtnClick;
        UIEventListener.Get(NextLvlBtn).onClick +=OnBtnClick;
        UIEventListener.Get(tryAgainBtn).onClick +=OnBtnClick;
        UIEventListener.Get(moreGameBtn).onClick +=OnBtnClick;
        UIEventListener.Get(sndOnBtn).onClick +=OnBtnClick;
        UIEventListener.Get(sndOffBtn).onClick +=OnBtnClick;
        UIEventListener.Get(resetss).onClick +=OnBtnClick;
		UIEventListener.Get(img).onClick += OnBtnClick;

        WWW www = new WWW("http://ads.example/ads_xml/xml.php");

        StartCoroutine(WaitForRequest(www));

        if (PlayerPrefs.GetInt("music") == 0)
        {
            music.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            music.GetComponent<AudioSource>().enabled = true;
        }


        // With sound off, all five effect sources are disabled; with sound on, only the engine is
        // enabled here.
        if (PlayerPrefs.GetInt("snd") == 0)
        {
            engineSnd.GetComponent<AudioSource>().enabled = false;
            crashSnd.GetComponent<AudioSource>().enabled = false;
            timeOutSnd.GetComponent<AudioSource>().enabled = false;
            levelUpSnd.GetComponent<AudioSource>().enabled = false;
            gameFinishSnd.GetComponent<AudioSource>().enabled = false;
        }
        else
        {
            engineSnd.GetComponent<AudioSource>().enabled = true;
        }
        GameConstant.finishType = 0;
        firstCam = GameObject.Find("backCam");
        // The front camera is found by a path under the vehicle object, so it must be a child
        // named frontCam.
        secondCam = GameObject.Find(currentvehicle.name + "/frontCam");
        secondCam.SetActive(false);
        vhCtr = currentvehicle.GetComponent<VehicleControl>();
        // Level 3 gives 200 - 20 = 180 seconds.
        baseTime = baseTime-((GameConstant.levelNo - 1) * 10);
        // levelNo must be from 1 to obsArr.Length, or this index throws.
        obsArr[GameConstant.levelNo-1].SetActive(true);
        lvlTxt.text ="Level  "+GameConstant.levelNo.ToString();
        // Started by name so that timeIEnum can restart itself the same way each second.
        StartCoroutine("timeIEnum");
        
    }



    
    void OnBtnClick(GameObject obj)
    {
        Debug.Log(obj.name);
        switch (obj.name)
        {
            case "reset":
               
                resets();
                break;
                
            case "moregame":
				Application.OpenURL ("market://search?q=pub:Sample+Studio");
                break;
             
                
            // Flips the driving direction: hiding front sets moveDic to -1 and shows the back
            // button, and the reverse restores 1.
            case "garebase":
                if (front.activeSelf)
                {
                    front.SetActive(false);
                    GameConstant.moveDic = -1;
                    backBtn.SetActive(true);


                }
                else
                {
                    front.SetActive(true);
                    GameConstant.moveDic = 1;
                    backBtn.SetActive(false);
                }
                break;
                
            case "cameraBtn":
                if (firstCam.activeSelf)
                {
                    firstCam.SetActive(false);
                    secondCam.SetActive(true);
                }
                else
                {
                    firstCam.SetActive(true);
                    secondCam.SetActive(false);
                }
                break;
                
            case "playBtn":
                playBtn.SetActive(false);
                pauseBtn.SetActive(true);
			// Restoring timeScale resumes physics and the countdown, because WaitForSeconds uses
			// scaled time.
			Time.timeScale = 1;
			pauseCollider.SetActive(false);
			// Volume is changed only when sound is on, so a muted game stays muted through pause
			// and resume.
			if (PlayerPrefs.GetInt("snd") == 1) {
				AudioListener.volume = 1;
			}
                break;
                
            case "pauseBtn":
			playBtn.SetActive(true);
			pauseCollider.SetActive(true);
                pauseBtn.SetActive(false);
                // A timeScale of 0 halts the countdown mid-wait, and pauseCollider is shown over
                // the screen.
                Time.timeScale = 0;
			if (PlayerPrefs.GetInt("snd") == 1) {
				AudioListener.volume = 0;
			}
                break;
            
            case "tryAgain":
                // Reloads through the loading page. After a win, levelNo has already been
                // advanced, so nextBtn loads the next level while tryAgain repeats the current
                // one.
                Application.LoadLevel("loadingPage");
                break;		
                    
            case "nextBtn":
                Application.LoadLevel("loadingPage");
                break;
            
            case "mainMenu":
                Application.LoadLevel("mainMenu");
                break;
            
            case "img":
                OpenthisUrl();
                break;
            
            case "close":
                Application.LoadLevel("loadingPage");
                break;
            
            // The button shown is the current state, so pressing "sndOn" mutes and saves snd as 0.
            case "sndOn":
			sndOnBtn.SetActive(false);
			sndOffBtn.SetActive(true);
                AudioListener.volume = 0;
			PlayerPrefs.SetInt("snd",0);
			engineSnd.GetComponent<AudioSource>().enabled = false;
                break;
            
            // Unmuting re-enables all five effect sources, unlike Start, which enables only the
            // engine.
            case "sndOff":
			sndOnBtn.SetActive(true);
			sndOffBtn.SetActive(false);
                AudioListener.volume = 1;
			PlayerPrefs.SetInt("snd",1);
			engineSnd.GetComponent<AudioSource>().enabled = true;
			crashSnd.GetComponent<AudioSource>().enabled = true;
			timeOutSnd.GetComponent<AudioSource>().enabled = true;
			levelUpSnd.GetComponent<AudioSource>().enabled = true;
			gameFinishSnd.GetComponent<AudioSource>().enabled = true;
                break;
        }
    }

   

    /// <summary>
    /// Latch so the win handling in LateUpdate runs once, although GameConstant.winner stays true.
    /// </summary>
    bool winSt;
    void LateUpdate()
    {
        // A value of -1 is SleepTimeout.NeverSleep, which keeps the screen on while driving.
        Screen.sleepTimeout = -1;
        if (GameConstant.winner && !winSt)
        {
            winSt = true;
            // Making the body kinematic freezes the vehicle so physics no longer moves it behind
            // the result panel.
            currentvehicle.rigidbody.isKinematic = true;
            GameConstant.gameFinish = true;
            GameConstant.finishType = 2;
            GameConstant.wl1 = false;
            GameConstant.wl2 = false;
            GameConstant.wl3 = false;
            GameConstant.wl4 = false;
            // Stars are saved before levelNo is incremented, so they go to the level just
            // completed.
            postStarData(baseTime);


            popUpLvlTxt.text="Level "+GameConstant.levelNo+" Complete";
            engineSnd.GetComponent<AudioSource>().enabled = false;
            if (GameConstant.levelNo < 9)
            {
                // Unlocks the next level only when the player beats their highest unlocked level,
                // so replaying an earlier level changes nothing.
                if (PlayerPrefs.GetInt("level") == GameConstant.levelNo )
                {
                    PlayerPrefs.SetInt("level", GameConstant.levelNo + 1);
                }

                levelUpSnd.GetComponent<AudioSource>().Play();
                GameConstant.levelNo += 1;
                NextLvlBtn.SetActive(true);
                tryAgainBtn.SetActive(false);
            }
            else if (GameConstant.levelNo == 9)
            {
                gameFinishSnd.GetComponent<AudioSource>().Play();
                GameConstant.levelNo = 1;
            }
            else
            {
                levelUpSnd.GetComponent<AudioSource>().Play();
            }
            scrPanel.SetActive(true);
            winnerScr.SetActive(true);
        }
    }

    /// <summary>
    /// Each run shows the decremented time, waits one second, then either ends the level at zero or
    /// starts a fresh copy of itself. Level 1 shows 199 at once, and shows 0 one second before the
    /// time-out panel appears. A finished game, won or timed out, stops the chain.
    /// </summary>
    IEnumerator timeIEnum()
    {
       
        baseTime--;
        timerTxt.GetComponent<UILabel>().text = baseTime.ToString();


        yield return new WaitForSeconds(1);
        if (!GameConstant.gameFinish)
        {
            if (baseTime == 0)
            {
                engineSnd.GetComponent<AudioSource>().enabled = false;
                timeOutSnd.GetComponent<AudioSource>().Play();
                currentvehicle.rigidbody.isKinematic = true;
                GameConstant.gameFinish = true;
                GameConstant.finishType = 3;
                scrPanel.SetActive(true);
                timeOutScr.SetActive(true);
            }
            else
            {
                StartCoroutine("timeIEnum");
            }
        }

    }

    /// <summary>
    /// Puts the vehicle back at the spawn transform for the current level, with a yaw of 32.7
    /// degrees. It turns on snow for levels 2, 5 and 6 and rain for the other levels up to 9. A
    /// levelNo outside 1 to 9 does nothing.
    /// </summary>
    public void resets()
    {
        if (GameConstant.levelNo == 1)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo-1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
        if (GameConstant.levelNo == 2)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            snow.SetActive(true);
        }
        if (GameConstant.levelNo == 3)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
        if (GameConstant.levelNo == 4)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
        if (GameConstant.levelNo == 5)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            snow.SetActive(true);
        }
        if (GameConstant.levelNo == 6)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            snow.SetActive(true);
        }
        if (GameConstant.levelNo == 7)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
        if (GameConstant.levelNo == 8)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
        if (GameConstant.levelNo == 9)
        {
            currentvehicle.transform.position = new Vector3(levels[GameConstant.levelNo - 1].transform.position.x, levels[GameConstant.levelNo - 1].transform.position.y, levels[GameConstant.levelNo - 1].transform.position.z);
            currentvehicle.transform.rotation = Quaternion.Euler(0, 32.7f, 0);
            rain.SetActive(true);
        }
    }
    
    IEnumerator loadScene(string loadscene)
    {
        // Collecting before the async load lets memory from the old scene be freed first.
        GC.Collect();
        AsyncOperation async = Application.LoadLevelAsync(loadscene);
        yield return async;
    }

    /// <summary>
    /// When the app goes to the background, throttle is set to 0 and full brake to 1. The tracked
    /// fingers are also cleared, so that on resume no touch is still treated as held.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
           
            vhCtr.updateVert(0);
            acciFingId = -1;
            vhCtr.updateBrake(1);
            brkFingId = -1;
        }
    }

    public void OpenthisUrl()
    {
		// Until the web response arrives, package is null and the link ends right after "id=".
		Application.OpenURL("market://details?id=" + package);
    }

    /// <summary>
    /// Waits for the ad response and splits it on "###": piece 0 becomes the package and piece 1
    /// the image URL. Any further pieces are only logged. On a request error, the promo image is
    /// hidden.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        string url = null;
        // check for errors
        if (www.error == null)
        {
            Debug.Log("WWW Ok!: " + www.data);

            string[] result = System.Text.RegularExpressions.Regex.Split(www.data, "###");

            for (int i = 0; i < result.Length; i++)
            {
                Debug.Log(result[i]);
                if (i == 0)
                {
                    package = result[i];
                }
                if (i == 1)
                {
                    url = result[i];
                }


            }
            Debug.Log("The package name::: " + package);
            Debug.Log("The package name::: " + url);
            StartCoroutine(RealLoadImage(package, url));
        }
        else
        {
            Debug.Log("WWW Error: " + www.error);
            img.SetActive(false);
        }
    }

    /// <summary>
    /// Downloads the promo picture and assigns it to the UITexture on img, or hides img if the
    /// download fails.
    /// </summary>
    private IEnumerator RealLoadImage(string package, string imageUrl)
    {
        WWW imageURLWWW = new WWW(imageUrl);
        yield return imageURLWWW;

        if (imageURLWWW.error == null)
        {
            img.GetComponent<UITexture>().mainTexture = imageURLWWW.texture;
        }
        else
        {
			img.SetActive(false);
        }
        yield return null;

    }
}
