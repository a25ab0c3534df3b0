/*
 * Finds this object's numbered path-point children and its Enemy children, and keeps the enemies
 * hidden until the target camera position is within 40 units. It then shows them and, once that
 * position is more than 80 units away, destroys the whole object, children included.
 */
using UnityEngine;
public class Rail : GameObj {
    bool isActive = false;


    Enemy[] enemyList;

    bool isLoop = true;

    // Use this for initialization
    void Start () {
        //進行方向にあるパス番号を記録
        int maxNum = 0;
        for(int i = 0; i < 20; i++){
            Transform temp = this.transform.Find("p" + i);
            if(temp != null){
                // maxNum ends as the highest found index plus one; for example, p0 to p3 give 4.
                maxNum = i + 1;
            }
        }
        objLink = new GameObject[maxNum];
        //パス数決定
        for(int i = 0; i < maxNum; i++){
            objLink[i] = this.transform.Find("p" + i).gameObject;
        }

        //このRailに属する敵全部検索
        enemyList = GetComponentsInChildren<Enemy>();


        for (int i = 0; i < enemyList.Length; i++){
            enemyList[i].objParent = this;
            // Enemies start inactive and point back to this rail through objParent.
            enemyList[i].gameObject.SetActive(false);
        }

    }
	
	// Update is called once per frame
	void Update () {
        if (!isActive){
            if (Common.getDist3(MapManager.targetCamPos, transform.position) < 40f){
                // The flag is set only once, so the enemies are shown only once, and the 80-unit
                // removal check only starts after that.
                isActive = true;
                for (int i = 0; i < enemyList.Length; i++)
                {
                    enemyList[i].gameObject.SetActive(true);
                }
            }
        }else{
            //一定まで離れたら削除
            if (Common.getDist3(MapManager.targetCamPos, transform.position) > 80f)
            {
                //このゲームオブジェクト削除
                Destroy(this.gameObject);
            }
        }
	}

}
