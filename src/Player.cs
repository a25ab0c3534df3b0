/*
 * Drives one player ship as a per-frame state machine: FixedUpdate copies the transform into pos
 * and euler, advances stateFrame and calls the do* method for the current state. Start builds the
 * HP bar and enters the fly-in state. setMyPlayer marks one instance as the local player in the
 * static field player, and many branches compare against it. The local player reads GameUI input
 * in doFly, keeps itself inside the camera rectangle, fires shots and passive weapons by charID,
 * and periodically reports its velocity through sendAction. Other players are sent to S_FLYTO,
 * where doFlyTo moves them from targetPos and vel and fires a reduced set of shots.
 */
using System;
using UnityEngine;

    public class Player : GameObj {
		/// <summary>
		/// Visual roll angle. Input adds to it in steps of 3, each frame writes it to euler.z, and
		/// it then decays (×0.9 in doFly, ×0.93 in doFlyTo), so the ship levels out when input
		/// stops.
		/// </summary>
		private float tiltZ;
		/// <summary>
		/// The local human player, assigned in setMyPlayer and returned by GetMyPlayer. Start,
		/// doFly, doStand and setPowLv compare against it to tell the local ship from the others.
		/// </summary>
		public static Player player;
		public float sentRot;
	    public float sentShot;
        /// <summary>
        /// Frame number before which the special attack is refused. doSuper sets it to the current
        /// frame plus a per-character cooldown, and doFly checks FrameCount() &gt; blockBFrame.
        /// </summary>
        public int blockBFrame = 0;
	    /// <summary>
	    /// Velocity last reported through sendAction. doFly compares the current vel with it, and a
	    /// change above 0.2 forces an immediate resend.
	    /// </summary>
	    public Vector3 sentVel;
		private bool isHuman;
	    /// <summary>
	    /// While this is set, doFlyTo skips the frame-timed shots for charID 0 and 3.
	    /// </summary>
	    public GameObj objCharge;
        public GameObject objHPBar;
        /// <summary>
        /// Frame at or after which doFly may send the next position report. Setting it to 0 makes
        /// the next frame send.
        /// </summary>
        public int sendWalkTime = 0;
        /// <summary>
        /// Start indexes GameUI.colors with this value, so a valid index must be assigned before
        /// Start runs.
        /// </summary>
        public int colorID = -1;

        /// <summary>
        /// Sets up physics and the HP bar, writes the default stats, then enters the intro state.
        /// Movement is done by MovePosition and direct position writes, so gravity is turned off
        /// and rotation is frozen.
        /// </summary>
        public void Start () {
            base.Start();

			rigidbody = gameObject.GetComponent<Rigidbody> ();
			if (rigidbody == null) {
				rigidbody = gameObject.AddComponent<Rigidbody> ();
			}
			rigidbody.freezeRotation = true;
			rigidbody.useGravity = false;
			invFrameHurt = 90;

			// For an attached object, the local position is kept as the reference offset.
			if(objAttach) {
				posLocal = transform.localPosition;
			}

	        // Parenting the bar to the player's parent, not to the player, keeps it from
	        // inheriting the ship's roll and turns.
	        objHPBar = (GameObject)Instantiate(MapManager.GetInstance().spawnList[1], transform.position, Quaternion.identity);
	        objHPBar.GetComponent<HPBar>().targetObj = this;
	        objHPBar.transform.parent = transform.parent;
	        // In multiplayer the label is the nickname, followed by " #rank" when rank is above 0
	        // (nickname X with rank 3 gives "X #3"). In single player it is "rank #3", or empty
	        // when rank is 0 or less.
	        if (GameUI.isMulti) {
                if (rank > 0) {
                    objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text = nickName + " #"+rank;
                }
                else {
                    objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text = nickName;
                }
	        }
	        else {
                if (rank > 0) {
                    objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text = "rank #" + rank;
                }
                else {
                    objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text = string.Empty;
                }
	        }
             // txtname2 copies the finished label, so it has to be assigned after the branches
             // above.
             objHPBar.transform.Find("txtname2").GetComponent<TextMesh>().text = objHPBar.transform.Find("txtname").GetComponent<TextMesh>().text;

	        objHPBar.transform.Find("txtname").GetComponent<TextMesh>().color = GameUI.colors[colorID];
	        objHPBar.transform.Find("fill").GetComponentInChildren<SpriteRenderer>().color = GameUI.colors[colorID];
            Sprite flagSprite = null;
            // Loads "flags/<country>_2x". When no sprite exists at that path, Load returns null,
            // so the badge sprite is used instead and scaled to 0.7.
            objHPBar.transform.Find("flag").GetComponent<SpriteRenderer>().sprite = flagSprite = Resources.Load("flags/" + country + "_2x", typeof(Sprite)) as Sprite;
            if (flagSprite == null) {
                objHPBar.transform.Find("flag").GetComponent<SpriteRenderer>().sprite = Resources.Load("flags/ts2badge_2x", typeof (Sprite)) as Sprite;
                objHPBar.transform.Find("flag").localScale *= 0.7f;
            }
            print("country=" + country + " myCountry="+GameUI.myCountry);

            initFlash();
	        // The local player's bar gets sorting orders 0 and 1, and everyone else's gets -2 and
	        // -1, so the local bar draws on top. This only works if setMyPlayer has already
	        // assigned player before Start runs.
	        if (player == this) {
	            objHPBar.transform.Find("uiplayerbar1").GetComponent<SpriteRenderer>().sortingOrder = 0;
	            objHPBar.transform.Find("fill/uiplayerbar2").GetComponent<SpriteRenderer>().sortingOrder = 1;
	        }
	        else {
	            objHPBar.transform.Find("uiplayerbar1").GetComponent<SpriteRenderer>().sortingOrder = -2;
	            objHPBar.transform.Find("fill/uiplayerbar2").GetComponent<SpriteRenderer>().sortingOrder = -1;
	        }

			// These values overwrite any earlier settings each time Start runs. Every player gets
			// teamID 1 and a walk speed of 0.7.
			dieSound = name + "death";
			walkAnim = "charjimothywalk";
			weaponType = 0;
			defaultWalkSpeed = walkSpeed = 0.7f;
			defaultState = state = S_FLY;
			introState = S_FLYIN;
			dieState = S_DIE;
			teamID = 1;

            // Minimum stats. hp below 100 resets both hp and maxHP to 100, while a higher value
            // set earlier by setMyPlayer (for example 130) is kept.
            if (level <= 0) {
                level = 1;
            }
            if (hp < 100) {
                hp = maxHP = 100;
            }

			// introState was assigned just above, so the else branch only runs if that constant is
			// not positive.
			if(introState > 0) {
				setState(introState);
			}
			else {
				setState(defaultState);
			}
		}
	
		/// <summary>
		/// Applies collision damage, but only to the ship that owns this simulation: remote players
		/// (isOtherPlayer) and ships still inside their invulnerability window return at once.
		/// Damage comes from an Enemy found on the wall object or its parents. Otherwise it is 20 ×
		/// aiDamageRatio, so a ratio of 1.5 gives 30.
		/// </summary>
		public override void onCrash(GameObject objWall)
		{
			if(invFrame > Common.FrameCount()) {
				return;		
			}
			if(isOtherPlayer) {
				return;
			}

            Enemy obj = objWall.GetComponentInParent<Enemy>();
            float dmg = 0;
            if (obj) {
                dmg = obj.damage;
            }
            else {
                dmg = 20f * GameUI.aiDamageRatio;
            }
		    hp -= dmg;
            // Only the local player's hits count toward the session's damageTaken total.
            if (Player.GetMyPlayer() == this) {
                GameUI.damageTaken += dmg;
            }

			if(hp <= 0) {
				// The death state is entered and broadcast only when dieState is positive.
				// Otherwise hp stays at or below zero with no state change.
				if(dieState > 0) {
					setState(dieState);
				    sendAction();
				}
			}
			else {
				// hurtFrame is set one frame ahead. doFly shows smoke for 60 frames after it.
				// invFrame blocks further hits for invFrameHurt frames, which is 90 as set in
				// Start.
				hurtFrame = Common.FrameCount() + 1;
				invFrame = Common.FrameCount() + invFrameHurt;

                // Integer division rounds invFrameHurt down to a multiple of 5: 90/5*5 = 90, so
                // the flash length is 95. It is only added while flashFrame is 5 or less, so hits
                // close together do not stack flashes.
                int flashValue = 5 + invFrameHurt / 5*5;
				if(flashFrame <= 5) {
					flashFrame += flashValue;
				}
				
				Common.PlaySound("hit1");
				
				// hurtState is not set in Start, so whether a hurt state is entered depends on the
				// value the object already holds.
				if(hurtState > 0) {
					setState(hurtState);
				    sendAction();
				}
			}
		}

		void playSound(string soundName)
		{
			Common.PlayForcedSound(soundName);
		}
	
		/// <summary>
		/// Turns this instance into the local player. player is assigned before the setPowLv loop
		/// because setPowLv attaches pets and shields to GetMyPlayer().
		/// </summary>
		public void setMyPlayer() {
			setHumanPlayer ();
			player = this;
            // Replays every unlock from level 0 up to and including powerLv. With powerLv 5 it
            // calls 0 to 5, which adds the shield at 1 (for some characters) and pets at 2 and 5.
            for (int i = 0; i <= GameUI.powerLv; i++) {
                setPowLv(i);
            }
            weaponLV = GameUI.stat[charID, 1];
            powLv = GameUI.powerLv;
            // One extra 10 HP per stat point above 1: stat 1 gives 100 and stat 4 gives 130.
            // Because this is at least 100, Start's minimum check leaves it alone.
            hp = maxHP = 100 + (GameUI.stat[charID, 0] - 1)*10;
		    GameUI.hpTotal = hp;
		}

		/// <summary>
		/// Runs the base initialisation here as well, so for the local player base.Start executes
		/// both here and at the top of Start.
		/// </summary>
		public void setHumanPlayer() {
			base.Start ();
			isHuman = true;	
		}
		
		public static Player GetMyPlayer()
		{
		    return player;
		}
		
		/// <summary>
		/// Entry animation. On the first frame the ship is placed at the left edge of the camera
		/// range and given a forward speed of 0.8. Each frame it moves with the scroll plus that
		/// speed, which decays by 0.96 per frame (0.8 × 0.96^60 ≈ 0.07 by frame 60). At frame 60 it
		/// switches to the default state.
		/// </summary>
		void doFlyIn() {
			if(stateFrame == 1) {
				lockStateFrame = Common.FrameCount() + 70;
                transform.position = pos = MapManager.targetCamPos + (Vector3.left * MapManager.camRangeX);
				vel = transform.forward * 0.8f;
			}

			// Invulnerability is pushed 60 frames ahead on every frame of the intro, so it still
			// lasts about 60 frames after the intro ends.
			invFrame = Common.FrameCount() + 60;
			transform.position = pos = pos + (MapManager.scrollVel + vel);
			vel *= 0.96f;
			
			if(stateFrame == 60) {
				setState(defaultState);
			}
		}

	    /// <summary>
	    /// Tips the ship over after frame 100. Each frame it faces the origin and pitches back by
	    /// (stateFrame-100)×5 degrees, so frame 110 gives 50. At frame 118 it settles at exactly 90
	    /// and switches to S_STAND.
	    /// </summary>
	    void doFall() {
	        if (stateFrame > 100) {
	            transform.LookAt(Vector3.zero);
	            euler = transform.eulerAngles;
                euler.x -= (stateFrame - 100)*5;
	            transform.eulerAngles = euler;
            }
	        if (stateFrame == 118) {
	            transform.LookAt(Vector3.zero);
	            euler = transform.eulerAngles;
                euler.x -= 90;
	            transform.eulerAngles = euler;
	            setState(S_STAND);
	        }
	    }

        /// <summary>
        /// Pulls the body toward the world origin by adding 0.11 per frame along the inward
        /// direction. If the x or z rotation comes within 40 degrees of 90 or 270 (as measured by
        /// Common.eulerDiffABS), the ship counts as tipped over and goes to S_FALL.
        /// </summary>
        void doDummy() {
            Vector3 grav = Vector3.Normalize(transform.position);
            rigidbody.velocity += grav*-0.11f;
            if (Common.eulerDiffABS(transform.eulerAngles.x, 90) < 40) {
                setState(S_FALL);
            }
            if (Common.eulerDiffABS(transform.eulerAngles.x, 270) < 40) {
                setState(S_FALL);
            }
            if (Common.eulerDiffABS(transform.eulerAngles.z, 90) < 40) {
                setState(S_FALL);
            }
            if (Common.eulerDiffABS(transform.eulerAngles.z, 270) < 40) {
                setState(S_FALL);
            }
        }
	
		/// <summary>
		/// Per-frame control of the local ship: movement, tilt, special attack, passive weapons,
		/// auto-fire and network reports. Any other player reaching this state is handed to S_FLYTO
		/// straight away.
		/// </summary>
		void doFly() {
			if(stateFrame == 1) {
			    sendWalkTime = 0;
			    targetPos = pos;
			}

		    if (player != this) {
				setState(S_FLYTO);
		        return;
		    }

		    // A U-turn starts whenever the facing direction's x sign disagrees with the scroll
		    // direction, for example when facing +x while the level scrolls toward -x.
		    if ((MapManager.scrollVel.x >= 0) != (transform.forward.x >= 0)) {
		        setState(S_UTURN);
		        return;
		    }

			float joyAngle = 0f;
            float joyLen = 0f;
			// Only the sign of each stick axis is used, so the input is digital (-1, 0 or 1).
			// Vertical input also rolls the ship by 3 per frame.
			if(GameUI.joyY[controllerID] > 0) {
				//up
				joyLen = 1f;
				tiltZ += 3f;
			}
			if(GameUI.joyY[controllerID] < 0) {
				//down
                joyLen = -1f;
				tiltZ -= 3f;
			}
			if(GameUI.joyX[controllerID] > 0) {
				//right
				joyAngle = 1f;
			}
			if(GameUI.joyX[controllerID] < 0) {
				//left
                joyAngle = -1f;
			}
			// vel is rebuilt from input every frame and does not carry momentum from the last
			// frame.
			vel =Vector3.zero;

            // Any drag switches to drag control, and any stick input switches back. Because the
            // stick check comes second, the stick wins when both happen in the same frame.
            if (GameUI.dragVel.x != 0 || GameUI.dragVel.y != 0) {
                GameUI.isDragControl = true;
            }
		    if (joyAngle != 0 || joyLen != 0) {
                GameUI.isDragControl = false;
		    }
			
			// Smoke is spawned behind the ship every frame for 60 frames after a hit, with a
			// random offset, rotation and scale.
			if(hurtFrame + 60 > Common.FrameCount()) {
                GameObject fx = (GameObject)Instantiate(MapManager.GetInstance().fxList[5], pos +Vector3.back + transform.forward * -2, Quaternion.identity);
				fx.transform.position += Vector3.right * (-1 + Common.Rnd (2));
				fx.transform.position += Vector3.up * (-1 + Common.Rnd (2));
				fx.transform.eulerAngles = Vector3.forward*Common.Rnd(180);
                fx.transform.localScale = Vector3.one * (0.5f + Common.Rnd(1f));
			}

            // A kPressA value of -1 triggers the special attack. With no ammo only the empty sound
            // plays. With ammo, it also needs the cooldown in blockBFrame to have passed, and then
            // it spends one round, fires locally and notifies the network.
            if (GameUI.kPressA == -1) {
                if (GameUI.myAmmo <= 0) {
                    Common.PlayForcedSound("noammo");
                }
                if (GameUI.myAmmo > 0 && Common.FrameCount() > blockBFrame) {
                    GameUI.myAmmo--;
                    doSuper();
                    Common.GetInstance().sendSuper(objectID);
                }
            }

		    // Horizontal edge margin grows on narrower screens: 3 above 1.5, 5 from 1.4 to 1.5,
		    // and 7 below 1.4. At exactly 1.4 the first test passes and the second fails, giving
		    // 5.
		    int margin = 3;
            if (GameUI.aspectRatio <= 1.5) {
		        margin = 5;
		    }
            if (GameUI.aspectRatio < 1.4) {
                margin = 7;
            }

            // Drag mode converts screen pixels to world units. With offsetZ 0 and a 1000 px wide
            // screen the ratio is 0.035, so a 100 px drag at sensitivity 1 moves the target 3.5
            // units. The ship then covers half the remaining distance each frame.
            if (GameUI.isDragControl) {
                float ratio = (MapManager.offsetZ + 50)*0.7f / Screen.width;
                vel += GameUI.dragVel*GameUI.sensitivity*ratio;
                targetPos += vel + MapManager.scrollVel;
		        targetPos.z = MapManager.targetCamPos.z - 1;

                tiltZ += GameUI.dragVel.y*1.5f;

		        Vector3 temp = pos + (targetPos - pos)*0.5f;
		        // Both the half-way point and targetPos are clamped, so the accumulated target
		        // cannot drift outside the screen while the finger keeps dragging.
		        if (temp.x < MapManager.targetCamPos.x - MapManager.camRangeX + margin) {
		            targetPos.x = temp.x = MapManager.targetCamPos.x - MapManager.camRangeX + margin;
		        }
		        if (temp.x > MapManager.targetCamPos.x + MapManager.camRangeX - margin) {
		            targetPos.x = temp.x = MapManager.targetCamPos.x + MapManager.camRangeX - margin;
		        }
		        // The bottom limit leaves camScale × 3 of space, while the top limit uses a fixed
		        // 2.
		        if (temp.y < MapManager.targetCamPos.y - MapManager.camRangeY + (MapManager.camScale * 3f)) {
		            targetPos.y = temp.y = MapManager.targetCamPos.y - MapManager.camRangeY + (MapManager.camScale * 3f);
		        }
		        if (temp.y > MapManager.targetCamPos.y + MapManager.camRangeY - 2) {
		            targetPos.y = temp.y = MapManager.targetCamPos.y + MapManager.camRangeY - 2;
		        }
                rigidbody.MovePosition(temp);

                // The drag delta is consumed here so that the same movement is not applied again
                // next frame.
                GameUI.dragVel = Vector3.zero;
            }
            else {
                if (joyAngle != 0 || joyLen != 0) {
                    // Atan2(x, y) measures the angle from straight up, so a diagonal such as (1,
                    // 1) gives 45 degrees and about 0.49 on each axis at speed 0.7. Diagonals are
                    // therefore no faster than straight moves.
                    float tempAngle = Mathf.Atan2(joyAngle, joyLen);
                    vel.x += Mathf.Sin(tempAngle) * walkSpeed;
                    vel.y += Mathf.Cos(tempAngle) * walkSpeed;
                }

                // Eases 20% of the gap toward the camera bound's depth. targetPos.z is then set
                // outright, so this z value stays only in vel, and therefore in sentVel.
                vel.z = (GameUI.camBound.transform.position.z - pos.z) * 0.2f;

                targetPos = pos + vel + MapManager.scrollVel;
                targetPos.z = MapManager.targetCamPos.z - 1;

                if (targetPos.x < MapManager.targetCamPos.x - MapManager.camRangeX + margin) {
                    targetPos.x = MapManager.targetCamPos.x - MapManager.camRangeX + margin;
                }
                if (targetPos.x > MapManager.targetCamPos.x + MapManager.camRangeX - margin) {
                    targetPos.x = MapManager.targetCamPos.x + MapManager.camRangeX - margin;
                }
                if (targetPos.y < MapManager.targetCamPos.y - MapManager.camRangeY + (MapManager.camScale * 3f)) {
                    targetPos.y = MapManager.targetCamPos.y - MapManager.camRangeY + (MapManager.camScale * 3f);
                }
                if (targetPos.y > MapManager.targetCamPos.y + MapManager.camRangeY - 2) {
                    targetPos.y = MapManager.targetCamPos.y + MapManager.camRangeY - 2;
                }
                rigidbody.MovePosition(targetPos);
            }
		    // The roll is applied after movement and then decays. Physics velocity is cleared so
		    // that only the explicit MovePosition moves the ship.
		    euler.z = tiltZ;
		    transform.eulerAngles = euler;
		    tiltZ *= 0.9f;
		    rigidbody.velocity = Vector3.zero;

		    // Passive weapons are unlocked from power level 3 and fire on fixed stateFrame cycles
		    // chosen by charID.
		    if (powLv >= 3) {
		        // The turret in objLink[0] aims at the enemy closest to a point 10 units behind
		        // the ship. The aim point is pushed at least 8 units behind along x, so the turret
		        // always points rearward. It fires on frames 1, 6, 11, 16, 21 and 26 of each
		        // 60-frame cycle, six shots, each scaled 1 + 0.1 × weaponLV.
		        if (charID == 6) {
		            targetObj = MapManager.getClosestEnemy(this, pos + transform.forward * -10);
		            if (targetObj) {
		                Vector3 nearEnemyPos = targetObj.pos;
		                nearEnemyPos.z = objLink[0].transform.position.z;
		                if (transform.forward.x > 0 && nearEnemyPos.x > pos.x - 8) {
		                    nearEnemyPos.x = pos.x - 8;
		                }
		                if (transform.forward.x < 0 && nearEnemyPos.x < pos.x + 8) {
		                    nearEnemyPos.x = pos.x + 8;
		                }
		                objLink[0].transform.LookAt(nearEnemyPos, Vector3.up);
		                if (((stateFrame%5) == 1) && (stateFrame % 60) < 30) {
		                    GameObj shot = MapManager.spawnWeapon(this, objLink[0].transform.position, Weapon.jonathanTurretShot);
		                    shot.transform.eulerAngles = objLink[0].transform.eulerAngles;
		                    shot.transform.localScale = Vector3.one*(1 + weaponLV*0.1f);
		                }
		            }
		        }
		        // Bombs on a 50-frame cycle: one at frame 1, a second at frame 10 from weaponLV 2,
		        // and a third at frame 20 from weaponLV 4. Levels 3 and 5 enlarge them ×1.2 and
		        // levels 2 and 4 shrink them ×0.9, so at level 3 there are two bombs per cycle,
		        // both ×1.2.
		        if (charID == 0 || charID == 4) {
		            if ((stateFrame%50) == 1) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
		                if (weaponLV == 3 || weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else if (weaponLV == 2 || weaponLV == 4) {
		                    bomb.transform.localScale *= 0.9f;
		                }
		            }
		            if (weaponLV >= 2 && (stateFrame%50) == 10) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
		                if (weaponLV == 3 || weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else {
		                    bomb.transform.localScale *= 0.9f;
		                }
		            }
		            if (weaponLV >= 4 && (stateFrame%50) == 20) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponBomb);
		                if (weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else {
                            bomb.transform.localScale *= 0.9f;
		                }
		            }
		        }
		        // One plasma shot every 300 frames, whatever the weapon level.
		        if (charID == 1) {
		            if ((stateFrame%300) == 1) {
		                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponPlasma);
		            }
		        }
		        // Same three-step 50-frame schedule and scaling as the bombs above, but firing
		        // surfers.
		        if (charID == 2) {
		            if ((stateFrame%50) == 1) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
		                if (weaponLV == 3 || weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else if (weaponLV == 2 || weaponLV == 4) {
		                    bomb.transform.localScale *= 0.9f;
		                }
		            }
		            if (weaponLV >= 2 && (stateFrame%50) == 10) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
		                if (weaponLV == 3 || weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else if (weaponLV == 2 || weaponLV == 4) {
		                    bomb.transform.localScale *= 0.9f;
		                }
		            }
		            if (weaponLV >= 4 && (stateFrame%50) == 20) {
		                GameObj bomb = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponSurfer);
		                if (weaponLV == 5) {
		                    bomb.transform.localScale *= 1.2f;
		                }
		                else {
		                    bomb.transform.localScale *= 0.9f;
		                }
		            }
		        }
		        if (charID == 3) {
		            // Bursts at the start of each 70-frame cycle that last 3 + 3 × weaponLV frames
		            // (9 at level 2). On frames that are multiples of 3 inside the burst, one
		            // crawler is sent upward and one downward, in pet slots 0 and 1. Their scale
		            // shifts by (weaponLV - 2) × 0.1, so levels below 2 are smaller.
		            float burstFrame = 3.0f + weaponLV*3f;
		            if ((stateFrame%70.0f) < burstFrame && (stateFrame%3) == 0) {
		                    GameObj p = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + Vector3.up, Weapon.weaponCrawler);
		                    p.transform.localScale += Vector3.one*(weaponLV - 2)*0.1f;
		                    p.GetComponent<Weapon>().petSlotID = 0;
		                    p.transform.LookAt(transform.forward + Vector3.up);

		                    p = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + Vector3.down, Weapon.weaponCrawler);
		                    p.transform.localScale += Vector3.one*(weaponLV - 2)*0.1f;
                            p.GetComponent<Weapon>().petSlotID = 1;
		                    p.transform.LookAt(transform.forward + Vector3.down);
		            }
		        }
		        // On even frames during the first 25 of every 60, two rear shots leave from behind
		        // the ship. They are offset up by -1, 0 or +1. The second uses the next lane
		        // modulo 3, so the pair never shares a lane. Scale is 0.8 + 0.08 × weaponLV.
		        if (charID == 5 && (stateFrame%2) == 0) {
		            if ((stateFrame%60) < 25) {
		                int lane = Common.Rnd(3);
		                GameObj p = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + transform.forward*-1, Weapon.weaponRear);
		                p.transform.eulerAngles = new Vector3(euler.x, euler.y + 180, euler.z);
		                p.transform.position += Vector3.up*(-1 + lane);
		                p.transform.localScale *= 0.8f + weaponLV*0.08f;
		                lane = (lane + 1)%3;

		                p = MapManager.spawnWeapon(this, pos + MapManager.scrollVel + transform.forward*-1, Weapon.weaponRear);
		                p.transform.eulerAngles = new Vector3(euler.x, euler.y + 180, euler.z);
		                p.transform.position += Vector3.up*(-1 + lane);
		                p.transform.localScale *= 0.8f + weaponLV*0.08f;
		            }
		        }
		        // Homing shots on an 80-frame cycle, with a second at frame 20 from weaponLV 3.
		        // Level 5 enlarges them ×1.2. At level 3 both shrink to ×0.9, and at level 4 only
		        // the second does.
		        if (charID == 7) {
		            if ((stateFrame%80) == 1) {
		                GameObj obj = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.messengerHoming);
		                if (weaponLV == 5) {
		                    obj.transform.localScale *= 1.2f;
		                }
		                else if (weaponLV == 3) {
		                    obj.transform.localScale *= 0.9f;
		                }
		            }
		            if (weaponLV >= 3 && (stateFrame%80) == 20) {
		                GameObj obj = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.messengerHoming);
		                if (weaponLV == 5) {
		                    obj.transform.localScale *= 1.2f;
		                }
		                else {
		                    obj.transform.localScale *= 0.9f;
		                }
		            }
		        }
		    }

		    // Shot strength is 0 before power level 1. From level 1 it is floor(0.5 + level/2):
		    // levels 1 to 5 give 1, 1, 2, 2, 3. From power level 4 it equals level, capped at 7.
		    int shotLv = 0;
		    if (powLv >= 1) {
		        shotLv = Mathf.FloorToInt(0.5f + level*0.5f);
		    }
		    if (powLv >= 4) {
		        shotLv = level;
	            if (shotLv >= 7) {
	                shotLv = 7;
	            }    
		    }

            // Auto-fire only runs while A is not held and at least 20 frames after the last charge
            // release.
            if (GameUI.kPressA <= 0 && Common.FrameCount() > GameUI.releaseChargeFrame[0] + 20) {
                if ((stateFrame % 40) == 10) {
                    Common.PlaySound("gun1");
                }
                // From frame 16 to 39 of each 40-frame cycle, every third frame, two shots spread
                // vertically by 0.3 + 0.22 × shotLv (0.96 at shotLv 3). shotLv also chooses the
                // weapon type.
                if ((stateFrame % 3) == 1 && (stateFrame % 40) > 15) {
                    if (charID == 0 || charID == 3) {
                        GameObj obj;
                        float gap = 0.3f + shotLv*0.22f;
                        obj = MapManager.spawnWeapon(this, pos + transform.forward * 2 + transform.up * gap + MapManager.scrollVel,
                            shotLv);
                        obj.powLv = shotLv;
                        obj = MapManager.spawnWeapon(this, pos + transform.forward * 2 + transform.up * -gap + MapManager.scrollVel,
                            shotLv);
                        obj.powLv = shotLv;
                    }
                }
                // These characters use weapon types offset by 8, scaled by shotLv. Some add a
                // second, angled shot once power level 1 is reached.
                if ((stateFrame % 3) == 1 && (stateFrame % 40) > 10) {
                    if (charID == 2) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            8 + Mathf.RoundToInt(shotLv*0.8f));
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 0.9f;
                        obj.transform.localScale = scale;
                        obj.powLv = Mathf.RoundToInt(shotLv*0.9f);

                        if (powLv >= 1) {
                            obj = MapManager.spawnWeapon(this, pos + transform.up*-1 + MapManager.scrollVel,
                                8 + Mathf.RoundToInt(shotLv*0.6f));
                            obj.transform.LookAt(obj.transform.position + obj.transform.forward + Vector3.down);
                            obj.powLv = Mathf.RoundToInt(shotLv*0.7f);
                            scale = obj.transform.localScale;
                            scale.y *= 0.8f;
                            obj.transform.localScale = scale;
                        }
                    }
                    if (charID == 5) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            8 + shotLv);
                        obj.powLv = shotLv;
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 1.1f;
                        obj.transform.localScale = scale;
                    }
                    if (charID == 6) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            8 + Mathf.RoundToInt(shotLv*0.5f));
                        obj.powLv = Mathf.RoundToInt(shotLv*0.7f);
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 0.8f;
                        obj.transform.localScale = scale;

                        if (powLv >= 1) {
                            obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                                8 + Mathf.RoundToInt(shotLv*0.8f));
                            obj.powLv = Mathf.RoundToInt(shotLv*0.8f);
                            // Negating every Euler component gives the second shot a mirrored
                            // direction.
                            obj.transform.eulerAngles = euler*-1;
                        }
                    }
                }
                // These characters fire between frames 6 and 49 of a 50-frame cycle and use weapon
                // types offset by 16.
                if ((stateFrame%3) == 1 && (stateFrame%50) > 5) {
                    if (charID == 1) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            16 + Mathf.RoundToInt(shotLv*0.6f));
                        obj.powLv = Mathf.RoundToInt(shotLv*0.7f);
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 0.8f;
                        obj.transform.localScale = scale;

                        if (powLv >= 1) {
                            obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                                16 + Mathf.RoundToInt(shotLv*0.8f));
                            obj.powLv = Mathf.RoundToInt(shotLv*0.9f);
                            obj.transform.eulerAngles = euler*-1;
                        }
                    }
                    if (charID == 4) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            16 + shotLv);
                        obj.powLv = powLv;
                        
                        if (powLv >= 1) {
                            obj = MapManager.spawnWeapon(this, pos + transform.up*1 + MapManager.scrollVel,
                                16 + Mathf.RoundToInt(shotLv*0.5f));
                            obj.transform.LookAt(obj.transform.position + obj.transform.forward + Vector3.up);
                            obj.powLv = Mathf.RoundToInt(powLv*0.6f);
                            Vector3 scale = obj.transform.localScale;
                            scale.y *= 0.8f;
                            obj.transform.localScale = scale;
                        }
                    }
                    if (charID == 7) {
                        GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            Weapon.messengerShot0 + Mathf.CeilToInt(shotLv*0.1f));
                        obj.powLv = shotLv;
                    }
                }
            }

            // Position reports go out from the local player only. A velocity change above 0.2
            // sends one at once. Otherwise one is sent every 60 frames, or every 120 while nearly
            // stationary (speed below 0.1).
            if (Common.getDist3(sentVel, vel) > 0.2f) {
                sendWalkTime = 0;
            }
		    if ((Common.FrameCount() > sendWalkTime) && (Player.GetMyPlayer() == this)) {
		        sendWalkTime = Common.FrameCount() + 60;
		        if (Common.getDist3(vel) < 0.1f) {
		            sendWalkTime = Common.FrameCount() + 120;
		        }
		        sentVel = vel;
		        sendAction(S_FLYTO);
		    }
		}

        /// <summary>
        /// Fires the character's special weapon and sets its cooldown in frames: 30, 60, 50, 60,
        /// 300, 420, 250 and 420 for charID 0 to 7. charID 2 plays no voice line, and any other
        /// charID does nothing.
        /// </summary>
        public void doSuper() {
            if (charID == 0) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 30;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponHoming);
            }
            if (charID == 1) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 60;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponRing);
            }
            if (charID == 2) {
                blockBFrame = Common.FrameCount() + 50;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponNapalm);
            }
            if (charID == 3) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 60;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponHeal);
            }
            if (charID == 4) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 300;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponAirStrike);
            }
            if (charID == 5) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 420;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.weaponDiagonal);
            }
            if (charID == 6) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 250;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.jonathanShield);
            }
            if (charID == 7) {
                Common.PlayForcedSound(name + "super");
                blockBFrame = Common.FrameCount() + 420;
                MapManager.spawnWeapon(this, pos + MapManager.scrollVel, Weapon.messengerFlameSpawner);
            }
        }

        /// <summary>
        /// Applies one power level's unlock. Level 2 adds the pet for slot 0 and level 5 the pet
        /// for slot 1, using GameUI.myPetID to choose it. Level 1 adds a following shield for
        /// charID 3, 5 or 6, and 3 and 6 share the same shield type. Everything is attached to
        /// GetMyPlayer(), so player must already be assigned.
        /// </summary>
        public void setPowLv(int lv) {
            if (lv == 2 || lv == 5) {
                int petSlot = lv == 2 ? 0 : 1;
                GameObject pet = (GameObject)Instantiate(MapManager.GetInstance().petList[GameUI.myPetID[petSlot]], transform.position, GetMyPlayer().transform.rotation);
                pet.GetComponent<Weapon>().targetObj = GetMyPlayer();
                pet.transform.parent = MapManager.rootRoom.transform;

                GetMyPlayer().objPet[petSlot] = pet.GetComponent<GameObj>();
                pet.GetComponent<Weapon>().petSlotID = petSlot;
            }
            if (lv == 1 && charID == 3) {
                GameObj shield = MapManager.spawnWeapon(this, pos, Weapon.shieldTed);
                shield.GetComponent<Weapon>().targetObj = GetMyPlayer();
                shield.transform.parent = MapManager.rootRoom.transform;
            }
            if (lv == 1 && charID == 5) {
                GameObj shield = MapManager.spawnWeapon(this, pos, Weapon.shieldPaul);
                shield.GetComponent<Weapon>().targetObj = GetMyPlayer();
                shield.transform.parent = MapManager.rootRoom.transform;
            }
            if (lv == 1 && charID == 6) {
                GameObj shield = MapManager.spawnWeapon(this, pos, Weapon.shieldTed);
                shield.GetComponent<Weapon>().targetObj = GetMyPlayer();
                shield.transform.parent = MapManager.rootRoom.transform;
            }
        }

		/// <summary>
		/// Moves another player's ship from reported data. For the first 5 frames it eases 20% per
		/// frame toward targetPos while both move with the scroll, and at frame 5 it snaps to the
		/// target. From frame 6 it moves by the last vel plus the scroll. The result is clamped 2
		/// units inside the camera range.
		/// </summary>
		void doFlyTo() {
            damage = 0;

		    rigidbody.velocity = Vector3.zero;
            
		    if ((MapManager.scrollVel.x >= 0) != (transform.forward.x >= 0)) {
		        setState(S_UTURN);
		        return;
		    }

            if (stateFrame <= 5) {
                pos += MapManager.scrollVel;
                targetPos += MapManager.scrollVel;
                // Other players sit at camera depth + 1, while the local ship uses camera depth -
                // 1.
                targetPos.z = MapManager.targetCamPos.z + 1;
                pos += (targetPos - pos) * 0.2f;
            }
		    if (stateFrame == 5) {
		        targetPos.z = MapManager.targetCamPos.z + 1;
		        pos = targetPos;
		    }
            if (stateFrame >= 6) {
                pos += vel + MapManager.scrollVel;
            }
            if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX + 2) {
                pos.x = MapManager.targetCamPos.x - MapManager.camRangeX + 2;
            }
            if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX - 2) {
                pos.x = MapManager.targetCamPos.x + MapManager.camRangeX - 2;
            }
            if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY + 2) {
                pos.y = MapManager.targetCamPos.y - MapManager.camRangeY + 2;
            }
            if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY - 2) {
                pos.y = MapManager.targetCamPos.y + MapManager.camRangeY - 2;
            }

		    transform.position = pos;

            // The roll comes from the vertical velocity, because these ships have no stick input.
            if (vel.y > 0.01f) {
                tiltZ -= 3f;
            }
            if (vel.y < -0.01f) {
                tiltZ += 3f;
            }
            transform.eulerAngles = new Vector3(euler.x, euler.y, tiltZ);
            tiltZ *= 0.93f;

			int shotLv = 0;
			if(powLv >= 1) {
				shotLv = Mathf.FloorToInt(0.5f + level*0.5f);
			}
            if (powLv >= 4) {
                shotLv = level;
                if (shotLv >= 7) {
                    shotLv = 7;
                }
            }

            // charID 0 and 3 are timed by the global frame counter rather than stateFrame and fire
            // every 5 frames, so they keep their rhythm when the state restarts. They are skipped
            // while objCharge is set.
            if (Common.FrameCount()%5 == 1 && (Common.FrameCount()%40) > 10 && !objCharge) {
                if (charID == 0) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward * 2 + MapManager.scrollVel, shotLv);
                    obj.powLv = shotLv;
                }
                if (charID == 3) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward * 2 + MapManager.scrollVel, shotLv);
                    obj.powLv = shotLv;
                }
            }
            // The other characters fire every 5 frames, late in each cycle, with simplified
            // versions of the local shot patterns.
            if ((stateFrame%5) == 1 && (stateFrame%40) > 20) {
                if (charID == 2) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                        8 + shotLv);
                    Vector3 scale = obj.transform.localScale;
                    scale.y *= 0.9f;
                    obj.transform.localScale = scale;
                    obj.powLv = shotLv;

                    if (powLv >= 1) {
                        obj = MapManager.spawnWeapon(this, pos + transform.up*-1 + MapManager.scrollVel,
                            8 + Mathf.RoundToInt(shotLv*0.5f));
                        obj.transform.LookAt(obj.transform.position + obj.transform.forward + Vector3.down);
                        obj.powLv = Mathf.RoundToInt(shotLv*0.5f);
                        scale = obj.transform.localScale;
                        scale.y *= 0.8f;
                        obj.transform.localScale = scale;
                    }
                }
                if (charID == 5) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                        8 + shotLv);
                    obj.powLv = shotLv;
                    Vector3 scale = obj.transform.localScale;
                    scale.y *= 1.1f;
                    obj.transform.localScale = scale;
                }
            }
            if ((stateFrame%5) == 1 && (stateFrame%50) > 20) {
                if (charID == 1) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                        16 + shotLv);
                    obj.powLv = shotLv;

                    if (powLv >= 1) {
                        obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                            16 + Mathf.RoundToInt(shotLv*0.5f));
                        obj.powLv = Mathf.RoundToInt(shotLv*0.5f);
                        obj.transform.eulerAngles = euler*-1;
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 0.8f;
                        obj.transform.localScale = scale;
                    }
                }
                if (charID == 4) {
                    GameObj obj = MapManager.spawnWeapon(this, pos + transform.forward*2 + MapManager.scrollVel,
                        16 + shotLv);
                    obj.powLv = powLv;

                    if (powLv >= 1) {
                        obj = MapManager.spawnWeapon(this, pos + transform.up*1 + MapManager.scrollVel,
                            16 + Mathf.RoundToInt(shotLv*0.5f));
                        obj.transform.LookAt(obj.transform.position + obj.transform.forward + Vector3.up);
                        obj.powLv = Mathf.RoundToInt(powLv*0.6f);
                        Vector3 scale = obj.transform.localScale;
                        scale.y *= 0.8f;
                        obj.transform.localScale = scale;
                    }
                }
            }
		}

		/// <summary>
		/// Surface movement around the world origin. On entry with an attached object, the
		/// rigidbody is replaced by a CharacterController. The stick turns the body 4 degrees per
		/// frame and walks it forward. A jumps into attack for the local player.
		/// </summary>
		void doStand() {
			if(stateFrame == 1) {
				rigidbody.freezeRotation = true;
			    sendWalkTime = 0;
				if(objAttach) {
					Destroy(rigidbody);
					GetComponent<BoxCollider>().enabled = false;
					GetComponent<CharacterController>().enabled= true;
				}
			}
		
			Vector3 grav = Vector3.Normalize(transform.position);
			float joyAngle = 0;
			float joyLen = 0;
			if(GameUI.joyY[controllerID] > 0) {
				joyLen = 1;
			}
			if(GameUI.joyY[controllerID] < 0) {
				joyLen = -1;
			}
			if(GameUI.joyX[controllerID] > 0) {
				joyAngle = 1;
			}
			if(GameUI.joyX[controllerID] < 0) {
				joyAngle = -1;
			}
			
			
			// The first LookAt faces the origin. The second makes the old up direction the new
			// backward and the old facing the new down, so feet point at the origin and forward
			// runs along the surface.
			transform.LookAt (Vector3.zero, MyCamera.getInstance().transform.forward * -1);
			transform.LookAt(transform.position - transform.up, -transform.forward);
		
		    euler = transform.eulerAngles;
		    if ((joyAngle != 0) || (joyLen != 0)) {
                euler.y += joyAngle*4;
		    }
		    if (player == this && GameUI.kPressA >= 1) {
		        setState(S_ATTACK);
		    }
		    else {
                if (joyAngle != 0 || joyLen != 0) {
                    doAnim(walkAnim, 1);
                }
                else {
                    doAnim(walkAnim, 0);
                }
		    }
		    // grav points away from the origin, so positive velY lifts the body off the surface. A
		    // jump sets it to 25 and gravity removes 1 per frame, so it starts falling after 25
		    // frames.
		    vel = grav*velY + transform.forward*joyLen*walkSpeed*50;
		    rigidbody.velocity = vel;
		    if (isGrounded ()) {
		        if (velY < 0) {
		            velY = 0;
		        }
		        if (player == this && GameUI.kPressB == 1) { //jump
		            velY = 25;
		        }
		    }
		    else {
		        velY -= 1;
		    }

		    transform.eulerAngles = euler;
		}
		
		/// <summary>
		/// Returns to the default state without losing momentum. The velocity is saved before
		/// setState and restored after, and only the vertical jump speed is cleared.
		/// </summary>
		public void onAnimComplete() {
			Vector3 temp = rigidbody.velocity;
			setState(defaultState);
			vel = temp;
			velY = 0;
			rigidbody.velocity = vel;
		}
		
	    /// <summary>
	    /// On entry it starts the walk animation and stores the heading in radians (a y rotation of
	    /// 90 gives π/2). Once speed falls below 0.01 after the first frame, the body stops and the
	    /// animation halts.
	    /// </summary>
	    void doWalk() {
			if(stateFrame == 1) {
		        doAnim(walkAnim);
		        grav = Vector3.zero;
				angle = (transform.eulerAngles.y/180)*Mathf.PI;
			}
		
			if(Common.getDist3(vel) < 0.01f) {
				if(stateFrame > 1) {
					vel = Vector3.zero;
					GetComponent<Animation>().Stop();
				}
			}
		}
		
		/// <summary>
		/// Turns the ship around over 90 frames. Yaw moves 2 degrees per frame against the scroll
		/// direction (180 in total). Roll rises by 1 for 45 frames and falls back, ending where it
		/// started. The ship keeps drifting with the scroll and stays invulnerable throughout.
		/// </summary>
		void doUTurn() {
		    if (stateFrame == 1) {
		        lockStateFrame = Common.FrameCount() + 100;
                Common.PlayForcedSound("turn");
            }

            Vector3 temp = (MapManager.scrollVel.x > 0) ? Vector3.right : Vector3.left;
            euler = transform.eulerAngles;
            euler.y += temp.x*-2;
            if (stateFrame <= 45) {
                euler.z += 1;
            }
            else {
                euler.z -= 1;
            }
            transform.eulerAngles = euler;
            pos.x += transform.forward.x*0.1f;
            transform.position = pos = pos + MapManager.scrollVel;
            invFrame = Common.FrameCount() + 60;

            if (stateFrame >= 90) {
		        setState(defaultState);
                return;
            }
		}

        /// <summary>
        /// Every 30 frames it retargets the closest enemy and stores that enemy's id.
        /// </summary>
        void doAI() {
            if ((Common.FrameCount()%30) == 0) {
                targetObj = MapManager.getClosestEnemy(this);
                if (targetObj) {
                    targetID = targetObj.objectID;
                }
            }
            
        }

		/// <summary>
		/// Fixed-step update for every player. The do* methods treat stateFrame == 1 as the first
		/// frame of a state, which depends on the increment below happening before the dispatch.
		/// </summary>
		public void FixedUpdate() {
		    if (flashFrame > 0) {
	            updateFlash();
            }

			pos = transform.position;
		    euler = transform.eulerAngles;
		    stateFrame ++;

            // Every 120 frames after spawning, an AI checks that its owner still exists in
            // objectMap. A missing or destroyed owner (Unity's null test) is replaced by the local
            // player's id.
            if (isAI && (Common.FrameCount() - spawnFrame)%120 == 0) {
                GameObj owner = null;
                if (ownerID != null) {
                    owner = (GameObj)MapManager.objectMap[ownerID];
                }
                if (!owner) {
                    ownerID = Common.getMyPlayerID();
                }
            }

            // States with no branch here, including S_STAND, run no per-frame logic in this
            // dispatch.
            if (stateFrame > 0) {
                if (state == S_FLY) {
                    doFly();
                }
                else if (state == S_FLYTO) {
                    doFlyTo();
                }
                else if (state == S_FALL) {
                    doFall();
                }
                else if (state == S_DUMMY) {
                    doDummy();
                }
                else if (state == S_WALKTO) {
                    doWalk();
                }
                else if (state == S_ATTACK) {
                    doAttack();
                }
                else if (state == S_DIE) {
                    doDie();
                }
                else if (state == S_HURT) {
                    doHurt();
                }
                else if (state == S_UTURN) {
                    doUTurn();
                }
                else if (state == S_FLYIN) {
					doFlyIn();
				}
			}
		    // Kept after the state update so the next frame can compare against this frame's
		    // position.
		    oldPos = pos;
		}
}
