/*
 * Routes the canvases' button, drag and press events to shared static state in GameUI, which holds
 * the screen state machine, coins, unlocks and settings that these handlers read and change. Most
 * handlers play a click sound, update GameUI fields and then call GameUI.setState to move between
 * title, stage select, character select, shop, options, ranking and multiplayer screens. Purchases
 * and unlocks take two steps: an opening handler fills and shows a confirmation overlay and
 * records what is being bought in popupType or tempPetID, and a finish handler checks the coin
 * balance again before spending. Static press flags and frame stamps let other code poll on-screen
 * buttons, and a singleton set in Start exposes this canvas's transform. Redeem codes go through a
 * web request coroutine that grants rewards according to the text it gets back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Prime31;
using I2.Loc;

public class UICanvases : MonoBehaviour
{
    public GameObject[] skillType;
    public GameObject[] playerDisplay;
    public GameObject[] btnList;
    public GameObject objCharSelect;
    /// <summary>
    /// Held-button flags for the on-screen A, B, X, Y and plus buttons; each press handler sets its
    /// flag and the matching release handler clears it, so other code can poll whether the button
    /// is down.
    /// </summary>
    public static bool isPressA;
    public static bool isPressB;
    public static bool isPressX;
    public static bool isPressY;
    public static bool isPressPlus;
    /// <summary>
    /// Set by btnDialogOK and never cleared here, so whatever reads it has to reset it to notice
    /// the next OK press.
    /// </summary>
    public static bool isPressOK;
    /// <summary>
    /// Frame number at which the play or multi button went down, written by pressPlay and
    /// pressMulti; the release handlers write 0, so 0 means not held and a nonzero value lets a
    /// reader measure how long the button has been held.
    /// </summary>
    public static int pressPlayFrame;
    public static int pressMultiFrame;
    private GameObject[] skillSlot = new GameObject[6];
    /// <summary>
    /// Records which upgrade popup is open (0, 1 or 2, matching btnBuy's type) so btnBuyFinish
    /// knows which stat to raise; btnCharBuy also writes 0 here.
    /// </summary>
    private int popupType;
    /// <summary>
    /// Pet waiting for unlock confirmation; -1 tells btnCharBuyFinish that the open unlock popup is
    /// for a character rather than a pet.
    /// </summary>
    private int tempPetID = -1;
    /// <summary>
    /// Singleton set in Start; getTransform and any other static access depend on Start having
    /// already run.
    /// </summary>
    public static UICanvases instance;
    /// <summary>
    /// Stops the continue purchase and the whoops cancel from running again while a continue
    /// purchase is under way; btnPurchaseContinue sets it and btnContinue clears it when it shows
    /// the whoops popup.
    /// </summary>
    public bool isBlockBtnContinueBuy;

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Returns the transform of the last UICanvases that ran Start; calling it before any Start has
    /// run dereferences a null instance.
    /// </summary>
    public static Transform getTransform()
    {
        return instance.transform;
    }

    public void btnRankings()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_RANKING);
    }

    public void btnCountry()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_COUNTRY);
    }

    public void btnBackRanking()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_TITLE);
    }

    public void btnBackCountry()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_RANKING);
    }

    /// <summary>
    /// Uses the name of the GameObject this component sits on as the country code, so each flag
    /// button has to be named after its country; the choice is saved at once before returning to
    /// the ranking screen.
    /// </summary>
    public void btnFlag()
    {
        Common.PlayForcedSound("click");
        GameUI.myCountry = name;
        GameUI.saveRecord();
        GameUI.setState(GameUI.ST_RANKING);
    }

    /// <summary>
    /// Each quest button sets questID before entering stage select and then points mapID at that
    /// quest's first stage, so the stage list opens on the quest's earliest map.
    /// </summary>
    public void BtnQuest1()
    {
        Common.PlayForcedSound("click");
        GameUI.questID = 1;
        GameUI.setState(GameUI.ST_STAGESELECT);
        GameUI.mapID = GameUI.getMinStageID(GameUI.questID);
    }

    public void BtnQuest2()
    {
        Common.PlayForcedSound("click");
        GameUI.questID = 2;
        GameUI.setState(GameUI.ST_STAGESELECT);
        GameUI.mapID = GameUI.getMinStageID(GameUI.questID);
    }

    public void BtnQuest3()
    {
        Common.PlayForcedSound("click");
        GameUI.questID = 3;
        GameUI.setState(GameUI.ST_STAGESELECT);
        GameUI.mapID = GameUI.getMinStageID(GameUI.questID);
    }

    /// <summary>
    /// Acts only on the disconnect-from-lobby screen, where OK drops the Photon connection, closes
    /// the overlay and goes back to the title; in any other state the press does nothing.
    /// </summary>
    public void btnOKPopup()
    {
        if (GameUI.state == GameUI.ST_DISCONNECTLOBBY)
        {
            PhotonMenu.getInstance().Disconnect();
            Destroy(GameUI.objOverlay);
            GameUI.setState(GameUI.ST_TITLE);
        }
    }

    /// <summary>
    /// The yes/no popup that btnStart shows on every tenth start press leads to doRate only while
    /// the title screen is active.
    /// </summary>
    public void btnYesPopup()
    {
        if (GameUI.state == GameUI.ST_TITLE)
        {
            Destroy(GameUI.objOverlay);
            GameUI.doRate();
        }
    }

    public void btnNoPopup()
    {
        Destroy(GameUI.objOverlay);
    }

    /// <summary>
    /// Disconnects before destroying the multiplayer UI and returning to the lobby state.
    /// </summary>
    public void btnBackMulti()
    {
        PhotonMenu.getInstance().Disconnect();
        Destroy(GameUI.objUI);
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_LOBBY);
    }

    /// <summary>
    /// The click plays only after the current state has run for more than ten frames, so handlers
    /// fired in the first ten frames of a state stay silent; the same check appears in the other
    /// option handlers.
    /// </summary>
    public void btnLeft()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        // The chosen button gets the yellow sprite and its partner the beige one, so the pair
        // works like a radio group; controlDirX becomes -1 here and +1 in btnRight.
        transform.Find("btnLeft").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnRight").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        GameUI.controlDirX = -1f;
    }

    public void btnRight()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnLeft").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnRight").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        GameUI.controlDirX = 1f;
    }

    /// <summary>
    /// The three sensitivity buttons form one radio group and set GameUI.sensitivity to 1, 1.5 or
    /// 2.
    /// </summary>
    public void btnSensitivity1()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        GameUI.sensitivity = 1f;
    }

    public void btnSensitivity2()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        GameUI.sensitivity = 1.5f;
    }

    public void btnSensitivity3()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnSensitivity1").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity2").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnSensitivity3").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        GameUI.sensitivity = 2f;
    }

    /// <summary>
    /// The ending unlocks only once this difficulty's unlocked stage is past the quest's last
    /// stage; with a last stage of 12, unlockedStage must be at least 13, otherwise the locked
    /// popup is shown.
    /// </summary>
    public void btnEnd()
    {
        Common.PlayForcedSound("click");
        // saveRecordID indexes unlockedStage, so progress is tracked per difficulty slot.
        if (GameUI.unlockedStage[GameUI.saveRecordID] < (GameUI.getMaxStageID(GameUI.questID) + 1))
        {
            Common.PlayForcedSound("noammo");
            GameUI.setOverlay(transform.Find("tsuistageselect/popupEndingLocked").gameObject, "btnOK");
        }
        else
        {
            GameUI.setState(GameUI.ST_END);
        }
    }

    /// <summary>
    /// Raises difficulty one step after finishing, capped at 1: 0 becomes 0.5, 0.5 becomes 1, and 1
    /// is left as it is.
    /// </summary>
    public void btnFinish()
    {
        Common.PlayForcedSound("click");
        if (GameUI.difficulty < 1)
        {
            GameUI.difficulty += 0.5f;
        }
        if (GameUI.isMulti)
        {
            GameUI.setState(GameUI.ST_LOBBY);
        }
        else
        {
            GameUI.setState(GameUI.ST_STAGESELECT);
        }
    }

    /// <summary>
    /// Only counts taps; whatever reacts to secretTapCount reads the count from GameUI.
    /// </summary>
    public void btnSecret()
    {
        GameUI.secretTapCount++;
    }

    public void btnEarn()
    {
        Common.PlayForcedSound("click");
        GameUI.CustomLog("btnEarnContinue");
        GameUI.showContinueAd();
    }

    /// <summary>
    /// With no continues left, the game is frozen with timeScale 0 and the whoops popup opens with
    /// focus on its yes button; otherwise one continue is spent, time resumes and msgBoxStatus
    /// tells the waiting game code that the player chose to continue.
    /// </summary>
    public void btnContinue()
    {
        if (GameUI.myContinue <= 0)
        {
            Common.PlayForcedSound("noammo");
            GameUI.msgBoxStatus = "continueWhoops";
            transform.Find("popupwhoops").gameObject.SetActive(true);
            GameUI.selectedButton = GameObject.Find("btnYes").GetComponent<Selectable>();
            GameUI.focusSelectedButton();
            Time.timeScale = 0;
            // Clears the purchase lock each time the whoops popup is shown, so a new purchase
            // attempt can start from it.
            isBlockBtnContinueBuy = false;
        }
        else
        {
            Common.PlayForcedSound("click");
            Time.timeScale = 1;
            GameUI.myContinue--;
            GameUI.msgBoxStatus = "continue";
            GameUI.CustomLog("btnContinue");
        }
    }

    /// <summary>
    /// Ignored while a continue purchase is in progress; otherwise hides the whoops popup and puts
    /// focus back on the continue button.
    /// </summary>
    public void btnContinueWhoopsCancel()
    {
        if (isBlockBtnContinueBuy)
        {
            return;
        }
        Common.PlayForcedSound("click");
        GameUI.msgBoxStatus = "continueWhoopsCancel";
        transform.Find("popupwhoops").gameObject.SetActive(false);
        GameUI.selectedButton = GameObject.Find("btnContinue").GetComponent<Selectable>();
        GameUI.focusSelectedButton();
    }

    /// <summary>
    /// Restores normal time because btnContinue may have paused it with timeScale 0, then reports
    /// the decision through msgBoxStatus.
    /// </summary>
    public void btnDontContinue()
    {
        Common.PlayForcedSound("click");
        Time.timeScale = 1;
        GameUI.msgBoxStatus = "dontContinue";
        GameUI.CustomLog("btnDontContinue");
    }

    /// <summary>
    /// The lock is set before the purchase request, so repeated taps cannot start a second
    /// purchase; a connecting popup stays visible while the purchaser works.
    /// </summary>
    public void btnPurchaseContinue()
    {
        if (isBlockBtnContinueBuy)
        {
            return;
        }
        Common.PlayForcedSound("click");
        isBlockBtnContinueBuy = true;
        transform.Find("popupConnecting").gameObject.SetActive(true);
        Purchaser.GetInstance().BuyProductID("toonshooters2continue", false);
        GameUI.CustomLog("btnPurchaseContinue");
    }

    /// <summary>
    /// Hides both the finish and whoops popups and points the selected button at the don't-continue
    /// button; it neither calls focusSelectedButton nor clears isBlockBtnContinueBuy.
    /// </summary>
    public void btnPurchaseContinueFail()
    {
        transform.Find("popupFinish").gameObject.SetActive(false);
        transform.Find("popupwhoops").gameObject.SetActive(false);
        GameUI.selectedButton = GameObject.Find("btnDontContinue").GetComponent<Button>();
    }

    /// <summary>
    /// Assumes the event is a pointer event; the pointer's movement since the previous event, in
    /// screen pixels, is copied into GameUI.dragVel for other code to read.
    /// </summary>
    public void OnDragZone(BaseEventData baseData)
    {
        PointerEventData data = (PointerEventData)baseData;

        GameUI.dragVel.x = data.delta.x;
        GameUI.dragVel.y = data.delta.y;
    }

    /// <summary>
    /// Finds the current language's index and steps back one, wrapping to the end; with languages
    /// English, French, German and French current, the index goes 1 to 0. If the current language
    /// is missing from the list the search ends at Count, and stepping back selects the last entry.
    /// </summary>
    public void btnLanguageLeft()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        List<string> languages = LocalizationManager.GetAllLanguages();
        int index = 0;
        while (index < languages.Count && languages[index] != LocalizationManager.CurrentLanguage)
        {
            index++;
        }
        // Step back from the found index; the check below wraps -1 around to the last language.
        index--;
        if (index < 0)
        {
            index = languages.Count - 1;
        }
        LocalizationManager.CurrentLanguage = languages[index];
        GameObject.Find("txtLanguage").GetComponent<Text>().text = LocalizationManager.CurrentLanguage;
    }

    /// <summary>
    /// Same search as btnLanguageLeft but steps forward and wraps; from German at index 2 the index
    /// becomes 3, which is at least Count, so it wraps to 0 (English). A current language missing
    /// from the list leaves the index past the end, which also wraps to 0.
    /// </summary>
    public void btnLanuageRight()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        List<string> languages = LocalizationManager.GetAllLanguages();
        int index = 0;
        while (index < languages.Count && languages[index] != LocalizationManager.CurrentLanguage)
        {
            index++;
        }
        index++;
        if (index >= languages.Count)
        {
            index = 0;
        }
        LocalizationManager.CurrentLanguage = languages[index];
        GameObject.Find("txtLanguage").GetComponent<Text>().text = LocalizationManager.CurrentLanguage;
    }

    /// <summary>
    /// The three quality buttons map to Unity quality levels 6, 7 and 8 (6 plus qualityLevel 0, 1
    /// or 2), so the project's quality settings have to define at least nine levels. Unlike the
    /// click, btnclick plays whatever the state frame count is.
    /// </summary>
    public void btnFast()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        Common.PlayForcedSound("btnclick");
        GameUI.qualityLevel = 0;
        QualitySettings.SetQualityLevel(6 + GameUI.qualityLevel);
    }

    public void btnGood()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        Common.PlayForcedSound("btnclick");
        GameUI.qualityLevel = 1;
        QualitySettings.SetQualityLevel(6 + GameUI.qualityLevel);
    }

    public void btnBest()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnQuality0").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality1").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnQuality2").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        Common.PlayForcedSound("btnclick");
        GameUI.qualityLevel = 2;
        QualitySettings.SetQualityLevel(6 + GameUI.qualityLevel);
    }

    /// <summary>
    /// Sound and music toggles only set the GameUI flags and button sprites; nothing is saved until
    /// btnBackOptions calls saveRecord.
    /// </summary>
    public void btnSFXOn()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnSFXon").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnSFXoff").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        GameUI.hasSound = true;
    }

    public void btnSFXOff()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnSFXon").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnSFXoff").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        GameUI.hasSound = false;
    }

    public void btnMusicOn()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnMusicOn").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        transform.Find("btnMusicOff").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        GameUI.hasMusic = true;
    }

    public void btnMusicOff()
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        transform.Find("btnMusicOn").GetComponent<Image>().sprite = Resources.Load("btnbeige", typeof(Sprite)) as Sprite;
        transform.Find("btnMusicOff").GetComponent<Image>().sprite = Resources.Load("btnyellowsquare", typeof(Sprite)) as Sprite;
        GameUI.hasMusic = false;
    }

    public void btnBackOptions()
    {
        Common.PlayForcedSound("click");
        GameUI.saveRecord();
        GameUI.setState(GameUI.ST_TITLE);
    }

    /// <summary>
    /// The pause sound plays even when the game is already paused, but the early return keeps a
    /// second pause menu from being created. In multiplayer, time is not frozen.
    /// </summary>
    public void btnPause()
    {
        Common.PlayForcedSound("pause1");
        if (GameUI.isPaused)
        {
            return;
        }
        GameUI.isPaused = true;
        GameUI.objPauseMenu = Instantiate(GameUI.GetInstance().objPause, Vector3.zero, Quaternion.identity);
        if (!GameUI.isMulti)
        {
            Time.timeScale = 0;
        }
    }

    /// <summary>
    /// Destroys the pause menu and, in single player, restores time that btnPause froze;
    /// blockButtonCount is set to 100 for GameUI to use.
    /// </summary>
    public void btnResume()
    {
        Common.PlayForcedSound("click");
        GameUI.isPaused = false;
        GameUI.blockButtonCount = 100;
        Destroy(GameUI.objPauseMenu);
        if (!GameUI.isMulti)
        {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// Time is restored before the pause menu and map room are destroyed, because a quit from the
    /// single-player pause menu would otherwise leave the game frozen at timeScale 0.
    /// </summary>
    public void btnQuit()
    {
        Common.PlayForcedSound("click");
        Common.music.Stop();
        if (!GameUI.isMulti)
        {
            Time.timeScale = 1;
        }
        Destroy(GameUI.objOverlay);
        Destroy(GameUI.objPauseMenu);
        Destroy(MapManager.rootRoom);
        // Multiplayer quits drop the network connection and move to the leave state; single-player
        // quits reset powerLv to 0 and save before returning to stage select.
        if (GameUI.isMulti)
        {
            PhotonMenu.getInstance().Disconnect();
            Destroy(GameUI.objUI);
            GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
        }
        else
        {
            GameUI.powerLv = 0;
            GameUI.saveRecord();
            GameUI.setState(GameUI.ST_STAGESELECT);
        }
    }

    public void btnDialogOK()
    {
        Common.PlayForcedSound("click");
        isPressOK = true;
    }

    /// <summary>
    /// Stores the frame number of the press so a reader can compare it with the current frame;
    /// releasePlay writes 0.
    /// </summary>
    public void pressPlay()
    {
        pressPlayFrame = Common.FrameCount();
    }

    public void releasePlay()
    {
        pressPlayFrame = 0;
    }

    public void pressMulti()
    {
        pressMultiFrame = Common.FrameCount();
    }

    public void releaseMulti()
    {
        pressMultiFrame = 0;
    }

    public void pressPLus()
    {
        isPressPlus = true;
    }

    public void releasePlus()
    {
        isPressPlus = false;
    }

    public void pressA()
    {
        isPressA = true;
    }

    public void releaseA()
    {
        isPressA = false;
    }

    public void pressB()
    {
        isPressB = true;
    }

    public void releaseB()
    {
        isPressB = false;
    }

    public void pressX()
    {
        isPressX = true;
    }

    public void releaseX()
    {
        isPressX = false;
    }

    public void pressY()
    {
        isPressY = true;
    }

    public void releaseY()
    {
        isPressY = false;
    }

    public void btnAchievement()
    {
        Common.PlayForcedSound("click");
        PlayGameServices.showAchievements();
    }

    /// <summary>
    /// Every tenth start press opens the yes/no rating popup instead of starting; the count still
    /// went up, so the next press starts normally. For example, the tenth press gives 10 % 10 == 0
    /// and shows the popup, and the eleventh starts the game.
    /// </summary>
    public void btnStart()
    {
        Common.PlayForcedSound("click");
        GameUI.playerCount++;
        if (GameUI.playerCount % 10 == 0)
        {
            GameUI.objOverlay = Instantiate(GameUI.GetInstance().objPopupYesNo);
        }
        else
        {
            Destroy(GameUI.objBG);
            Destroy(GameUI.objUI);
            GameUI.isMulti = false;
            // Maps difficulty 0, 0.5 and 1 to save slots 0, 1 and 2; the cast truncates, so
            // difficulty has to stay on those half steps.
            GameUI.saveRecordID = (int)(GameUI.difficulty * 2);
            GameUI.opacityWhite = 1;
            GameUI.setState(GameUI.ST_STAGESELECT);
        }
    }

    /// <summary>
    /// Copies the current difficulty into myDifficulty before switching to multiplayer character
    /// select.
    /// </summary>
    public void btnMulti()
    {
        Common.PlayForcedSound("click");
        Destroy(GameUI.objBG);
        Destroy(GameUI.objUI);
        GameUI.myDifficulty = GameUI.difficulty;
        GameUI.isMulti = true;
        print("btnMulti");
        GameUI.setState(GameUI.ST_CHARSELECT);
    }

    public void btnOptions()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_OPTIONS);
    }

    public void btnLogin()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_LOGIN);
    }

    /// <summary>
    /// The three difficulty buttons set 0, 0.5 and 1 (written as 2/2), the only values btnFinish
    /// and the save slot mapping expect.
    /// </summary>
    public void btnNormal()
    {
        Common.PlayForcedSound("click");
        GameUI.difficulty = 0;
        GameUI.updateDifficulty();
    }

    public void btnHard()
    {
        Common.PlayForcedSound("click");
        GameUI.difficulty = 1f / 2f;
        GameUI.updateDifficulty();
    }

    public void btnGamer()
    {
        Common.PlayForcedSound("click");
        GameUI.difficulty = 2f / 2f;
        GameUI.updateDifficulty();
    }

    /// <summary>
    /// An unlocked pet is put into the current pet slot and its preview is rebuilt; a locked pet
    /// opens the unlock popup if the player can afford it and the no-money popup otherwise.
    /// </summary>
    public void btnPet(int petID)
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        if (GameUI.unlockedPet[petID])
        {
            GameUI.myPetID[GameUI.petSlotID] = petID;
            if (GameUI.stateFrame > 10)
            {
                Common.PlayForcedSound("pickuppet");
            }
            // Swaps the slot's preview: the old petdummy is destroyed and a new instance of the
            // pet prefab is placed at the slot parent. The Weapon component is removed from the
            // preview copy, and it is renamed petdummy so the next call can find it again.
            Transform petparent = transform.Find("tscharselect/uipets/petparent" + GameUI.petSlotID);
            Destroy(petparent.Find("petdummy").gameObject);
            GameObject temp = Instantiate(MapManager.GetInstance().petList[petID], petparent.position, petparent.rotation) as GameObject;
            Destroy(temp.GetComponent<Weapon>());
            temp.name = "petdummy";
            temp.transform.parent = petparent;
            temp.transform.localScale = Vector3.one;
        }
        else
        {
            if (GameUI.myCoin >= GameUI.getPetPrice(petID))
            {
                GameObject popupUnlock = transform.Find("tsuicharselect/popupUnlock").gameObject;
                popupUnlock.transform.Find("txtCost").GetComponent<Text>().text = "" + GameUI.getPetPrice(petID);
                popupUnlock.transform.Find("txtUnlockChar").GetComponent<Text>().text = ScriptLocalization.Get("Unlock") + " " + GameUI.getPetName(petID) + "?";
                popupUnlock.transform.Find("txtDesc").GetComponent<Text>().text = GameUI.getPetShortDescription(petID);
                popupUnlock.transform.Find("imageChar").GetComponent<Image>().overrideSprite = Resources.Load<Sprite>(GameUI.getPetPngName(petID));
                popupUnlock.SetActive(true);
                // Remembered so btnCharBuyFinish charges for and unlocks this pet when the player
                // confirms.
                tempPetID = petID;
                GameUI.setOverlay(popupUnlock, "btnYes");
            }
            else
            {
                GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
                Common.PlayForcedSound("noammo");
            }
        }
    }

    /// <summary>
    /// Selects which pet slot later btnPet calls will fill.
    /// </summary>
    public void btnPetSlot(int slotID)
    {
        Common.PlayForcedSound("click");
        GameUI.petSlotID = slotID;
    }

    /// <summary>
    /// The preview is rebuilt for locked characters too, but myCharID and mySkinID change only for
    /// unlocked ones; selectedCharID always follows the last tap so btnCharBuy knows which
    /// character to sell.
    /// </summary>
    public void btnChar(int charID)
    {
        if (GameUI.stateFrame > 10)
        {
            Common.PlayForcedSound("click");
        }
        GameUI.selectedCharID = charID;
        if (GameUI.unlockedChar[charID])
        {
            GameUI.myCharID = charID;
            GameUI.mySkinID = charID;
        }
        Transform charparent = transform.Find("tscharselect/charparent");
        Destroy(charparent.Find("chardummy").gameObject);
        GameObject temp = Instantiate(MapManager.GetInstance().charList[charID], charparent.position, charparent.rotation) as GameObject;
        // The preview copy loses its Player component and is renamed chardummy so the next
        // selection can find and destroy it.
        Destroy(temp.GetComponent<Player>());
        temp.name = "chardummy";
        temp.transform.parent = charparent;
    }

    /// <summary>
    /// Moves the stage-select camera to the tapped stage, 26 units per stage from the quest's first
    /// stage; with a first stage of 5 and mapID 7 the target is (7 - 5) * 26 = 52.
    /// </summary>
    public void btnStage(int mapID)
    {
        Common.PlayForcedSound("click");
        int mapOffset = GameUI.getMinStageID(GameUI.questID);
        GameUI.targetUICamPos = (mapID - mapOffset) * 26f;
        print("mapOffset=" + mapOffset);
        GameUI.uiMorphSpeed = 0.01f;
        GameUI.updateStageIcon();
        GameUI.mapID = mapID;
    }

    public void btnPopupFinish()
    {
        Common.PlayForcedSound("click");
        GameUI.removeOverlay();
    }

    /// <summary>
    /// Reads the typed code and clears the field before starting the coroutine; the coroutine runs
    /// on this component, so it keeps going after the overlay is removed.
    /// </summary>
    public void btnPopupRedeemOK()
    {
        Common.PlayForcedSound("click");
        string code = GameObject.Find("inputText").GetComponent<Text>().text;
        GameObject.Find("inputText").GetComponent<Text>().text = string.Empty;
        StartCoroutine(doRedeem(code));
        GameUI.removeOverlay();
    }

    /// <summary>
    /// Coroutine that sends the escaped code in a GET request and grants the reward whose ID
    /// exactly matches the response body. A network error is only logged. Any response that is not
    /// an error plays the success sound and white flash, even when it matches no reward.
    /// </summary>
    public IEnumerator doRedeem(string code)
    {
        Debug.Log("doRedeem : " + code);
        // EscapeDataString percent-encodes the code, so characters like spaces or slashes in it
        // cannot change the request path.
        string url = "http://coupons.example/coupon/" + System.Uri.EscapeDataString(code);
        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(url);
        yield return request.Send();
        if (request.isError)
        {
            Debug.Log("request error: " + request.error);
        }
        else
        {
            Common.PlayForcedSound("laugh");
            GameUI.opacityWhite = 1f;
            Debug.Log("request result: " + request.downloadHandler.text);
            string reward = request.downloadHandler.text;
            if (reward == "toonshooters2coinpack1")
            {
                GameUI.myCoin += 10000;
                GameUI.saveRecord();
            }
            if (reward == "toonshooters2coinpack2")
            {
                GameUI.myCoin += 100000;
                GameUI.saveRecord();
            }
            // Guarded by isFullUnlock, so redeeming this pack a second time grants nothing more.
            if (reward == "toonshooters2upgradepack")
            {
                if (!GameUI.isFullUnlock)
                {
                    GameUI.isFullUnlock = true;
                    // Unlocks character IDs 0 through MAX_CHAR_ID - 1.
                    for (int i = 0; i < GameUI.MAX_CHAR_ID; i++)
                    {
                        GameUI.unlockedChar[i] = true;
                    }
                    GameUI.myContinue += 20;
                    GameUI.myCoin += 20000;
                    GameUI.saveRecord();
                }
            }
            if (reward == "toonshooters2continue")
            {
                GameUI.myContinue += 25;
                GameUI.saveRecord();
            }
        }
        // The request is disposed on both the error and success paths once the coroutine resumes.
        request.Dispose();
    }

    public void btnBackStageSelect()
    {
        Common.PlayForcedSound("click");
        GameUI.saveRecord();
        if (GameUI.isMulti)
        {
            PhotonNetwork.Disconnect();
            GameUI.setState(GameUI.ST_LEAVEGAMEMULTI);
        }
        else
        {
            GameUI.setState(GameUI.ST_TITLE);
        }
    }

    /// <summary>
    /// A map past this difficulty's unlocked stage shows the locked popup and invokes the highest
    /// unlocked stage button's click, which through btnStage moves the camera back and resets mapID
    /// to that stage.
    /// </summary>
    public void btnSelectStage()
    {
        Common.PlayForcedSound("click");
        if (GameUI.mapID > GameUI.unlockedStage[GameUI.saveRecordID])
        {
            Common.PlayForcedSound("noammo");
            GameUI.setOverlay(transform.Find("tsuistageselect/popupStageLocked").gameObject, "btnOK");
            GameObject temp = GameObject.Find("btnStage" + GameUI.unlockedStage[GameUI.saveRecordID]);
            temp.GetComponent<Button>().onClick.Invoke();
        }
        else
        {
            // Multiplayer goes straight to ready, because character select came before stage
            // select in that flow (see btnMulti).
            if (GameUI.isMulti)
            {
                GameUI.setState(GameUI.ST_READY);
            }
            else
            {
                GameUI.setState(GameUI.ST_CHARSELECT);
            }
        }
    }

    public void btnBackCharSelect()
    {
        Common.PlayForcedSound("click");
        GameUI.saveRecord();
        if (GameUI.isMulti)
        {
            GameUI.setState(GameUI.ST_TITLE);
        }
        else
        {
            GameUI.setState(GameUI.ST_STAGESELECT);
        }
    }

    /// <summary>
    /// Guards against re-entering the fly-out state, so repeated taps do not restart it.
    /// </summary>
    public void btnLaunch()
    {
        if (GameUI.state != GameUI.ST_FLYOUT)
        {
            GameUI.setState(GameUI.ST_FLYOUT);
        }
    }

    /// <summary>
    /// Type 0, 1 and 2 open the health, weapon and ammo upgrade popups; the price depends on the
    /// current character and the type. The type is kept in popupType for the confirmation step.
    /// </summary>
    public void btnBuy(int type)
    {
        GameObject temp = null;
        if (type == 0)
        {
            temp = transform.Find("tsuicharselect/popupUpgradeHealth").gameObject;
        }
        else if (type == 1)
        {
            temp = transform.Find("tsuicharselect/popupUpgradeWeapon").gameObject;
        }
        else if (type == 2)
        {
            temp = transform.Find("tsuicharselect/popupUpgradeAmmo").gameObject;
        }
        popupType = type;
        if (GameUI.myCoin >= GameUI.getUpgradePrice(GameUI.myCharID, popupType))
        {
            Common.PlayForcedSound("click");
            temp.transform.Find("txtUpgradeCost").GetComponent<Text>().text = "" + GameUI.getUpgradePrice(GameUI.myCharID, popupType);
            GameUI.setOverlay(temp, "btnYes");
        }
        else
        {
            GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
            Common.PlayForcedSound("noammo");
        }
    }

    /// <summary>
    /// Coins are checked again at confirm time because the balance may have changed since the popup
    /// opened; the stat for the current character and popupType goes up by one. The overlay is
    /// always closed and the stat display refreshed, even on no.
    /// </summary>
    public void btnBuyFinish(bool isYes)
    {
        if (isYes)
        {
            Common.PlayForcedSound("upgrade");
            if (GameUI.myCoin >= GameUI.getUpgradePrice(GameUI.myCharID, popupType))
            {
                GameUI.myCoin -= GameUI.getUpgradePrice(GameUI.myCharID, popupType);
                GameUI.stat[GameUI.myCharID, popupType]++;
                GameUI.saveRecord();
            }
        }
        else
        {
            Common.PlayForcedSound("click");
        }
        GameUI.removeOverlay();
        GameUI.updateStat();
    }

    /// <summary>
    /// Yes sends the player to the shop; in either case the no-money overlay is removed afterwards.
    /// </summary>
    public void btnNoMoneyFinish(bool isYes)
    {
        Common.PlayForcedSound("click");
        if (isYes)
        {
            GameUI.setState(GameUI.ST_SHOP);
        }
        GameUI.removeOverlay();
    }

    /// <summary>
    /// Resetting tempPetID to -1 marks the shared unlock popup as a character purchase for
    /// btnCharBuyFinish; the portrait sprite is loaded by a name built from the character's map
    /// name.
    /// </summary>
    public void btnCharBuy()
    {
        Common.PlayForcedSound("click");
        tempPetID = -1;
        if (GameUI.myCoin >= GameUI.getCharPrice(GameUI.selectedCharID))
        {
            GameObject popupUnlock = transform.Find("tsuicharselect/popupUnlock").gameObject;
            popupUnlock.transform.Find("txtCost").GetComponent<Text>().text = "" + GameUI.getCharPrice(GameUI.selectedCharID);
            popupUnlock.transform.Find("txtUnlockChar").GetComponent<Text>().text = ScriptLocalization.Get("Unlock") + " " + GameUI.getCharName(GameUI.selectedCharID) + "?";
            popupUnlock.transform.Find("txtDesc").GetComponent<Text>().text = GameUI.getCharShortDescription(GameUI.selectedCharID);
            popupUnlock.transform.Find("imageChar").GetComponent<Image>().overrideSprite = Resources.Load<Sprite>("uichar" + GameUI.getCharMapName(GameUI.selectedCharID));
            popupType = 0;
            GameUI.setOverlay(popupUnlock, "btnYes");
        }
        else
        {
            GameUI.setOverlay(transform.Find("tsuicharselect/popupNoMoney").gameObject, "btnYes");
            Common.PlayForcedSound("noammo");
        }
    }

    /// <summary>
    /// Decides between character and pet from tempPetID, checks the balance again and only then
    /// spends. A character purchase also selects the new character and its skin; a pet purchase
    /// goes through btnPet to put the pet in the current slot before tempPetID is cleared.
    /// </summary>
    public void btnCharBuyFinish(bool isYes)
    {
        if (isYes)
        {
            Common.PlayForcedSound("buy");
            if (tempPetID < 0)
            {
                if (GameUI.myCoin >= GameUI.getCharPrice(GameUI.selectedCharID))
                {
                    GameUI.myCoin -= GameUI.getCharPrice(GameUI.selectedCharID);
                    GameUI.unlockedChar[GameUI.selectedCharID] = true;
                    GameUI.myCharID = GameUI.mySkinID = GameUI.selectedCharID;
                    GameUI.CustomLog("buyChar" + GameUI.selectedCharID);
                    GameUI.saveRecord();
                    GameUI.updateUnlockChar();
                }
            }
            else
            {
                if (GameUI.myCoin >= GameUI.getPetPrice(tempPetID))
                {
                    GameUI.myCoin -= GameUI.getPetPrice(tempPetID);
                    GameUI.unlockedPet[tempPetID] = true;
                    GameUI.saveRecord();
                    GameUI.updateUnlockPet();
                    GameUI.CustomLog("buyPet" + tempPetID);
                    // Must come before tempPetID is reset, because btnPet reads the pet ID passed
                    // here and the pet is already marked unlocked, so it takes the equip branch.
                    btnPet(tempPetID);
                    tempPetID = -1;
                }
            }
        }
        GameUI.removeOverlay();
    }

    /// <summary>
    /// Remembers whether the shop was entered from the title or from character select, so
    /// btnShopBack returns to the same screen.
    /// </summary>
    static public bool isShopBackToTitle;

    public void btnTitleShop()
    {
        Common.PlayForcedSound("click");
        isShopBackToTitle = true;
        GameUI.setState(GameUI.ST_SHOP);
    }

    public void btnShop()
    {
        Common.PlayForcedSound("click");
        isShopBackToTitle = false;
        GameUI.setState(GameUI.ST_SHOP);
    }

    public void btnHelp()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_HELP);
    }

    /// <summary>
    /// Shows the connecting overlay with no button to focus, then asks the purchaser for a coin
    /// pack whose product ID ends with num.
    /// </summary>
    public void btnPurchaseCoin(int num)
    {
        Common.PlayForcedSound("click");
        GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, string.Empty);
        Purchaser.GetInstance().BuyProductID("toonshooters2coinpack" + num, true);
        GameUI.CustomLog("btnPurchaseCoin_" + num);
    }

    public void btnPurchaseContinueInStore()
    {
        Common.PlayForcedSound("click");
        GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, string.Empty);
        Purchaser.GetInstance().BuyProductID("toonshooters2continue", true);
        GameUI.CustomLog("btnPurchaseContinueInStore");
    }

    public void btnPurchaseUpgradePack()
    {
        Common.PlayForcedSound("click");
        GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, string.Empty);
        Purchaser.GetInstance().BuyProductID("toonshooters2upgradepack", true);
        GameUI.CustomLog("btnPurchaseUpgradePack");
    }

    public void btnWatchVideoForCoin()
    {
        Common.PlayForcedSound("click");
        GameUI.showRewardAd();
        GameUI.CustomLog("btnWatchVideoForCoin");
    }

    public void btnWatchVideoForContinue()
    {
        Common.PlayForcedSound("click");
        GameUI.showEarnContinueAd();
        GameUI.CustomLog("btnWatchVideoForContinue");
    }

    /// <summary>
    /// Shows the connecting overlay while the purchaser restores earlier purchases; the results are
    /// handled by the purchaser, not here.
    /// </summary>
    public void btnPurchaseRestore()
    {
        Common.PlayForcedSound("click");
        GameUI.setOverlay(transform.Find("tsuistore/popupConnecting").gameObject, string.Empty);
        Purchaser.GetInstance().RestorePurchases();
        GameUI.CustomLog("btnPurchaseRestore");
    }

    /// <summary>
    /// Goes back to the screen recorded in isShopBackToTitle by btnTitleShop or btnShop.
    /// </summary>
    public void btnShopBack()
    {
        Common.PlayForcedSound("click");
        if (!isShopBackToTitle)
        {
            GameUI.setState(GameUI.ST_CHARSELECT);
        }
        else
        {
            GameUI.setState(GameUI.ST_TITLE);
        }
    }

    public void btnHelpBack()
    {
        Common.PlayForcedSound("click");
        GameUI.setState(GameUI.ST_CHARSELECT);
    }

    /// <summary>
    /// The Photon buttons only forward to the PhotonMenu singleton, which handles the room, region
    /// and rename logic.
    /// </summary>
    public void btnPhotonNewGame()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().newGame();
    }

    public void btnPhotonBack()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().back();
    }

    public void btnPhotonUS()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().connectUS();
    }

    public void btnPhotonHK()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().connectHK();
    }

    public void btnPhotonJP()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().connectJP();
    }

    public void btnPhotonUK()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().connectUK();
    }

    public void btnPhotonRename()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().rename();
    }

    public void btnPhotonRenameComplete()
    {
        Common.PlayForcedSound("click");
        PhotonMenu.getInstance().renameComplete();
    }

    /// <summary>
    /// The two download buttons run JavaScript in the hosting web page, so they only work in a
    /// browser build.
    /// </summary>
    public void btnGoogleDownload()
    {
        Common.PlayForcedSound("click");
        Application.ExternalEval("window.open('https://links.example/android','_top')");
    }

    public void btnIOSDownload()
    {
        Common.PlayForcedSound("click");
        Application.ExternalEval("window.open('https://links.example/ios','_top')");
    }

    public void btnMoreGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

    void FixedUpdate()
    {
    }
}
