/*
 * Drives collectible items (power-ups, coins, hearts, respawn tokens and clear items) from spawn
 * to collection. Start drops items behind the camera, and in multiplayer some power-ups and hearts
 * at random. It then fixes depth and scale and registers an object ID with MapManager. FixedUpdate
 * moves the item according to its state and pulls it toward the local player when close.
 * OnTriggerEnter matches the object name's suffix to apply the reward, but only for the local
 * player and only once invFrame has passed.
 */
using UnityEngine;

public class Pickup : GameObj {
    /// <summary>
    /// State codes set through state or setState; any value not handled explicitly in FixedUpdate,
    /// including ST_POWUP, gets the default drifting motion.
    /// </summary>
    public static int ST_POWUP = 2001;
    public static int ST_RESPAWN = 2002;
    public static int ST_BOSSCOIN = 2003;
    public static int ST_REMOVE = 2004;
    public static int ST_CLEAR = 2005; 

    /// <summary>
    /// Radius, before camera scaling, inside which FixedUpdate pulls the item toward the local
    /// player; zero or less turns the pull off.
    /// </summary>
    float suckRange = 6f;

    public void Start() {
        // Random starting phase for the sine/cosine bobbing in FixedUpdate.
        angle = Common.Rnd(6);

        // Items placed more than 5 units left of the camera target have already scrolled past, so
        // they are discarded before base setup runs.
        if (transform.position.x < MapManager.targetCamPos.x - 5) {
            Destroy(this.gameObject);
            return;
        }

        base.Start();
        // In multiplayer, a power-up or heart is removed when RndReal(100) comes out below 20.
        if (name.EndsWith("powup") && GameUI.isMulti && Common.RndReal(100) < 20) {
            Destroy(this.gameObject);
            return;
        }
        if (name.EndsWith("heart") && GameUI.isMulti && Common.RndReal(100) < 20) {
            Destroy(this.gameObject);
            return;
        }
        // Rotation is reset and gravity is turned off so that motion comes only from the pos
        // writes in FixedUpdate. Z is snapped to the camera bound's plane.
        transform.eulerAngles = Vector3.zero;
        GetComponent<Rigidbody>().useGravity = false;
        if (GameUI.camBound!=null) {
            pos = transform.position;
            pos.z = GameUI.camBound.transform.position.z;
            transform.position = pos;
        }

        if (name.EndsWith("powup")) {
            spin.x = -3;
        }

        // Coins share the "coin" ID, are marked recyclable and are scaled by the camera bound's y
        // scale.
        if (name.StartsWith("itemcoin")) {
            isRecyclable = true;
     
            objectID = "coin";
            if (GameUI.camBound!=null) {
                transform.localScale *= GameUI.camBound.transform.localScale.y;
            }
        }

        // Captured after the coin rescale, so the pulse in FixedUpdate oscillates around the final
        // size.
        startScale = transform.localScale;

        if (name.EndsWith("respawn")) {
            state = ST_RESPAWN;
        }

        // Map-placed items without an ID get one built from their position, rounded to one
        // decimal. For example, (12.34, -3.46) gives ex 12.3 and ey -3.5, so rndID is round(8.8) =
        // 9 and the ID is "p12.3_-3.5".
        if (!isSpawn && objectID == string.Empty) {
            float ex = Mathf.RoundToInt(transform.position.x * 10) / 10f;
            float ey = Mathf.RoundToInt(transform.position.y * 10) / 10f;
            rndID = Mathf.RoundToInt(ex + ey);
            objectID = "p" + ex + "_" + ey;            
            MapManager.addObjectID(objectID, this);
        }
    }

    /// <summary>
    /// Removes the downed player object named by targetID. If that player is the local one, hides
    /// the waiting banner and spawns a fresh local player at the camera target with 60 frames of
    /// invulnerability.
    /// </summary>
    void doRespawn() {
        GameObj gameObj = (GameObj)MapManager.objectMap[targetID];
        if (gameObj) {
            MapManager.removeObject(gameObj);
        }
        if (Common.getMyPlayerID()==targetID) {
            GameUI.objUI.transform.Find("txtLarge").gameObject.SetActive(false);
            GameObj newPlayer = MapManager.spawnPlayer(Common.getMyPlayerID(), PhotonNetwork.playerName, GameUI.mySkinID, GameUI.myRank, GameUI.myCountry, GameUI.myRating);
            newPlayer.transform.position = newPlayer.pos = MapManager.targetCamPos;
            newPlayer.invFrame = Common.FrameCount() + 60;
            GameUI.sendSpawnFrame = 361;
        }
    }

    void FixedUpdate() {
        stateFrame++;
        angle += 0.02f;

        float scaleCoef = 1f;
        // scaleCoef follows the camera bound's y scale so that offsets and ranges scale with it;
        // it stays 1 when there is no bound.
        if (GameUI.camBound!=null) {
            scaleCoef = GameUI.camBound.transform.localScale.y;
        }

        pos = transform.position;
        // Spawns the clear weapon effect under the room root and removes the item in the same
        // step.
        if (state == ST_CLEAR)
        {
            Common.PlayForcedSound("pickupexplosion");
            GameObject objClear = (GameObject)Instantiate(MapManager.GetInstance().weaponList[Weapon.weaponClear], transform.position, Quaternion.identity);
            objClear.transform.parent = MapManager.rootRoom.transform;
            MapManager.removeObject(this);
        }
        else 
        if (state == ST_RESPAWN) {
            // On the first respawn frame, the owner sees the localized waiting banner and the
            // token shows the downed player's nickname.
            if (stateFrame == 1) {
                if (targetID == Common.getMyPlayerID()) {
                    GameUI.objUI.transform.Find("txtLarge").gameObject.SetActive(true);
                    GameUI.objUI.transform.Find("txtLarge").GetComponent<UnityEngine.UI.Text>().text = I2.Loc.ScriptLocalization.Get("AWAITING REVIVAL");
                }
                transform.Find("txtName").GetComponent<TextMesh>().text = nickName;
            }

            // The token bobs with the scroll for 1200 frames while a boss is present, or 780
            // otherwise. After that it drifts left 0.1 per step until it passes camRangeX+5 behind
            // the camera target, which revives the player.
            int waitFrame = GameUI.bossList.Count > 0 ? 1200 : 780;
            if (stateFrame>waitFrame) {
                pos.x -= 0.1f;
            }
            pos.z = MapManager.targetCamPos.z;
            pos.y += Mathf.Cos(angle) * 0.1f * scaleCoef;
            pos += MapManager.scrollVel;

            if (pos.x < MapManager.targetCamPos.x - (MapManager.camRangeX+5f)) {
                pos.x = MapManager.targetCamPos.x + MapManager.camRangeX+10f;
                doRespawn();
                Destroy(this.gameObject);
                return;
            }

            // Stage clear revives the player at once, whatever the remaining wait.
            if (GameUI.state == GameUI.ST_STAGECLEAR) {
                doRespawn();
                Destroy(this.gameObject);
                return;            
            }
        } else 
        if (state == ST_BOSSCOIN) {
            // Boss coins burst out with a random velocity scaled to the camera bound. Their
            // collider stays off until invFrame+1, 41 frames after the first step.
            if (stateFrame==1) {
                vel.x = -0.4f + Common.Rnd(0.8f);
                vel.y = -0.2f + Common.Rnd(0.6f);
                vel.x *= GameUI.camBound.transform.localScale.x;
                vel.y *= GameUI.camBound.transform.localScale.y;
                invFrame = Common.FrameCount() + 40;
                GetComponent<SphereCollider>().enabled = false;
            }
            pos += vel + MapManager.scrollVel;
            // Velocity decays 2% per step; after 90 frames a small downward pull is added each
            // step.
            vel.x *= 0.98f;
            vel.y *= 0.98f;
            if (stateFrame>90) {
                vel.y -= 0.002f;
            }
            if (Common.FrameCount() == invFrame+1) {
                GetComponent<SphereCollider>().enabled = true;
            }
            // x is clamped to the camera's horizontal range so scattered coins stay within it.
            if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX) {
                pos.x = MapManager.targetCamPos.x - MapManager.camRangeX;
            }
            if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX) {
                pos.x = MapManager.targetCamPos.x + MapManager.camRangeX;
            }
        } else if (state == ST_REMOVE) {
            // Removal waits until the fourth frame in this state before broadcasting the object ID
            // and destroying the object.
            if (stateFrame >= 4) {
                Common.GetInstance().sendRemove(objectID);
                Destroy(this.gameObject);
            }
        } else {
            // Default state: a small circular bob of 0.05·scaleCoef per step. Items within
            // camRangeX of the camera follow only 30% of the scroll velocity.
            pos.x += Mathf.Sin(angle) * 0.05f * scaleCoef;
            pos.y += Mathf.Cos(angle) * 0.05f * scaleCoef;
            if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) < MapManager.camRangeX) {
                pos += MapManager.scrollVel * 0.3f;
            }
        }


        transform.position = pos;
        transform.eulerAngles = euler += spin;
        // Scale pulses ±6% around startScale, with a period of about 31 frames (2π/0.2).
        transform.localScale = startScale * (1 + Mathf.Sin(stateFrame * 0.2f) * 0.06f);

        Player my = Player.GetMyPlayer();
        // Within suckRange·scaleCoef of the local player and past invFrame, the item moves
        // 0.5·scaleCoef per step toward the player (within 6 units at scale 1). Position is
        // written again because the earlier write has already happened.
        if (suckRange>0 && my && Common.getDist3(my.pos, pos)<suckRange * scaleCoef && Common.FrameCount() > invFrame) {
            Vector3 vec = Vector3.Normalize(my.pos - pos);
            pos += vec * 0.5f * scaleCoef;
            transform.position = pos;
        }
    }

    public void OnTriggerEnter(Collider col) {
        Player player = col.gameObject.GetComponentInParent<Player>();

        // Touches by remote players, or before invFrame, are ignored here.
        if (player && player == Player.GetMyPlayer() && Common.FrameCount()>invFrame) {
           
            // Each power-up raises the level up to 5; at level 5 it gives 50 coins instead.
            // Reaching level 2 or 5 plays the pet sound, and other levels play the weapon sound.
            if (name.EndsWith("powup")) {
                int maxPowLv = 5;
                if (GameUI.powerLv >= maxPowLv) {
                    GameUI.myCoin += 50;
                    Common.PlayForcedSound("pickupcoin" + (1 + Common.Rnd(2)));
                } else {
                    player.powLv = GameUI.powerLv = GameUI.powerLv + 1;
                    if (GameUI.powerLv == 2 || GameUI.powerLv == 5) {
                        Common.PlayForcedSound("poweruppet");
                    } else {
                        Common.PlayForcedSound("powerupweapon");
                    }
                    player.setPowLv(player.powLv);
                }
                Destroy(this.gameObject);
                return;
            }
            // Coin suffixes add to both the coin total and the collection count. They then fall
            // through to the shared sendRemove and removeObject at the end.
            if (name.EndsWith("coin10")) {
                GameUI.myCoin += 10;               
                GameUI.coinCollectCount += 10;
                Common.PlayForcedSound("pickupcoin" + (1 + Common.Rnd(2)));
            }
            if (name.EndsWith("coin25")) {
                GameUI.myCoin += 25;               
                GameUI.coinCollectCount += 25;
                Common.PlayForcedSound("pickupcoin" + (1 + Common.Rnd(2)));
            }
            if (name.EndsWith("coin100")) {
                GameUI.myCoin += 100;                
                GameUI.coinCollectCount += 100;
                Common.PlayForcedSound("pickupcoin" + (1 + Common.Rnd(2)));
            }
            if (name.EndsWith("coin250")) {
                GameUI.myCoin += 250;             
                GameUI.coinCollectCount += 250;
                Common.PlayForcedSound("pickupcoin" + (1 + Common.Rnd(2)));
            }

            // Requests the target player's revival and switches to ST_REMOVE so FixedUpdate
            // destroys the token a few frames later. invFrame is pushed 600 frames ahead to block
            // further pickups meanwhile.
            if (name.EndsWith("respawn")) {
                Common.PlayForcedSound("pickuprespawn");
                Common.GetInstance().sendRespawn(targetID);
                setState(ST_REMOVE);
                invFrame = Common.FrameCount() + 600;
                GameUI.incrementAchievement("ACHIEVEMENT_ID_PLACEHOLDER", 1); 
                return;
            }
            // Heals 20 plus 20% of maxHP, capped at maxHP, and hpTotal gains only the amount
            // actually healed. With maxHP 100, hp 50 becomes 90 (+40); hp 80 would reach 120, cap
            // at 100 and add 20.
            if (name.EndsWith("heart")) {
                Common.PlayForcedSound("pickuphealth");
                if (player) {
                    float prevHP = player.hp;
                    player.hp += 20f + player.maxHP * 0.2f;
                    if (player.hp>player.maxHP) {
                        player.hp = player.maxHP;
                    }
                    GameUI.hpTotal += player.hp - prevHP;
                }
                Destroy(this.gameObject);
                return;
            }
            // Heals 10 plus 10% of maxHP, capped, without touching hpTotal, then falls through to
            // the shared removal.
            if (name.EndsWith("heartsmall")) {
                Common.PlayForcedSound("pickuphealth");
                if (player) {
                    player.hp += 10f + player.maxHP * 0.1f;
                    if (player.hp>player.maxHP) {
                        player.hp = player.maxHP;
                    }
                }                
            }
            // Returns without removing the item; FixedUpdate plays the clear burst and removes it
            // on the next step.
            if (name.EndsWith("clear")) {
                setState(ST_CLEAR);
                sendAction();
                return;
            }
            // Any name not handled above by an early return is broadcast for removal and taken out
            // of the map.
            Common.GetInstance().sendRemove(objectID);
            MapManager.removeObject(this);
        }
    }
}
