/*
 * Runs the scene from one integer state. setState builds the screen for a state and does that
 * state's entry work. FixedUpdate advances stateFrame and moves to the next state after a number
 * of frames or when network conditions are met. Almost every field is static, so other scripts
 * read and write them directly; GetInstance is there for coroutines and prefab fields. The record
 * is kept in PlayerPrefs: Start loads it before the title appears, and most transitions save it
 * again. In multiplayer the lobby waits for the master's room map, ST_READY builds the stage and
 * ST_GAME then runs it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Scene controller: the state machine and its screens, the record, the controls and the values
/// every script reads. setState swaps objUI for the screen of the new state.
/// </summary>
public partial class GameUI : MonoBehaviour
{
    /// <summary>
    /// State IDs passed to setState. getScreen, setState and FixedUpdate all switch on these
    /// values.
    /// </summary>
    public const int ST_TITLE = 0;
    public const int ST_STAGESELECT = 1;
    public const int ST_CHARSELECT = 2;
    public const int ST_FLYOUT = 3;
    public const int ST_GAME = 4;
    public const int ST_STAGECLEAR = 5;
    public const int ST_END = 6;
    public const int ST_OPTIONS = 7;
    public const int ST_SHOP = 8;
    public const int ST_HELP = 9;
    public const int ST_RANKING = 10;
    public const int ST_COUNTRY = 11;
    public const int ST_LOGIN = 12;
    public const int ST_LOBBY = 13;
    public const int ST_READY = 14;
    public const int ST_LEAVEGAMEMULTI = 15;
    public const int ST_DISCONNECT = 16;
    public const int ST_DISCONNECTLOBBY = 17;

    /// <summary>
    /// Array sizes for characters and pets. Stage IDs run from 1 to MAX_STAGE_ID at four per quest,
    /// which gives three quests.
    /// </summary>
    public const int MAX_CHAR_ID = 8;
    public const int MAX_PET_ID = 8;
    public const int MAX_STAGE_ID = 12;

    // Screens, one per state (ST_FLYOUT and ST_STAGECLEAR keep the screen they start from).
    public GameObject objTitle;
    /// <summary>
    /// Instantiated into objBG on the title screen only when none exists yet, so it is reused on
    /// later visits.
    /// </summary>
    public GameObject objTitleBG;
    public GameObject objStageSelect;
    public GameObject objCharSelect;
    public GameObject objGameScreen;
    public GameObject objOptions;
    public GameObject objShop;
    public GameObject objHelp;
    public GameObject objRanking;
    public GameObject objCountry;
    public GameObject objLogin;
    public GameObject objLobby;
    public GameObject objWait;
    public GameObject objDisconnect;
    public GameObject objEndingUI;
    public GameObject objPause;
    public GameObject objPopupYesNo;
    public GameObject objJoinRoom;
    public GameObject objLevelUp;
    // Ending of each quest, holding EndingCamera or EndingCamera2.
    public GameObject[] objEnding;

    /// <summary>
    /// Stays -1 until Start calls setState(ST_TITLE), so the first state log shows -1 as the
    /// previous state.
    /// </summary>
    public static int state = -1;
    /// <summary>
    /// setState sets it to 0 and each FixedUpdate raises it before the state logic runs, so the
    /// first fixed step in a state reads 1. All timed transitions compare against it.
    /// </summary>
    public static int stateFrame;
    /// <summary>
    /// The live screen instance. setText, setActive and most Find paths resolve under it.
    /// </summary>
    public static GameObject objUI;
    public static GameObject objBG;
    /// <summary>
    /// The popup shown through setOverlay. It may be a child of objUI or a standalone object.
    /// </summary>
    public static GameObject objOverlay;
    public static GameObject objPauseMenu;
    public static bool isPaused;
    /// <summary>
    /// Answer channel from the UI handlers. Update acts on "continue" and "dontContinue" only in
    /// ST_GAME, and the empty string means no answer yet.
    /// </summary>
    public static string msgBoxStatus = string.Empty;
    public static Selectable selectedButton;
    /// <summary>
    /// While true, focusSelectedButton leaves the current selection alone.
    /// </summary>
    public static bool isBlockFocusButton;
    /// <summary>
    /// Frames left during which fire A is ignored. FixedUpdate counts it down to 0.
    /// </summary>
    public static int blockButtonCount;
    /// <summary>
    /// Flash strength. Update lowers it by 0.05 per frame into imgWhite's alpha, so a value of 1
    /// fades out in 20 frames.
    /// </summary>
    public static float opacityWhite;
    /// <summary>
    /// Scroll target for stage select: 26 units per stage from the quest's first stage.
    /// </summary>
    public static float targetUICamPos;
    public static float uiMorphSpeed;
    private static float uiCamPos;
    /// <summary>
    /// Counted by the options screen. ST_OPTIONS resets it on entry, and FixedUpdate resets it
    /// after ten taps.
    /// </summary>
    public static int secretTapCount;

    // Controls, per controller; controller 0 is this device.
    public static float[] joyX = new float[4];
    public static float[] joyY = new float[4];
    /// <summary>
    /// readControls updates it only in play states, and FixedUpdate sets both buttons to 0 in every
    /// other state.
    /// </summary>
    public static int kPressA;
    public static int kPressB;
    /// <summary>
    /// Filled only for controller 0, with the frame on which fire A was released.
    /// </summary>
    public static int[] releaseChargeFrame = new int[4];
    public static Vector3 dragVel;
    public static bool isDragControl;
    /// <summary>
    /// Set once any stick axis moves and never cleared in this class.
    /// </summary>
    public static bool isControllerControl;

    // Record.
    public static int myCoin;
    public static int myContinue;
    /// <summary>
    /// Refilled to getAmmo(myCharID) when the stage starts and on every respawn.
    /// </summary>
    public static int myAmmo;
    /// <summary>
    /// Reset to 0 on load and when the player declines to continue. It is never saved.
    /// </summary>
    public static int powerLv;
    public static int myCharID;
    public static int mySkinID;
    /// <summary>
    /// The character shown on character select. The name and the buy button follow this field,
    /// while level, stats and prices follow myCharID.
    /// </summary>
    public static int selectedCharID;
    /// <summary>
    /// Two pet slots. petSlotID picks the slot that a pet button fills.
    /// </summary>
    public static int[] myPetID = new int[2];
    public static int petSlotID;
    /// <summary>
    /// Three upgrade levels per character, each starting at 1. Index 2 adds to the ammo count.
    /// </summary>
    public static int[,] stat = new int[MAX_CHAR_ID, 3];
    public static int[] charLevel = new int[MAX_CHAR_ID];
    public static float[] charXP = new float[MAX_CHAR_ID];
    public static bool[] unlockedChar = new bool[MAX_CHAR_ID];
    public static bool[] unlockedPet = new bool[MAX_PET_ID];
    /// <summary>
    /// Highest open stage ID per difficulty record, indexed by saveRecordID. Each entry starts at
    /// 1.
    /// </summary>
    public static int[] unlockedStage = new int[3];
    public static int[] weaponLevel = new int[20];
    public static int saveRecordID;
    public static bool isFullUnlock;
    public static int playerCount;
    public static int regionID;

    // Options.
    public static float sensitivity = 1f;
    /// <summary>
    /// A negative value selects the left-hand button on the options screen.
    /// </summary>
    public static float controlDirX = 1f;
    /// <summary>
    /// 0 or less means fast, 1 means good and anything higher means best. loadRecord applies it as
    /// Unity quality level 6 plus this value.
    /// </summary>
    public static int qualityLevel = 1;
    public static bool hasSound = true;
    public static bool hasMusic = true;
    public static float aspectRatio = 16f / 9f;

    // Difficulty: 0 normal, 0.5 hard, 1 gamer.
    public static float difficulty;
    public static float myDifficulty;
    /// <summary>
    /// updateDifficulty derives these four values from difficulty.
    /// </summary>
    public static float aiHPRatio = 1f;
    public static float aiDamageRatio = 1f;
    public static float aiBulletSpeedRatio = 1f;
    public static int aiShootFrequency = 4;

    // Stage and score.
    public static int questID = 1;
    public static int mapID = 1;
    /// <summary>
    /// Checkpoint reached on checkPointMapID. startGame resumes from it only while mapID still
    /// matches, and a stage clear sets it back to 0.
    /// </summary>
    public static int checkPointID;
    private static int checkPointMapID;
    /// <summary>
    /// doGame treats the stage as at its end when camBound is set and nextBound is unset or is the
    /// same bound.
    /// </summary>
    public static CameraBound camBound;
    public static CameraBound nextBound;
    /// <summary>
    /// isBossAlive skips any entry that is not a GameObj.
    /// </summary>
    public static ArrayList bossList = new ArrayList();
    public static ArrayList playerList = new ArrayList();
    /// <summary>
    /// The HUD progress percent is distanceDone over distanceTotal.
    /// </summary>
    public static float distanceDone, distanceTotal;
    /// <summary>
    /// damageDone and damageTotal start from the accumulated values, so progress made before a
    /// checkpoint carries into a retry.
    /// </summary>
    public static float damageDone, damageTaken, damageTotal;
    /// <summary>
    /// Damage counters kept across deaths up to the checkpoint. They are saved with the record and
    /// cleared on stage clear or on a start from the beginning.
    /// </summary>
    public static float accuDamage, accuDamageTotal;
    public static float hpTotal;
    public static int killCount, deathCount, coinCollectCount, bossCoinCount;
    /// <summary>
    /// A value of 0 or less shows as a dash on the ranking screen.
    /// </summary>
    public static int myRank;
    public static int myRating;
    public static string myCountry = string.Empty;
    public static bool isMulti;
    /// <summary>
    /// Countdown that doGame uses to resend this client's craft in multiplayer.
    /// </summary>
    public static int sendSpawnFrame;

    public static Color[] colors = {
        Color.white, Color.green, Color.cyan, Color.yellow, Color.magenta,
        Color.red, new Color(1f, 0.5f, 0f), new Color(0.5f, 0.5f, 1f), new Color(0.6f, 1f, 0.6f), Color.grey
    };

    private static GameUI instance;
    /// <summary>
    /// Frames the single-player craft has been dead. The continue popup opens at 90.
    /// </summary>
    private static int deadFrame;
    /// <summary>
    /// Shared counter: doGame needs 60 frames of clear before ST_STAGECLEAR, and the ending needs
    /// 120 frames of black before btnFinish shows.
    /// </summary>
    private static int clearFrame;
    /// <summary>
    /// Room map this client has already started, so the lobby does not start it twice. It is
    /// cleared when the room goes back to "choosing".
    /// </summary>
    private static string startedMap = string.Empty;
    /// <summary>
    /// Set by OnDisconnectedFromPhoton and read by ST_LEAVEGAMEMULTI.
    /// </summary>
    private static bool isDisconnectSettled;
    /// <summary>
    /// The ending instance. ST_END reads its camera component to find the black image.
    /// </summary>
    private static GameObject objEndingObj;

    /// <summary>
    /// Returns null until Awake has run.
    /// </summary>
    public static GameUI GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Set in Awake so that other scripts' Start methods can already reach the instance.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Statics outlive a scene reload, so the session flags, screen references and time scale are
    /// reset here.
    /// </summary>
    void Start()
    {
        isMulti = false;
        isPaused = false;
        msgBoxStatus = string.Empty;
        objOverlay = null;
        objUI = null;
        objBG = null;
        Time.timeScale = 1;
        // Recomputed from the real screen, replacing the 16:9 default.
        aspectRatio = (float)Screen.width / Screen.height;
        // The record must load before setState so the title shows the saved coins and difficulty.
        loadRecord();
        setState(ST_TITLE);
    }

    // === State machine ===

    public static void setState(int s)
    {
        // state and stateFrame change before the screen is built, so the entry code below already
        // sees the new state.
        GameUI ui = GetInstance();
        int prevState = state;
        state = s;
        stateFrame = 0;

        // A null screen keeps both objUI and the open overlay. ST_GAME returns null in
        // multiplayer, so the screen built by ST_READY stays.
        GameObject screen = ui.getScreen(s);
        if (screen)
        {
            if (objUI)
            {
                // Destroy takes effect at the end of the frame, but objUI is reassigned right
                // after, so later Find calls resolve in the new screen.
                Destroy(objUI);
            }
            // A popup instantiated on its own goes with the screen; a popup inside the old screen
            // goes with it anyway.
            if (objOverlay && objOverlay.transform.parent == null)
            {
                Destroy(objOverlay);
            }
            objOverlay = null;
            objUI = Instantiate(screen, Vector3.zero, Quaternion.identity);
        }
        CustomLog("setState " + prevState + " -> " + s);

        // uc is null only when no screen was ever made. The branches that use it, character select
        // and options, always get a screen.
        UICanvases uc = objUI ? objUI.GetComponent<UICanvases>() : null;
        if (s == ST_TITLE)
        {
            endGame();
            isMulti = false;
            // The background is made once and reused on later title visits.
            if (!objBG && ui.objTitleBG)
            {
                objBG = Instantiate(ui.objTitleBG, Vector3.zero, Quaternion.identity);
            }
            setText("txtCoin", "" + myCoin);
            updateDifficulty();
        }
        else if (s == ST_STAGESELECT)
        {
            endGame();
            if (!isMulti)
            {
                updateDifficulty();
                saveRecord();
            }
            // Quest 2 starts at stage 5, so mapID 7 gives 52. Setting uiCamPos as well makes the
            // scroll jump straight there with no slide.
            uiCamPos = targetUICamPos = (mapID - getMinStageID(questID)) * 26f;
            // The scroll starts slow. FixedUpdate raises the speed by 10% per frame up to 0.2.
            uiMorphSpeed = 0.01f;
            updateStageIcon();
        }
        else if (s == ST_CHARSELECT)
        {
            // Shows the saved choice: the character and the pet of each slot.
            uc.btnChar(myCharID);
            // petSlotID is borrowed so btnPet fills each saved slot, then restored. A saved pet
            // that is locked is not pushed to the screen.
            int slot = petSlotID;
            for (int i = 0; i < 2; i++)
            {
                if (unlockedPet[myPetID[i]])
                {
                    petSlotID = i;
                    uc.btnPet(myPetID[i]);
                }
            }
            petSlotID = slot;
            updateStat();
            updateUnlockChar();
            updateUnlockPet();
        }
        else if (s == ST_FLYOUT)
        {
            // Saves before leaving the hangar so the chosen character and pets are kept.
            Common.PlayForcedSound("launch");
            saveRecord();
        }
        else if (s == ST_GAME)
        {
            // In multiplayer ST_READY has started the game already.
            if (!isMulti)
            {
                startGame();
            }
        }
        else if (s == ST_READY)
        {
            // Only the master writes the room's map. Every client records it in startedMap so the
            // lobby will not start it again.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonMenu.getInstance().setMapName("stage" + mapID);
            }
            startedMap = "stage" + mapID;
            startGame();
            setText("txtLarge", "READY");
            objUI.transform.Find("txtLarge").gameObject.SetActive(true);
        }
        else if (s == ST_STAGECLEAR)
        {
            Common.PlayForcedSound("stageclear");
            // Coins drop before bossCoinCount is cleared further down, because dropBossCoins reads
            // it.
            dropBossCoins();
            // Unlocking only moves forward: clearing stage 3 while stage 6 is open leaves 6.
            if (unlockedStage[saveRecordID] < mapID + 1)
            {
                unlockedStage[saveRecordID] = mapID + 1;
            }
            // A clear ends the checkpoint run, so the next start of any map begins from the start
            // with fresh damage counters.
            checkPointID = 0;
            accuDamage = accuDamageTotal = 0;
            saveRecord();
            Transform clear = objUI.transform.Find("uiStageClear");
            clear.gameObject.SetActive(true);
            setText("uiStageClear/txtBossCoin", "" + bossCoinCount);
            setText("uiStageClear/txtCoinCollect", "" + coinCollectCount);
            setText("uiStageClear/txtKill", "" + killCount);
            bossCoinCount = 0;
        }
        else if (s == ST_END)
        {
            endGame();
            // The ending's characters and effects are parented to the room.
            MapManager.rootRoom = new GameObject("rootRoom");
            // From here clearFrame counts frames of black for btnFinish.
            clearFrame = 0;
            objUI.transform.Find("btnFinish").gameObject.SetActive(false);
            // questID 1 picks objEnding[0]. Quests out of range clamp to the first or last ending.
            int e = Mathf.Clamp(questID - 1, 0, ui.objEnding.Length - 1);
            objEndingObj = Instantiate(ui.objEnding[e]);
            objEndingObj.transform.SetParent(MapManager.rootRoom.transform);
            if (hasMusic)
            {
                Common.music.Play();
            }
        }
        else if (s == ST_OPTIONS)
        {
            // Shows the saved options through the handlers (stateFrame 0 keeps them silent).
            if (sensitivity <= 1f)
            {
                uc.btnSensitivity1();
            }
            else if (sensitivity <= 1.5f)
            {
                uc.btnSensitivity2();
            }
            else
            {
                uc.btnSensitivity3();
            }
            if (controlDirX < 0)
            {
                uc.btnLeft();
            }
            else
            {
                uc.btnRight();
            }
            if (qualityLevel <= 0)
            {
                uc.btnFast();
            }
            else if (qualityLevel == 1)
            {
                uc.btnGood();
            }
            else
            {
                uc.btnBest();
            }
            if (hasSound)
            {
                uc.btnSFXOn();
            }
            else
            {
                uc.btnSFXOff();
            }
            if (hasMusic)
            {
                uc.btnMusicOn();
            }
            else
            {
                uc.btnMusicOff();
            }
            // Shows the current language code from the localization manager.
            setText("txtLanguage", LocalizationManager.CurrentLanguage);
            // Taps start over each time the options screen opens.
            secretTapCount = 0;
        }
        else if (s == ST_SHOP)
        {
            updateShop();
        }
        else if (s == ST_RANKING)
        {
            setText("txtRank", myRank > 0 ? "#" + myRank : "-");
            setText("txtRating", "" + myRating);
            setText("txtCountry", myCountry);
        }
        else if (s == ST_COUNTRY)
        {
            setText("txtCountry", myCountry);
        }
        else if (s == ST_LOBBY)
        {
            endGame();
            // Multiplayer is set before the branches, and ST_GAME and getScreen rely on it
            // afterwards.
            isMulti = true;
            if (PhotonNetwork.connectionStateDetailed == ClientState.Disconnecting)
            {
                // Left the game for the lobby: it reconnects once the disconnect has settled.
                setState(ST_LEAVEGAMEMULTI);
            }
            else if (PhotonNetwork.inRoom)
            {
                // Back from a stage inside the room: wait here for the master's next map.
                setText("uiLobby/txtStatus", "Waiting for the host...");
                PhotonMenu.getInstance().checkPlayerName();
            }
            else
            {
                // Re-enables PhotonMenu and forgets any started map before a new lobby session
                // begins.
                PhotonMenu.getInstance().enabled = true;
                startedMap = string.Empty;
                PhotonMenu.getInstance().StartLobby();
            }
        }
        else if (s == ST_LEAVEGAMEMULTI)
        {
            endGame();
            // Cleared here so that only a disconnect after this point counts.
            isDisconnectSettled = false;
            setText("txtLarge", "CONNECTING...");
        }
        else if (s == ST_DISCONNECT || s == ST_DISCONNECTLOBBY)
        {
            endGame();
            // ST_DISCONNECT moves to ST_DISCONNECTLOBBY after two frames. Both use the same
            // prefab, so that setState rebuilds the screen and shows the popup again.
            setOverlay(objUI.transform.Find("popupDisconnect").gameObject, "btnOK");
        }
    }

    /// <summary>
    /// A null result means the state keeps the current screen.
    /// </summary>
    GameObject getScreen(int s)
    {
        switch (s)
        {
            case ST_TITLE: return objTitle;
            case ST_STAGESELECT: return objStageSelect;
            case ST_CHARSELECT: return objCharSelect;
            case ST_GAME: return isMulti ? null : objGameScreen;
            case ST_READY: return objGameScreen;
            case ST_END: return objEndingUI;
            case ST_OPTIONS: return objOptions;
            case ST_SHOP: return objShop;
            case ST_HELP: return objHelp;
            case ST_RANKING: return objRanking;
            case ST_COUNTRY: return objCountry;
            case ST_LOGIN: return objLogin;
            case ST_LOBBY: return objLobby;
            case ST_LEAVEGAMEMULTI: return objWait;
            case ST_DISCONNECT: return objDisconnect;
            case ST_DISCONNECTLOBBY: return objDisconnect;
        }
        return null;
    }

    /// <summary>
    /// Leaves a running stage: the room, the pause menu and the pause itself.
    /// </summary>
    static void endGame()
    {
        MapManager.removeRooms();
        if (objPauseMenu)
        {
            Destroy(objPauseMenu);
        }
        isPaused = false;
        // Restores time because showContinue leaves the time scale at 0.
        Time.timeScale = 1;
        // Clears held buttons so nothing carries into the next state.
        kPressA = kPressB = 0;
        if (Common.music)
        {
            Common.music.Stop();
        }
    }

    /// <summary>
    /// Builds the stage and its players: one for this client, or one per seat in multiplayer.
    /// </summary>
    static void startGame()
    {
        // A new map cancels the saved checkpoint. Example: checkpoint 2 on map 3, then a start on
        // map 4, sets checkPointID to 0 and checkPointMapID to 4.
        if (mapID != checkPointMapID)
        {
            checkPointID = 0;
            checkPointMapID = mapID;
        }
        // A start from the beginning drops the accumulated damage. A checkpoint resume keeps it,
        // so the rating and progress continue.
        if (checkPointID <= 0)
        {
            accuDamage = accuDamageTotal = 0;
        }
        damageDone = accuDamage;
        damageTotal = accuDamageTotal;
        damageTaken = 0;
        killCount = coinCollectCount = bossCoinCount = 0;
        deadFrame = clearFrame = 0;
        msgBoxStatus = string.Empty;
        isPaused = false;
        Time.timeScale = 1;
        dragVel = Vector3.zero;

        // The map spawns first. Ammo is then refilled for the chosen character.
        MapManager.GetInstance().spawnMap();
        myAmmo = getAmmo(myCharID);
        if (isMulti)
        {
            // Every client spawns all seated players in list order. Only the entry matching this
            // client's ID gets its own skin, rank and rating; the others get defaults.
            ArrayList seats = PhotonMenu.getInstance().playerList;
            for (int i = 0; i < seats.Count; i++)
            {
                PhotonPlayer p = (PhotonPlayer)seats[i];
                string id = "p" + p.ID;
                if (id == Common.getMyPlayerID())
                {
                    spawnMyPlayer();
                }
                else
                {
                    MapManager.spawnPlayer(id, p.name, 0, 0, string.Empty, 0);
                }
            }
            // The first decrement gives 360. With a send at each multiple of 60, doGame sends at
            // 360, 300 and so on down to 60 and 0, seven sends in all.
            sendSpawnFrame = 361;
        }
        else
        {
            spawnMyPlayer();
        }
        if (hasMusic)
        {
            Common.music.Play();
        }
    }

    static void spawnMyPlayer()
    {
        MapManager.spawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName, mySkinID, myRank, myCountry, myRating);
    }

    /// <summary>
    /// Replaces the dead local craft with a new one that flies in.
    /// </summary>
    static void respawnMyPlayer()
    {
        // The old craft is removed and its ID dropped from objectMap before the new one spawns
        // under the same ID.
        string id = Common.getMyPlayerID();
        MapManager.removeObject(id);
        MapManager.objectMap.Remove(id);
        spawnMyPlayer();
        myAmmo = getAmmo(myCharID);
        // Resetting deadFrame stops doGame from treating this death as still going on.
        deadFrame = 0;
    }

    /// <summary>
    /// True only for "stage" followed by a positive integer: "stage7" passes, while "stage0",
    /// "stage" and "choosing" fail.
    /// </summary>
    static bool isRealMap(string map)
    {
        int id;
        return map != null && map.StartsWith("stage") && int.TryParse(map.Substring(5), out id) && id > 0;
    }

    /// <summary>
    /// Returns empty when not in a room or when the room has no map property.
    /// </summary>
    static string getRoomMap()
    {
        if (PhotonNetwork.room == null)
        {
            return string.Empty;
        }
        object map = PhotonNetwork.room.customProperties["map"];
        return map == null ? string.Empty : map.ToString();
    }

    void FixedUpdate()
    {
        // Counted before the state logic, so a setState in this call leaves stateFrame at 0 until
        // the next step.
        stateFrame++;
        if (blockButtonCount > 0)
        {
            blockButtonCount--;
        }
        // Stage clear keeps reading controls so the craft can still move while coins are gathered.
        if (state == ST_GAME || state == ST_READY || state == ST_STAGECLEAR)
        {
            readControls();
        }
        else
        {
            kPressA = kPressB = 0;
        }

        if (state == ST_STAGESELECT)
        {
            // The speed grows from 0.01 by 10% per step and reaches the 0.2 cap after about 32
            // steps. Each step closes that fraction of the remaining gap.
            if (uiMorphSpeed < 0.2f)
            {
                uiMorphSpeed *= 1.1f;
            }
            uiCamPos += (targetUICamPos - uiCamPos) * uiMorphSpeed;
            Transform stages = objUI.transform.Find("tsuistageselect/stages");
            // Stages slide left as uiCamPos grows.
            stages.localPosition = new Vector3(-uiCamPos, stages.localPosition.y, stages.localPosition.z);
            updateStageIcon();
        }
        else if (state == ST_CHARSELECT)
        {
            updateStat();
            updateUnlockChar();
            updateUnlockPet();
        }
        else if (state == ST_FLYOUT)
        {
            // The chosen craft leaves the hangar, then the stage (or the lobby) opens.
            Transform charparent = objUI.transform.Find("tscharselect/charparent");
            // The step grows with stateFrame, so the craft speeds up. Over 60 frames it moves 0.05
            // × (1 + … + 60) = 91.5 units.
            charparent.position += Vector3.right * stateFrame * 0.05f;
            if (stateFrame >= 60)
            {
                setState(isMulti ? ST_LOBBY : ST_GAME);
            }
        }
        else if (state == ST_READY)
        {
            updateHUD();
            // The READY text shows for 60 frames.
            if (stateFrame >= 60)
            {
                objUI.transform.Find("txtLarge").gameObject.SetActive(false);
                setState(ST_GAME);
            }
        }
        else if (state == ST_GAME)
        {
            updateHUD();
            doGame();
        }
        else if (state == ST_STAGECLEAR)
        {
            updateHUD();
            // After 240 frames the master reopens map choice. Other clients go back to the lobby
            // and wait there for the next map.
            if (stateFrame >= 240)
            {
                if (!isMulti)
                {
                    setState(ST_STAGESELECT);
                }
                else if (PhotonNetwork.isMasterClient)
                {
                    PhotonMenu.getInstance().setMapName("choosing");
                    setState(ST_STAGESELECT);
                }
                else
                {
                    setState(ST_LOBBY);
                }
            }
        }
        else if (state == ST_END)
        {
            // btnFinish appears once the ending has faded to black and shown its last line.
            GameObject black = objEndingObj.GetComponent<EndingCamera>() ? EndingCamera.objBlack : EndingCamera2.objBlack;
            // Any step that is not fully black restarts the 120-frame count.
            if (black && black.GetComponent<Image>().color.a >= 1f)
            {
                clearFrame++;
                // Tested with == so the button is shown and focused only once.
                if (clearFrame == 120)
                {
                    objUI.transform.Find("btnFinish").gameObject.SetActive(true);
                    selectedButton = objUI.transform.Find("btnFinish").GetComponent<Selectable>();
                    focusSelectedButton();
                }
            }
            else
            {
                clearFrame = 0;
            }
        }
        else if (state == ST_OPTIONS)
        {
            // Ten taps on the secret spot open the coupon popup.
            if (secretTapCount >= 10)
            {
                secretTapCount = 0;
                setOverlay(objUI.transform.Find("popupRedeem").gameObject, "btnPopupRedeemOK");
            }
        }
        else if (state == ST_SHOP)
        {
            updateShop();
        }
        else if (state == ST_LOBBY)
        {
            // Waits until this client is in a room and the player list is filled.
            if (PhotonNetwork.inRoom && PhotonMenu.getInstance().playerList.Count > 0)
            {
                string map = getRoomMap();
                if (PhotonNetwork.isMasterClient)
                {
                    // The master chooses the map on the stage select screen.
                    PhotonMenu.getInstance().setMapName("choosing");
                    setState(ST_STAGESELECT);
                }
                else if (isRealMap(map) && map != startedMap)
                {
                    mapID = int.Parse(map.Substring(5));
                    setState(ST_READY);
                }
            }
        }
        else if (state == ST_LEAVEGAMEMULTI)
        {
            // Back to the lobby once the disconnect has settled, so StartLobby connects afresh.
            if (!PhotonNetwork.connected && (isDisconnectSettled || stateFrame > 60))
            {
                setState(ST_LOBBY);
            }
        }
        else if (state == ST_DISCONNECT)
        {
            // One extra fixed step passes before the screen is rebuilt as ST_DISCONNECTLOBBY.
            if (stateFrame >= 2)
            {
                setState(ST_DISCONNECTLOBBY);
            }
        }
    }

    void Update()
    {
        // Fades once per rendered frame, so it keeps running while time is stopped.
        if (opacityWhite > 0)
        {
            opacityWhite -= 0.05f;
            if (objUI && objUI.transform.Find("imgWhite"))
            {
                objUI.transform.Find("imgWhite").GetComponent<Image>().color = new Color(1, 1, 1, Mathf.Max(opacityWhite, 0));
            }
        }
        if (state == ST_GAME && msgBoxStatus != string.Empty)
        {
            // The continue popup's answers, set by UICanvases while the game is paused.
            if (msgBoxStatus == "continue")
            {
                msgBoxStatus = string.Empty;
                objUI.transform.Find("popupContinue").gameObject.SetActive(false);
                objUI.transform.Find("popupwhoops").gameObject.SetActive(false);
                // Restores the time that showContinue stopped, before the respawn.
                Time.timeScale = 1;
                respawnMyPlayer();
                saveRecord();
            }
            else if (msgBoxStatus == "dontContinue")
            {
                msgBoxStatus = string.Empty;
                // Declining drops the power level and leaves the stage. The checkpoint and
                // accumulated damage stay saved, so starting the same map again resumes from the
                // checkpoint.
                powerLv = 0;
                saveRecord();
                setState(ST_STAGESELECT);
            }
        }
    }

    void readControls()
    {
        // Only controller 0 is read here.
        joyX[0] = Input.GetAxisRaw("Horizontal");
        joyY[0] = Input.GetAxisRaw("Vertical");
        if (joyX[0] != 0 || joyY[0] != 0)
        {
            isControllerControl = true;
        }
        // Fire A obeys blockButtonCount; fire B does not.
        bool a = (Input.GetButton("Fire1") || UICanvases.isPressA) && blockButtonCount <= 0;
        bool b = Input.GetButton("Fire2") || UICanvases.isPressB;
        // kPressA counts the frames held, and is -1 on the frame of release.
        if (a)
        {
            // Example: holding for three frames reads 1, 2, 3, then -1 on release, then 0. A press
            // on the frame after a release starts again at 1.
            kPressA = kPressA < 0 ? 1 : kPressA + 1;
        }
        else if (kPressA > 0)
        {
            kPressA = -1;
            releaseChargeFrame[0] = Common.FrameCount();
        }
        else
        {
            kPressA = 0;
        }
        // B only counts frames held and falls straight back to 0 on release.
        kPressB = b ? kPressB + 1 : 0;
    }

    void doGame()
    {
        Player p = Player.GetMyPlayer();
        // The respawn token spends another 6 seconds sending this craft, so late clients see it.
        if (isMulti && sendSpawnFrame > 0)
        {
            sendSpawnFrame--;
            if (p && sendSpawnFrame % 60 == 0)
            {
                p.sendAction();
            }
        }
        if (!isMulti)
        {
            // Dead means no craft, state S_DIE or no HP left.
            bool dead = !p || p.state == GameObj.S_DIE || p.hp <= 0;
            deadFrame = dead ? deadFrame + 1 : 0;
            // At 90 frames the popup opens and time stops. FixedUpdate halts with it, so deadFrame
            // stays at 90 until the player answers.
            if (deadFrame == 90)
            {
                showContinue();
                return;
            }
            // A dead player in single play cannot clear the stage.
            if (dead)
            {
                return;
            }
        }
        // The stage is clear when the camera has stopped at the last bound and no boss is alive.
        if (camBound && (!nextBound || nextBound == camBound) && !isBossAlive())
        {
            // The clear condition must hold for 60 steps in a row, and any break resets the count.
            clearFrame++;
            if (clearFrame >= 60)
            {
                setState(ST_STAGECLEAR);
            }
        }
        else
        {
            clearFrame = 0;
        }
    }

    /// <summary>
    /// An empty list counts as no boss alive, so a stage without a boss clears once the camera
    /// stops.
    /// </summary>
    static bool isBossAlive()
    {
        foreach (object o in bossList)
        {
            GameObj boss = o as GameObj;
            if (boss && boss.hp > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The boss's coins burst from the camera target as coin pickups, largest first; the craft
    /// gathers them while the stage clears.
    /// </summary>
    static void dropBossCoins()
    {
        int[] values = { 250, 100, 25, 10 };
        int[] spawnIDs = { 7, 6, 5, 0 };
        // values and spawnIDs are parallel. Example: 387 drops coins of 250, 100, 25 and 10,
        // leaving 2, and that remainder drops one more 10-coin.
        int left = bossCoinCount;
        for (int i = 0; i < values.Length; i++)
        {
            // What is left under the smallest coin still drops one.
            while (left >= values[i] || (i == values.Length - 1 && left > 0))
            {
                // Each coin is parented to the room and switched into its boss-coin state.
                GameObject obj = MapManager.Inst(MapManager.GetInstance().spawnList[spawnIDs[i]], MapManager.targetCamPos, Quaternion.identity);
                obj.transform.parent = MapManager.rootRoom.transform;
                obj.GetComponent<Pickup>().setState(Pickup.ST_BOSSCOIN);
                left -= values[i];
            }
        }
    }

    static void showContinue()
    {
        Common.PlayForcedSound("gameover");
        // Clears any old answer before the popup can set a new one.
        msgBoxStatus = string.Empty;
        GameObject popup = objUI.transform.Find("popupContinue").gameObject;
        popup.SetActive(true);
        setText("popupContinue/txtContinueCount", "" + myContinue);
        selectedButton = popup.transform.Find("btnContinue").GetComponent<Selectable>();
        focusSelectedButton();
        // Time stops last. Update keeps running, so it still picks up msgBoxStatus.
        Time.timeScale = 0;
    }

    static void updateHUD()
    {
        setText("txtCoin", "" + myCoin);
        setText("txtAmmo", "" + myAmmo);
        setText("txtContinue", "" + myContinue);
        setText("txtPower", "" + powerLv);
        // Example: 30 of 120 shows 25%, and a zero total shows 0%.
        setText("txtDistance", distanceTotal > 0 ? Mathf.RoundToInt(distanceDone * 100 / distanceTotal) + "%" : "0%");
    }

    static void updateShop()
    {
        setText("txtCoin", "" + myCoin);
        setText("txtContinue", "" + myContinue);
    }

    static void setText(string path, string s)
    {
        // Skips paths that are missing or hold no Text, so every screen can share calls such as
        // txtCoin.
        Transform t = objUI ? objUI.transform.Find(path) : null;
        if (t && t.GetComponent<Text>())
        {
            t.GetComponent<Text>().text = s;
        }
    }

    static void setActive(string path, bool isActive)
    {
        Transform t = objUI ? objUI.transform.Find(path) : null;
        if (t)
        {
            t.gameObject.SetActive(isActive);
        }
    }

    // === Overlays and focus ===

    public static void setOverlay(GameObject popup, string buttonName)
    {
        // Only one overlay shows at a time. Showing the same popup again keeps it active.
        if (objOverlay && objOverlay != popup)
        {
            objOverlay.SetActive(false);
        }
        popup.SetActive(true);
        objOverlay = popup;
        // Focus moves only when the named button exists inside the popup.
        if (!string.IsNullOrEmpty(buttonName) && popup.transform.Find(buttonName))
        {
            selectedButton = popup.transform.Find(buttonName).GetComponent<Selectable>();
            focusSelectedButton();
        }
    }

    public static void removeOverlay()
    {
        if (objOverlay)
        {
            objOverlay.SetActive(false);
        }
        objOverlay = null;
    }

    public static void focusSelectedButton()
    {
        if (selectedButton && !isBlockFocusButton)
        {
            selectedButton.Select();
        }
    }

    // === Screen updates ===

    public static void updateStat()
    {
        setText("txtCoin", "" + myCoin);
        // The name follows selectedCharID, while level, stats and prices follow myCharID.
        setText("txtCharName", getCharName(selectedCharID));
        setText("txtLevel", "LV " + charLevel[myCharID]);
        for (int i = 0; i < 3; i++)
        {
            setText("txtStat" + i, "" + stat[myCharID, i]);
            // An upgrade costs the current stat level times 100.
            setText("txtUpgradeCost" + i, "" + getUpgradePrice(myCharID, i));
        }
    }

    public static void updateUnlockChar()
    {
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            setActive("tsuicharselect/btnChar" + i + "/lock", !unlockedChar[i]);
        }
        // The buy button shows only while the selected character is locked.
        setActive("tsuicharselect/btnCharBuy", !unlockedChar[selectedCharID]);
        setText("tsuicharselect/btnCharBuy/txtPrice", "" + getCharPrice(selectedCharID));
    }

    public static void updateUnlockPet()
    {
        for (int i = 0; i < MAX_PET_ID; i++)
        {
            setActive("tsuicharselect/btnPet" + i + "/lock", !unlockedPet[i]);
        }
    }

    public static void updateStageIcon()
    {
        for (int i = 1; i <= MAX_STAGE_ID; i++)
        {
            // Example: with unlockedStage at 6, stage icons 7 to 12 are locked.
            setActive("tsuistageselect/stages/btnStage" + i + "/lock", i > unlockedStage[saveRecordID]);
        }
        // The ending opens once the quest's last stage is cleared: quest 1 needs unlockedStage of
        // at least 5.
        setActive("tsuistageselect/btnEnd/lock", unlockedStage[saveRecordID] < getMaxStageID(questID) + 1);
        setText("txtCoin", "" + myCoin);
        setText("txtStageName", getMapName("stage" + mapID));
        setText("txtQuest", "QUEST " + questID);
    }

    // === Rules ===

    public static void updateDifficulty()
    {
        // At hard (0.5): HP 2×, damage 1.5×, bullet speed 1.25×, frequency 3, record 1. At gamer
        // (1): 3×, 2×, 1.5×, frequency 2, record 2.
        aiHPRatio = 1f + difficulty * 2f;
        aiDamageRatio = 1f + difficulty;
        aiBulletSpeedRatio = 1f + difficulty * 0.5f;
        // A modulus on the AI's frame count: lower shoots more often.
        aiShootFrequency = 4 - Mathf.RoundToInt(difficulty * 2f);
        // Each difficulty keeps its own open stages through this index.
        saveRecordID = (int)(difficulty * 2);
        setText("txtDifficulty", difficulty <= 0 ? "NORMAL" : (difficulty <= 0.5f ? "HARD" : "GAMER"));
    }

    public static int getMinStageID(int quest)
    {
        // Quest 2 gives 5, and with getMaxStageID quest 2 covers stages 5 to 8.
        return (quest - 1) * 4 + 1;
    }

    public static int getMaxStageID(int quest)
    {
        return quest * 4;
    }

    public static int getAmmo(int charID)
    {
        // An ammo stat of 1 gives 3 shots.
        return 2 + stat[charID, 2];
    }

    public static int getCharPrice(int charID)
    {
        // 500 for character 0 up to 4000 for character 7.
        return charID * 500 + 500;
    }

    public static int getPetPrice(int petID)
    {
        // Pet 0 costs nothing.
        return petID * 250;
    }

    public static int getUpgradePrice(int charID, int type)
    {
        return stat[charID, type] * 100;
    }

    public static int getXPNeeded(int level)
    {
        // Level 1 needs 100 XP and level 2 needs 200.
        return level * 100;
    }

    public static void addXPChar(int charID, float xp)
    {
        charXP[charID] += xp;
        // Loops so one large gain can raise several levels. Example: level 1 with 0 XP gaining 350
        // becomes level 2 with 250, then level 3 with 50.
        while (charXP[charID] >= getXPNeeded(charLevel[charID]))
        {
            charXP[charID] -= getXPNeeded(charLevel[charID]);
            charLevel[charID]++;
            Common.PlayForcedSound("levelup");
            CustomLog("levelUp" + charID + "_" + charLevel[charID]);
            Player p = Player.GetMyPlayer();
            // Only the live craft of that character takes the new level.
            if (p && p.charID == charID)
            {
                p.level = charLevel[charID];
            }
            // The effect joins the room when one exists; otherwise it stays unparented.
            GameObject fx = Instantiate(GetInstance().objLevelUp, MapManager.targetCamPos, Quaternion.identity);
            if (MapManager.rootRoom)
            {
                fx.transform.SetParent(MapManager.rootRoom.transform);
            }
        }
    }

    /// <summary>
    /// Indexed by character ID, eight entries to match MAX_CHAR_ID. The getters below do no range
    /// check.
    /// </summary>
    static readonly string[] charNames = { "Creed", "Angelica", "Otis", "Ted", "Roland", "Paul", "Jonathan", "Messenger" };
    static readonly string[] charDescriptions = {
        "Twin guns. Special: homing missiles.",
        "Spread shot. Special: energy ring.",
        "Heavy gun. Special: napalm.",
        "Twin guns and a shield. Special: heal.",
        "Rapid fire. Special: air strike.",
        "Diagonal fire and a shield. Special: diagonal barrage.",
        "Wide shot and a shield. Special: barrier.",
        "Flame thrower. Special: flame wall."
    };
    /// <summary>
    /// Indexed by pet ID, eight entries to match MAX_PET_ID.
    /// </summary>
    static readonly string[] petNames = { "Freebie", "Laser", "Bomber", "Homing", "Regen", "Spinner", "Trail", "Rapid" };
    static readonly string[] petDescriptions = {
        "Flies along and shoots ahead.",
        "Fires a laser beam.",
        "Drops bombs below.",
        "Launches homing shots.",
        "Slowly mends your craft.",
        "Spins shots all around.",
        "Leaves a burning trail.",
        "Shoots very fast."
    };
    static readonly string[] randomNames = { "Ace", "Blaze", "Comet", "Dash", "Echo", "Falcon", "Ghost", "Hawk", "Jet", "Nova", "Rocket", "Viper" };

    public static string getCharName(int charID)
    {
        return charNames[charID];
    }

    public static string getCharShortDescription(int charID)
    {
        return charDescriptions[charID];
    }

    public static string getCharMapName(int charID)
    {
        return charNames[charID].ToLower();
    }

    public static string getPetName(int petID)
    {
        return petNames[petID];
    }

    public static string getPetShortDescription(int petID)
    {
        return petDescriptions[petID];
    }

    public static string getPetPngName(int petID)
    {
        return "uipet" + petID;
    }

    public static string getMapName(string map)
    {
        // Non-stage names such as "choosing" come back unchanged.
        if (!isRealMap(map))
        {
            return map;
        }
        int id = int.Parse(map.Substring(5));
        // Example: "stage7" gives quest 2 and 7 - 5 + 1 = 3, so "Stage 2-3".
        int quest = (id - 1) / 4 + 1;
        return "Stage " + quest + "-" + (id - getMinStageID(quest) + 1);
    }

    public static string getRandomName()
    {
        return randomNames[(int)Common.RndReal(randomNames.Length)] + (int)Common.RndReal(1000);
    }

    public static string getLocation()
    {
        // Example: map 3 at checkpoint 2 gives "_stage3_cp2".
        return "_stage" + mapID + "_cp" + checkPointID;
    }

    public static void CustomLog(string s)
    {
        Debug.Log("CustomLog: " + s);
    }

    public static void doRate()
    {
        CustomLog("doRate");
        Application.OpenURL("https://play.google.com/store/apps/dev?id=DEVELOPER_ID");
    }

    // === Photon callbacks (PhotonMenu handles the lobby; these only note what the flow waits for) ===

    void OnDisconnectedFromPhoton()
    {
        // Only sets the flag that ST_LEAVEGAMEMULTI waits for.
        isDisconnectSettled = true;
    }

    void OnPhotonCustomRoomPropertiesChanged()
    {
        // When the master reopens map choice, this client forgets its started map, so the same
        // stage ID can start again.
        if (getRoomMap() == "choosing")
        {
            startedMap = string.Empty;
        }
    }

    // === Record ===

    public static void saveRecord()
    {
        // Each key here must match its read in loadRecord. PlayerPrefs.Save at the end writes them
        // all to disk.
        PlayerPrefs.SetInt("myCoin", myCoin);
        PlayerPrefs.SetInt("myContinue", myContinue);
        PlayerPrefs.SetInt("myCharID", myCharID);
        PlayerPrefs.SetInt("mySkinID", mySkinID);
        PlayerPrefs.SetInt("myPetID0", myPetID[0]);
        PlayerPrefs.SetInt("myPetID1", myPetID[1]);
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            PlayerPrefs.SetInt("unlockedChar" + i, unlockedChar[i] ? 1 : 0);
            PlayerPrefs.SetInt("charLevel" + i, charLevel[i]);
            PlayerPrefs.SetFloat("charXP" + i, charXP[i]);
            for (int j = 0; j < 3; j++)
            {
                PlayerPrefs.SetInt("stat" + i + "_" + j, stat[i, j]);
            }
        }
        for (int i = 0; i < MAX_PET_ID; i++)
        {
            PlayerPrefs.SetInt("unlockedPet" + i, unlockedPet[i] ? 1 : 0);
        }
        for (int i = 0; i < unlockedStage.Length; i++)
        {
            PlayerPrefs.SetInt("unlockedStage" + i, unlockedStage[i]);
        }
        PlayerPrefs.SetInt("checkPointID", checkPointID);
        PlayerPrefs.SetInt("checkPointMapID", checkPointMapID);
        PlayerPrefs.SetFloat("accuDamage", accuDamage);
        PlayerPrefs.SetFloat("accuDamageTotal", accuDamageTotal);
        PlayerPrefs.SetFloat("difficulty", difficulty);
        PlayerPrefs.SetFloat("sensitivity", sensitivity);
        PlayerPrefs.SetFloat("controlDirX", controlDirX);
        PlayerPrefs.SetInt("qualityLevel", qualityLevel);
        PlayerPrefs.SetInt("hasSound", hasSound ? 1 : 0);
        PlayerPrefs.SetInt("hasMusic", hasMusic ? 1 : 0);
        PlayerPrefs.SetString("language", LocalizationManager.CurrentLanguage);
        PlayerPrefs.SetString("myCountry", myCountry);
        PlayerPrefs.SetInt("regionID", regionID);
        PlayerPrefs.SetInt("playerCount", playerCount);
        PlayerPrefs.SetInt("isFullUnlock", isFullUnlock ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static void loadRecord()
    {
        // The defaults define a new player: 500 coins, 3 continues, the first character and pet
        // open, every level and stat at 1, and stage 1 open in each record.
        myCoin = PlayerPrefs.GetInt("myCoin", 500);
        myContinue = PlayerPrefs.GetInt("myContinue", 3);
        myCharID = PlayerPrefs.GetInt("myCharID", 0);
        // The skin defaults to the saved character.
        mySkinID = PlayerPrefs.GetInt("mySkinID", myCharID);
        selectedCharID = myCharID;
        myPetID[0] = PlayerPrefs.GetInt("myPetID0", 0);
        myPetID[1] = PlayerPrefs.GetInt("myPetID1", 0);
        petSlotID = 0;
        for (int i = 0; i < MAX_CHAR_ID; i++)
        {
            unlockedChar[i] = PlayerPrefs.GetInt("unlockedChar" + i, i == 0 ? 1 : 0) == 1;
            charLevel[i] = PlayerPrefs.GetInt("charLevel" + i, 1);
            charXP[i] = PlayerPrefs.GetFloat("charXP" + i, 0);
            for (int j = 0; j < 3; j++)
            {
                stat[i, j] = PlayerPrefs.GetInt("stat" + i + "_" + j, 1);
            }
        }
        for (int i = 0; i < MAX_PET_ID; i++)
        {
            unlockedPet[i] = PlayerPrefs.GetInt("unlockedPet" + i, i == 0 ? 1 : 0) == 1;
        }
        for (int i = 0; i < unlockedStage.Length; i++)
        {
            unlockedStage[i] = PlayerPrefs.GetInt("unlockedStage" + i, 1);
        }
        checkPointID = PlayerPrefs.GetInt("checkPointID", 0);
        checkPointMapID = PlayerPrefs.GetInt("checkPointMapID", 0);
        accuDamage = PlayerPrefs.GetFloat("accuDamage", 0);
        accuDamageTotal = PlayerPrefs.GetFloat("accuDamageTotal", 0);
        difficulty = PlayerPrefs.GetFloat("difficulty", 0);
        sensitivity = PlayerPrefs.GetFloat("sensitivity", 1f);
        controlDirX = PlayerPrefs.GetFloat("controlDirX", 1f);
        qualityLevel = PlayerPrefs.GetInt("qualityLevel", 1);
        hasSound = PlayerPrefs.GetInt("hasSound", 1) == 1;
        hasMusic = PlayerPrefs.GetInt("hasMusic", 1) == 1;
        string language = PlayerPrefs.GetString("language", string.Empty);
        // Only a language known to the localization replaces the current one. An empty or unknown
        // saved value keeps the default.
        if (LocalizationManager.GetAllLanguages().Contains(language))
        {
            LocalizationManager.CurrentLanguage = language;
        }
        myCountry = PlayerPrefs.GetString("myCountry", string.Empty);
        regionID = PlayerPrefs.GetInt("regionID", 0);
        playerCount = PlayerPrefs.GetInt("playerCount", 0);
        isFullUnlock = PlayerPrefs.GetInt("isFullUnlock", 0) == 1;
        // Power is never stored, so each session starts at 0.
        powerLv = 0;
        // Unity quality index 6 plus the option, so 7 for good.
        QualitySettings.SetQualityLevel(6 + qualityLevel);
        // Derives the AI values and saveRecordID from the loaded difficulty.
        updateDifficulty();
    }
}
