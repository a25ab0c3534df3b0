/*
 * Runs a scripted ending cutscene timed by stateFrame, which counts FixedUpdate steps. Each step
 * this object moves by MapManager.scrollVel and the camera copies its pose, the ship is shaken,
 * explosion effects are spawned near a point ahead of the camera, and dialogue lines are typed out
 * a little at a time. Fixed step numbers change scroll speed, character states and the lines in
 * the three dialogue Text slots. How far the sequence goes depends on GameUI.difficulty: a lower
 * value fades to black with an unlock message earlier and skips every later event.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingCamera : MonoBehaviour {

    public GameObject[] objPlayers;
    public GameObject objShip;
    public static GameObject objBlack;

    /// <summary>
    /// Filled in Start from the objects named txtDialog1 to txtDialog3; slot 2 is written only with
    /// the closing unlock message.
    /// </summary>
    public static Text[] txtDialog = new Text[3];
    public static string[] strDialog = new string[3];

	private float alpha;
    private int stateFrame = 0;
	/// <summary>
	/// Characters of each strDialog entry shown so far; a float so it can grow by 0.4 per step.
	/// </summary>
	private float[] dialogLen = new float[3];


	// Use this for initialization
	void Start () {
        objBlack = GameObject.Find("imgBlack");
        for (int i=0; i<3; i++) {
            txtDialog[i] = GameObject.Find("txtDialog" + (i + 1).ToString()).GetComponent<Text>();
            txtDialog[i].text = "";
            strDialog[i] = "";
        }
        // The overlay starts fully transparent; alpha later raises it to black.
        objBlack.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		print("endingcam3 " + objBlack);

	}
	
	void FixedUpdate () {
       
        stateFrame++;

        // Scroll starts at 0.6 left per step; it slows to 0.5 at 960 and 0.3 at 1080, and stops at
        // 1680.
        if (stateFrame == 1) {
            MapManager.scrollVel = Vector3.left *0.6f;
        }
      
        transform.position += MapManager.scrollVel;

        MyCamera.getInstance().transform.position = transform.position;
        MyCamera.getInstance().transform.eulerAngles = transform.eulerAngles;

        // Point 30 units in front of the camera, also used as the base for the effect spawns
        // below.
        MapManager.targetCamPos = transform.position + transform.forward*30;

        // The ship sits up for two steps, then down for two, by a random amount from
        // Common.Rnd(0.2f).
        if ((stateFrame % 4) < 2) {
            objShip.transform.localPosition = Vector3.up * Common.Rnd(0.2f);
        } else {
            objShip.transform.localPosition = Vector3.down * Common.Rnd(0.2f);
        }

        // Random start point offset from targetCamPos; each of the four spawns below shifts it
        // again, so the effects trail along a random path.
        Vector3 vec = MapManager.targetCamPos;
        vec.x += 5 + Common.Rnd(20.0f);
        vec.y += -20 + Common.Rnd(40.0f);
        vec.z += -7 + Common.Rnd(20.0f);

		for (int i=0; i<3; i++) {
			// Typewriter effect at 0.4 characters per step, so a 40-character line takes 100
			// steps; resetting dialogLen to 0 restarts a line, and the loop stops once the whole
			// string shows.
			if( dialogLen[i] < strDialog[i].Length ){
				dialogLen[i] += 0.4f;
				int fl = Mathf.FloorToInt( dialogLen[i] );
				txtDialog[i].text = strDialog[i].Substring(0,fl);
			}
		}
		// Explosions stop after step 839.
		if( stateFrame < 840 ){
	        for (int i = 0; i < 4; i++) {
	            vec.x += -5 + Common.Rnd(10.0f);
	            vec.y += -5 + Common.Rnd(10.0f);
	            vec.z += -2 + Common.Rnd(4.0f);
	            GameObject obj = Instantiate<GameObject>(MapManager.GetInstance().fxList[0], vec, Quaternion.identity);
	            obj.transform.parent = MapManager.rootRoom.transform;
	            obj.transform.localScale *= 0.6f + Common.Rnd(1.0f);
	        }
	    }
        if (stateFrame == 60) {
			txtDialog[0].color = Color.yellow;
			strDialog[0] = "PAUL: She's gonna blow!";
			dialogLen[0] = 0;
        }
        if (stateFrame == 360) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: Out of the way you fat bug!";
			dialogLen[0] = 0;
            // objPlayers[3] is sent off here and brought back at 1680; objPlayers[4] escapes at
            // 600.
            objPlayers[3].GetComponent<EndingChar>().setState(EndingChar.END_DIE);
        }
        if (stateFrame == 600) {
			txtDialog[1].color = Color.cyan;
			strDialog[1] = "ROLAND: I'll deal with you another day, bye!";
			dialogLen[1] = 0;
            objPlayers[4].GetComponent<EndingChar>().setState(EndingChar.END_ESCAPE);
        }
        if (stateFrame == 960) {
			// Clears both the shown and the stored text so the typewriter loop does not write the
			// old line back.
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
			txtDialog[0].color = Color.red;
			strDialog[0] = "CREED: We made it! wait...\n    what happened to Otis?!";
			dialogLen[0] = 0;
			MapManager.scrollVel = Vector3.left*0.5f;
        }
		if (stateFrame == 1080) {
			MapManager.scrollVel = Vector3.left*0.3f;
		}
        if (stateFrame == 1200) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: NOOO! OTIS~\n   he didn’t make it... BOOHOO!";
			dialogLen[0] = 0;
        }

        // Lowest difficulty ends here: alpha rises 0.02 per step, about 50 steps to black, then
        // the unlock line is typed into slot 2 by the loop above on later steps. Returning on
        // every step skips all later events.
        if (GameUI.difficulty <= 0 && stateFrame > 1440) {
			
            if (alpha < 1) {
                alpha += 0.02f;
                objBlack.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
            } else {
                strDialog[2] = "You unlocked HARD MODE!!      \nBeat it to find out what really happens!";
            }
            return;
        }

        if (stateFrame == 1680) {// bossclear
            MapManager.scrollVel = Vector3.zero;

			objPlayers[3].GetComponent<EndingChar>().setState(EndingChar.END_COMEBACK);
			txtDialog[0].color = Color.magenta;
			strDialog[0] = "OTIS: Looking for me?";
			dialogLen[0] = 0;
        }
        if (stateFrame == 1860) {
			txtDialog[1].color = Color.green;
			strDialog[1] = "ANGELICA: You're alive... ASSHOLE!";
			dialogLen[1] = 0;
        }

        if (stateFrame == 2160) {
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
			txtDialog[0].color = new Color(1, 0.5f, 0);
			strDialog[0] = "ROBOT 2187: Anyone seen robot 3587?";
			dialogLen[0] = 0;
        }
        if (stateFrame == 2400) {
			txtDialog[1].color = Color.red;
			strDialog[1] = "CREED: Hate to break it to ya but...";
			dialogLen[1] = 0;
        }
        if (stateFrame == 2640) {
			txtDialog[0].color = Color.red;
			strDialog[0] = "CREED: He probably exploded in the wreck";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
        }
        if (stateFrame == 2880) {
			txtDialog[1].color = new Color(1, 0.5f, 0);
			strDialog[1] = "ROBOT 2187: NOOoooOOOooo!!";
			dialogLen[1] = 0;
        }
		// Difficulty up to 0.5 stops at 3060, before that step's line is set, because this check
		// comes first.
		if (GameUI.difficulty <= 0.5f && stateFrame >= 3060) {
            if (alpha < 1) {
                alpha += 0.02f;
                objBlack.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
            } else {
                strDialog[2] = "You unlocked GAMER MODE!!      \nBeat it to find out what really happens!";
            }
            return;
        }
        if (stateFrame == 3060) {
			txtDialog[0].color = new Color(1, 0.5f, 0);
			strDialog[0] = "ROBOT 2187: We will never drill minerals together again *sob*";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
        }
        if (stateFrame == 3360) {
			txtDialog[0].color = Color.yellow;
			strDialog[0] = "PAUL: Sorry boy, these things happen";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
        }
        if (stateFrame == 3600) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: Just a job man, but I made a few bucks. Lets head down to the Kebab shop!";
			dialogLen[0] = 0;
			txtDialog[1].text = strDialog[1] = "";dialogLen[1] = 0;
        }

        // Difficulty up to 1 fades out after the last line; above 1 no fade happens here.
        if (GameUI.difficulty <= 1 && stateFrame >= 3900) {
            if (alpha < 1) {
                alpha += 0.02f;
                objBlack.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
            } else {
                strDialog[2] = "You unlocked WANKER MODE!!      \njust kidding! thanks for playing to the end!";
            }
            return;
        }
	}
}
