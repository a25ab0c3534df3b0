/*
 * Runs a second scripted ending timed by stateFrame, which counts FixedUpdate steps. The camera is
 * placed once in Start, and the five objects in charList are driven through the pos array: each
 * step edits pos for shaking, bobbing and fly-away motion, and the end of the step writes pos back
 * to the objects. The boss shield, skull and heart are looked up by name and moved directly.
 * Dialogue is typed out 0.4 characters per step, and after step 2880 the screen fades to black
 * with a closing message.
 */
using UnityEngine;
using UnityEngine.UI;

public class EndingCamera2 : MonoBehaviour {

	public static Text[] txtDialog = new Text[3];
	public static string[] strDialog = new string[3];

	private int stateFrame = 0;
	public GameObject[] charList;
	private float alpha;
	public static GameObject objBlack;
    /// <summary>
    /// Working positions for charList, seeded from their scene positions in Start; writing these
    /// back each step overrides any other movement of those objects.
    /// </summary>
    Vector3[] pos = new Vector3[5];
	private float[] dialogLen = new float[3];
   

    // Use this for initialization
    void Start () {

        // The camera is set only once; nothing here moves it later.
        MyCamera.getInstance().transform.position = transform.position;
		objBlack = GameObject.Find("imgBlack");

		for (int i=0; i<3; i++) {
			txtDialog[i] = GameObject.Find("txtDialog"+(i+1).ToString()).GetComponent<Text>() ;
			txtDialog[i].text = "";
			strDialog[i] = "";
		}
		objBlack.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        for (int i = 0; i < 5; i++) {
            pos[i] = charList[i].transform.position;
        }
    }

    void FixedUpdate() {
        stateFrame++;

        // One explosion per step for the first 119 steps, scattered around a point offset from
        // pos[0].
        if (stateFrame < 120) {
            for (int i = 0; i < 1; i++) {
                Vector3 vec = pos[0] + Vector3.back*10 + Vector3.up*2 + Vector3.right*5;
                vec.x += -9 + Common.Rnd(18);
                vec.y += -3 + Common.Rnd(6);
                vec.z += -2 + Common.Rnd(4.0f);
                GameObject obj = Instantiate<GameObject>(MapManager.GetInstance().fxList[0], vec, Quaternion.identity);
                obj.transform.parent = MapManager.rootRoom.transform;
                obj.transform.localScale = Vector3.one * (1 + Common.Rnd(2.0f));
            }
        }
        // Up 0.2 then down 0.26 in every four steps: a shake with a net sink of 0.06 per cycle.
        if( stateFrame%4 == 1){
            pos[0].y += 0.2f;
        }

        if (stateFrame % 4 == 3) {
            pos[0].y -= 0.26f;
        }
        // Roll starts at -22 degrees and turns 0.03 further each step.
        charList[0].transform.eulerAngles = new Vector3(8, -3, -22 + stateFrame*-0.03f);
        GameObject.Find("bossshield").transform.eulerAngles = new Vector3(10, 0, -20 + stateFrame*-0.1f);
        if (stateFrame == 120) {// schlurgle
			txtDialog[0].color = Color.gray;
			strDialog[0] = "SCHLURGLE: Noooo....I'm Schlurgle the wise....\n           I miscalculated...";
			dialogLen[0] = 0;
        }
       
        // Slots 2 to 4 bob on a sine, each with its own phase from i.
        for (int i = 2; i < 5; i++) {
            pos[i].y += Mathf.Sin(i + stateFrame * 0.1f) * 0.01f;
        }
        // charList[1] drifts left and down from step 361 to 539, ahead of its line at 540.
        if (stateFrame > 360 && stateFrame < 480) {
            pos[1].x -= 0.18f;
            pos[1].y -= 0.04f;
        }
        if (stateFrame > 480 && stateFrame < 540) {
            pos[1].x -= 0.04f;
            pos[1].y -= 0.06f;
        }

        if (stateFrame == 540) { // messenger
			txtDialog[0].color = Color.red;
			strDialog[0] = "MESSENGER: This is what I came for";
			dialogLen[0] = 0;
            
        }
        // From 661 to 959 the skull is parented to charList[1] and kept 3 units below it at 0.7
        // scale while it flies up and left by (-0.1, 0.3) per step.
        if (stateFrame > 660 && stateFrame < 960) {
            GameObject.Find("bossskull").transform.parent = charList[1].transform;
            GameObject.Find("bossskull").transform.position = pos[1] + Vector3.down * 3;
            GameObject.Find("bossskull").transform.localScale = Vector3.one * 0.7f;

            pos[1].x -= 0.1f;
            pos[1].y += 0.3f;
        }
        // A single space, not empty: the typewriter loop only runs while dialogLen is below the
        // length, so an empty string would leave the old line on screen, while " " overwrites it.
        if (stateFrame == 780) {
			strDialog[0] = " ";
			dialogLen[0] = 0;
        }
        if (stateFrame == 840) {// angelica
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: What a strange man that was";
			dialogLen[0] = 0;
        }
        if (stateFrame == 1020) {
			strDialog[0] = " ";
			dialogLen[0] = 0;
        }
        if (stateFrame == 1140) {// jonathan
			txtDialog[0].color = Color.yellow;
			strDialog[0] = "JONATHAN: Should we give him a hand?";
			dialogLen[0] = 0;
        }
        // The heart is reparented to this object and rises 0.12 per step; it then bobs from 1681
        // to 2039 and drifts up and right from 2041 to 2339.
        if (stateFrame > 1440 && stateFrame < 1680) {
            GameObject.Find("bossheart").transform.parent = transform;
            GameObject.Find("bossheart").transform.position += Vector3.up * 0.12f;
        }
        if (stateFrame == 1500) {
			strDialog[0] = " ";
			dialogLen[0] = 0;
        }
        if (stateFrame == 1680) {// heart
			txtDialog[0].color = Color.grey;
			strDialog[0] = "SCHLURGLE: WooOOOoo... I am the heart of Schlurgle\n       it was fun playing with you";
			dialogLen[0] = 0;
        }
        if (stateFrame > 1680 && stateFrame < 2040) {
            GameObject.Find("bossheart").transform.position += Vector3.up * Mathf.Sin(stateFrame * 0.1f) * 0.06f;
        }
        if (stateFrame == 2040) { // heart
			txtDialog[0].color = Color.grey;
			strDialog[0] = "SCHLURGLE: but my work here is done, and I must now return to my dad";
			dialogLen[0] = 0;
        }
        if (stateFrame > 2040 && stateFrame < 2340) {
            GameObject.Find("bossheart").transform.position += (Vector3.up + Vector3.right) * 0.2f;
        }
        if (stateFrame == 2400) {
			txtDialog[0].color = Color.green;
			strDialog[0] = "ANGELICA: Spooky stuff... what rating is this game?\nAre you sure our 12 year old fans can handle that?";
			dialogLen[0] = 0;
        }

		for (int i=0; i<3; i++) {
			if( dialogLen[i] < strDialog[i].Length ){
				dialogLen[i] += 0.4f;
				int fl = Mathf.FloorToInt( dialogLen[i] );
				txtDialog[i].text = strDialog[i].Substring(0,fl);
			}
		}

		// After 2880 the fade runs and the return skips the write-back below, so characters stay
		// where they last were.
		if (stateFrame > 2880) {
			
			// fin
			if (alpha < 1) {
				alpha += 0.02f;
				objBlack.GetComponent<Image>().color = new Color(0, 0, 0, alpha);
			} else {
				strDialog[2] = "Thanks for playing to the end.\n more to come from Lanrazo Games!";
			}
			return;
		}
        for (int i = 0; i < 5; i++) {
            charList[i].transform.position = pos[i];
        }
    }
}
