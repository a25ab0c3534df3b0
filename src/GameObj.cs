/*
 * Base behaviour for game entities: it holds state, physics, combat and animation fields, and its
 * trigger and collision callbacks route contacts into onCrash, onHurt and onAttack. Start caches
 * the spawn transform and trims the object name, which doAttack later uses to build an animation
 * name. Per-state methods such as doHurt and doDie key their one-time setup to stateFrame equal to
 * 1, and setState resets stateFrame to zero together with the velocity, steering and gravity
 * fields. Damage lowers hp, and network updates go through Common's sendAction, sendPos and
 * sendHP.
 */
using UnityEngine;
using System.Collections;

public class GameObj : MonoBehaviour {
	/// <summary>
	/// State codes stored in state and the other state fields; setState accepts any int, so these
	/// values are conventions rather than a closed set.
	/// </summary>
	public static int S_WALKTO = 1;
	public static int S_JUMP = 2;
	public static int S_ATTACK = 3;
	public static int S_DROP = 4;
	public static int S_HURT = 5;
	public static int S_STAND = 9;
	public static int S_SHOOT = 10;
	public static int S_DIE = 11;
	public static int S_ACTIVATE = 12;
	public static int S_MAGIC =13;
	public static int S_FALL = 14;
	public static int S_DUMMY = 15;
	public static int S_FLY = 16;
	public static int S_FLYTO = 17;
	public static int S_UTURN = 18;	
	public static int S_FLYIN = 19;

	public static int S_CRATE = 100;
	public static int S_CRATEDIE = 101;
	
	public GameObject objDie, fxDie;
	public GameObject[] objSpawn;
	public GameObject[] objLink;
	public GameObj objParent;
	public GameObj objAttach;
	
	public GameObject objCorpse;
	public Rigidbody rigidbody;
	public Material[] materials;
	public float startEulerZ, velY, hp, maxHP, damage, baseDamage, scale;
	public int [] stats = new int [4];
	public int charID, helpTeamID, skinID, animID;
	public int rank, rating;
	public int fallPoint, maxFallPoint;
	public int fallDamage, spawnFrame, spawnID, endFrame;
	public int groundFrame;
	public int shootFrame;
	/// <summary>
	/// Minimum number of state frames doHurt stays in the hurt state before a grounded object may
	/// return to defaultState.
	/// </summary>
	public int hurtTime = 10;
	public bool isFireball;
	public bool isBullet;
	public int attackFrame, hurtFrame, invFrame, teamID;
	public int lockStateFrame;
	/// <summary>
	/// Invulnerability length in frames after a non-lethal hit; onHurt also turns it into flash
	/// frames, e.g. 10 gives 5 + 10/5*5 = 15.
	/// </summary>
	public int invFrameHurt;
	public int attackState = 0;
	public int colFrame;
	public string objectID, ownerID, targetID, nickName, headText;
	public string dieSound;
	public string attackSound;
	public string hitSound = string.Empty;
	public int flashFrame, crashFrame, crippleFrame, headTextFrame;
	public bool isBoss, isAI, isSpawn;
	public bool isTargetable = true;
	public bool isSpecialWeapon;
	public float weaponResistance = 1f;
	public float removeRangeX = 10f;

	public bool hitOwnWalls;
	public Vector3 hurtPos, validPos, hurtVel;
	public Vector3 startScale;
	public float myDamage;
	public float radius;
	/// <summary>
	/// Filled by initFlash; updateFlash walks both in the same renderer-then-material order so each
	/// colorList index matches its material.
	/// </summary>
	private MeshRenderer[] render;
	private Color[] colorList;
	public GameObject areaAttack;
	public float animSpeed;
	public string animName;
	public string country;
	public float[] valList;
	public float hurtRatio = 1f;
	public int trailID;
	public bool isRecyclable;
	
	public System.Collections.ArrayList trailList = new System.Collections.ArrayList();
	
	//=================================================
	
	public int state, prevState, baseState, defaultState, idleState, stateFrame;
	public int hurtState, fallState, dieState, introState, phaseFrame, waitState, prevDefaultState;
	public Vector3 spawnPos, pos, posLocal, oldPos, oldPos2, vel, walkVel, walkVelDamp, velDamp, euler, grav, steer;
	public Vector3 targetPos;
	public Vector3 spin;
	public Vector3 grow;
	public Vector3 worldPos, coinPos;
	public Vector3 startDir;
	public Vector3 spawnPosScreen;

	public int weaponLV, rndID, weaponType;
	public Vector3 hurtImpact;
	public float alpha = 1f;
	public float angle, walkSpeed, targetAngle, fadeSpeed, startAngle;
	public float defaultWalkSpeed;
	public GameObj targetObj;
	public string walkAnim = string.Empty;
	public string fallAnim = string.Empty;
	public string hurtAnim = string.Empty;
	public string shootAnim = string.Empty;
	public int level;
	public int powLv;
	public CharacterController control;
	public bool isInit;
	public int controllerID;
	public int enemyType = -1;
	public GameObj[] objPet = new GameObj[3];
	public bool isOtherPlayer;

	// Use this for initialization
	public void Start () {
		isTargetable = true;

		control = GetComponent<CharacterController>();
		// Trims clone and variant suffixes so name becomes the base name, e.g. "Robot_big (Clone)"
		// becomes "Robot_big ", then "Robot", then stays "Robot".
		name = name.Split('(')[0];
		name = name.Split('_')[0];
		name = name.Split(' ')[0];
		startDir = transform.forward;
		spawnPos = worldPos = transform.position;
		startScale = transform.localScale;
		pos = transform.localPosition;
		// A zero baseDamage counts as unset and both damage values become 1; onHurt ignores
		// attackers whose damage is zero or less.
		if (baseDamage == 0) {
			damage = baseDamage = 1;
		}
		
		spawnFrame = Common.FrameCount()+1;

		// Only the MeshRenderer of the areaattack child is disabled, leaving the child and its
		// other components active.
		Transform tr = transform.Find("areaattack");
		if (tr) {
			MeshRenderer mr = tr.GetComponent<MeshRenderer>();
			if (mr) {
				mr.enabled = false;
			}
		}
	}
	/// <summary>
	/// Ground check with no physics query: true when the object is no lower than oldPos2 (within
	/// 0.01) while vel still points downward.
	/// </summary>
	public bool isGroundedFast(){
        if (transform.position.y > oldPos2.y-0.01f && vel.y < -0.01f){
            return true;
		}
		return false;
	}
	public bool isGrounded(){
		// Lifts the body 0.98 and sweeps 1 unit down, so ground within about 0.02 below the real
		// position counts; the position is restored before returning.
		Vector3 savedPos = transform.position;
        transform.position = transform.position + Vector3.up * 0.98f;
        RaycastHit r;
        bool b = rigidbody.SweepTest(Vector3.down, out r, 1f);
		transform.position = savedPos;
		return b;
	}
	/// <summary>
	/// Backs up 0.1 along the move direction and sweeps 0.12, so it tests roughly 0.02 ahead of the
	/// current position.
	/// </summary>
	public bool isBlocked(Vector3 newPos){
		Vector3 dir = Vector3.Normalize(newPos - transform.position);
		Vector3 savedPos = transform.position;
		transform.position -= dir * 0.1f;
		RaycastHit r;
		bool b = rigidbody.SweepTest(dir, out r, 0.12f);
		transform.position = savedPos;
		return b;
	}
    /// <summary>
    /// Same test as canSee, but the ray starts 2 units along the object's up axis; any hit on
    /// Common.layerMask before the target distance blocks sight.
    /// </summary>
    public bool canSeeChar(Vector3 targetPos){
		RaycastHit hitObject;
		float distToPlayer = Common.getDist3(targetPos, transform.position);
		Vector3 dirToPlayer = Vector3.Normalize(targetPos - transform.position);
		Ray ray = new Ray(transform.position + transform.up * 2f, dirToPlayer);
		if (Physics.Raycast(ray, out hitObject, distToPlayer, Common.layerMask)){
			return false;
		}
		return true;
	}
	public bool canSee(Vector3 targetPos){
		RaycastHit hitObject;
		float distToPlayer = Common.getDist3(targetPos, transform.position);
		Vector3 dirToPlayer = Vector3.Normalize(targetPos - transform.position);
		Ray ray = new Ray(transform.position, dirToPlayer);
		if (Physics.Raycast(ray, out hitObject, distToPlayer, Common.layerMask)){
			return false;
		}
		return true;
	}
	/// <summary>
	/// Instantiates objSpawn[spawnType] at pos under the same parent and, when it has a GameObj,
	/// copies team and damage and registers it; e.g. the third spawn of "e5" gets ID "e5_s3".
	/// Returns null when the prefab has no GameObj.
	/// </summary>
	public GameObj doSpawn(int spawnType){
		GameObject obj = Instantiate(objSpawn[spawnType], pos, transform.rotation);
        obj.transform.parent = transform.parent;
		GameObj o = obj.GetComponent<GameObj>();
		if (o){
			spawnID++;
			o.pos = pos;
			o.objParent = this;
			o.isSpawn = true;
			o.objectID = objectID + "_s" + spawnID;
			o.teamID = teamID;
			o.baseDamage = baseDamage;
			o.damage = damage;
			MapManager.addObjectID(o.objectID, o);
		}
        return o;
	}
	
	/// <summary>
	/// Must run before updateFlash can restore colours; until then render is null and updateFlash
	/// only counts flashFrame down.
	/// </summary>
	public void initFlash(){
		render = GetComponentsInChildren<MeshRenderer>();	
        int colorCount = 0;
        for (int r = 0; r < render.Length; r++) colorCount += render[r].materials.Length;
        colorList = new Color[colorCount];
        int colorIdx = 0;
        // One saved colour for each material of each renderer, in the order updateFlash restores them.
        for (int r = 0; r < render.Length; r++){
			for (int m = 0; m < render[r].materials.Length; m++){
				colorList[colorIdx++] = render[r].materials[m].color;
			}
        }
	}
	
	/// <summary>
	/// Broadcasts the current state.
	/// </summary>
	public void sendAction(){
		
		sendAction(state);
	}
	
	public void sendAction(int s){
		Common.GetInstance().sendAction(this, s);
	}
	public void sendPos(){
		Common.GetInstance().sendPos(this);
	}
	public void doHurt(){
		// Direction from the world origin to this object, used as the outward axis for knockback
		// and pull.
		Vector3 dir = Vector3.Normalize(transform.position);
		// On the first hurt frame: plays a hit sound picked by Common.Rnd(4), unlocks rotation,
		// launches the body 10 away from hurtPos plus 10 along dir, and adds torque scaled from
		// that velocity.
		if (stateFrame == 1){
			Common.PlaySound("hit" + Common.Rnd(4));
			doAnim(walkAnim, 0);

			rigidbody.freezeRotation = false;
			
			Vector3 knockDir = Vector3.Normalize(pos - hurtPos);
			rigidbody.velocity = knockDir * 10.0f + dir * 10.0f;
			rigidbody.AddTorque(rigidbody.velocity * 1000.0f);
			transform.LookAt(Vector3.zero, dir);
			transform.LookAt(transform.position + transform.up, -transform.forward);
		}	
		// Each hurt frame pulls velocity 0.5 toward the origin.
		rigidbody.velocity += dir * -0.5f;
		// Recovery needs more than hurtTime frames and ground contact; rotation is frozen again
		// before returning to defaultState.
		if (stateFrame > hurtTime && this.isGrounded()){
			rigidbody.freezeRotation = true;
			setState(defaultState);
		}
	}
	
	public void doDie(){
		
		hp = 0;
		if (stateFrame == 1){
			// Pushes lockStateFrame 300 frames ahead, replacing the 60 that setState set.
			lockStateFrame = Common.FrameCount()+300;
			rigidbody.freezeRotation = false;
			Vector3 knockDir = Vector3.Normalize(pos - hurtPos);
			rigidbody.velocity = knockDir * 12.0f + Vector3.up * 5.0f;
			rigidbody.AddTorque(Vector3.forward * 5000.0f);
			
			Transform tr = transform.Find("areaprone");
			if (tr){
				tr.gameObject.SetActive(false);
			}
			
			// In multiplayer a dying Player spawns spawnList[4] just beyond the camera's right
			// edge, with ID "respawn"+objectID (e.g. "respawnp1") and targetID pointing back;
			// removeObject clears any earlier entry with that ID first.
			Player p = GetComponent<Player>();
			if (GameUI.isMulti && p){
				GameObject obj = Instantiate(MapManager.GetInstance().spawnList[4], MapManager.targetCamPos + Vector3.right * (MapManager.camRangeX + 10), Quaternion.identity);
				obj.GetComponent<GameObj>().objectID = "respawn" + objectID;
				obj.GetComponent<GameObj>().targetID = objectID;
				obj.GetComponent<GameObj>().nickName = nickName;
				obj.transform.parent = MapManager.rootRoom.transform;
				MapManager.removeObject(obj.GetComponent<GameObj>().objectID);
				MapManager.addObjectID(obj.GetComponent<GameObj>().objectID, obj.GetComponent<GameObj>());
				
			}
			
			if (Player.GetMyPlayer() == this){
                // Tested before the increment, so a rating is submitted when deathCount is 0, 5,
                // 10 and so on.
                if ((GameUI.deathCount % 5) == 0){
					GameUI.GetInstance().submitRating();
				}

				GameUI.deathCount++;
				GameUI.incrementAchievement("YOUR_ACHIEVEMENT_ID_1", 1);
				GameUI.incrementAchievement("YOUR_ACHIEVEMENT_ID_2", 1);
			}
		}
		
		if (Player.GetMyPlayer() == this){
			// Resends the die action at frames 15 and 30.
			if (stateFrame == 15 || stateFrame == 30){
				
				sendAction();
			}
			// Power level resets and ammo is floored at 1, or at 2 for any character other than ID
			// 4.
			GameUI.powerLv = 0;
			if (GameUI.myAmmo < 1) GameUI.myAmmo = 1;
			if (GameUI.myCharID != 4 && GameUI.myAmmo < 2){
				GameUI.myAmmo = 2;
			}
		}
        rigidbody.velocity += Vector3.down * 0.6f;
		// After 300 frames on the ground the object enters state 0.
		if (stateFrame > 300 && this.isGrounded()){
			setState(0);
		}
	}
	public void doAttack(){
		if (stateFrame == 1){
			// Plays the clip named after the trimmed name, e.g. "Robot" plays "Robotattack".
			doAnim(name+"attack", 1);
		}
		Vector3 dir = Vector3.Normalize(transform.position); 
		if (!isGrounded()){
			rigidbody.velocity += dir * -1f;
		}
	}
	/// <summary>
	/// Records name and speed even when the clip is missing; speed is divided by clip length, so
	/// speed 1 on a 2-second clip sets normalizedSpeed 0.5, and speed 0 freezes the clip.
	/// </summary>
	public void doAnim(string anim, float speed){
		if (anim.Length <= 0) return;
		
		animSpeed = speed;
		animName = anim;
		
		if (GetComponent<Animation>()[anim] == null){
			print("anim not found " + anim);
			return;
		}
		GetComponent<Animation>().Play(anim);
		if (speed != 0){
			speed /= GetComponent<Animation>()[anim].length;
		}
		GetComponent<Animation>()[anim].normalizedSpeed = speed;
	}
	
	/// <summary>
	/// Same scaling as doAnim, but without the missing-clip check.
	/// </summary>
	public void setAnimSpeed(string anim, float speed){
		
		animSpeed = speed;
		
		if (speed != 0){
			speed /= GetComponent<Animation>()[anim].length;
		}
		GetComponent<Animation>()[anim].normalizedSpeed = speed;
		
	}
	
	public void setAnimTime(string anim, float time){
		GetComponent<Animation>()[anim].normalizedTime = time; 
	}
	
	public void doAnim(string anim){
		doAnim(anim, 1);
	}
	
	public void onAnimComplete(){
		setState(defaultState);
	}
	
	public void onCycleComplete(){
		setState(defaultState);
	}
	
	/// <summary>
	/// Records the previous state and defaultState, zeroes the motion fields and resets both
	/// damping vectors to 1; state methods rely on stateFrame restarting at 0.
	/// </summary>
	public void setState(int newState){
		prevState = state;
		prevDefaultState = defaultState;
		state = newState;
		vel = Vector3.zero;
		walkVel = Vector3.zero;

		stateFrame = 0;       
		steer = Vector3.zero;
		grav = Vector3.zero;
		velDamp = new Vector3(1, 1, 1);    
		walkVelDamp = new Vector3(1, 1, 1);
		
		// Entering dieState locks the state for 60 frames and forces hp to 0; team 1 uses the
		// forced die sound, every other team the regular one.
		if (state == dieState){
			lockStateFrame = Common.FrameCount()+60;
			if (teamID == 1){
				Common.PlayForcedSound(dieSound);
			}else{
				Common.PlayDieSound(dieSound);
			}
			hp = 0;
		}
	}
	
	/// <summary>
	/// Ignores remote players, invulnerable Player objects and team 1 after stage clear; otherwise
	/// flags crashFrame for the next frame.
	/// </summary>
	public virtual void onCrash(GameObject objWall){
		if (isOtherPlayer) return;
		
		if (GetComponent<Player>() && invFrame > Common.FrameCount()) return;
		if (GameUI.state == GameUI.ST_STAGECLEAR && teamID == 1){
			return;
		}
		if (Player.GetMyPlayer() == this){
			print(Common.FrameCount()+" crash");
		}
		crashFrame = Common.FrameCount() + 1;
	}

	public virtual void onHurt(GameObj objAttack){
		// Rejects hits involving remote players, zero damage or the local player as attacker, then
		// targets more than 2 beyond camRangeX or 12 beyond camRangeY from the camera target.
		if (objAttack.isOtherPlayer || isOtherPlayer || objAttack.damage <= 0 || objAttack == Player.GetMyPlayer()){
			return;	
		}
		if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 2 || Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 12){
			return;
		}
		
		// Objects with teamID 0 or below take damage only from team 1.
		if (teamID <= 0 && objAttack.teamID != 1) return;
		
		if (invFrame > Common.FrameCount()){
			return;
		}
		
		if (GameUI.state == GameUI.ST_STAGECLEAR && teamID == 1){
			return;
		}
		hurtPos = objAttack.transform.position; 
        float damageTaken = 0;
      	// Special weapons also scale by weaponResistance, e.g. damage 4, hurtRatio 1, resistance
      	// 0.5 gives 2; the result is then capped at remaining hp.
      	if (objAttack.isSpecialWeapon){
      		damageTaken = objAttack.damage * hurtRatio * weaponResistance;
      	}else{
      		damageTaken = objAttack.damage * hurtRatio;
      	}
		if (damageTaken > hp){
			damageTaken = hp;	
		}
		hp -= damageTaken;
		myDamage += damageTaken;
        if (objAttack.teamID == 1){
            GameUI.damageDone += damageTaken;
        }
		if (Player.GetMyPlayer() == this){
			GameUI.damageTaken += damageTaken;
		}
		// hp sync is batched: sendHP fires once accumulated damage passes 10, then the total
		// restarts.
		if (myDamage > 10){
			Common.GetInstance().sendHP(this);
			myDamage = 0;
		}

		if (hp <= 0){
			if (dieState > 0){
				if (teamID == 2){
					GameUI.killCount++;
					// Kills are credited in steps of 10: above 10, 10 is reported and subtracted,
					// so 11 becomes 1.
					if (GameUI.killCount > 10){
						GameUI.incrementAchievement("YOUR_ACHIEVEMENT_ID_3", 10);
						GameUI.incrementAchievement("YOUR_ACHIEVEMENT_ID_4", 10);
						GameUI.killCount -= 10;
					}
				}
				setState(dieState);
				sendAction();
			}
		}else{
			hurtFrame = Common.FrameCount() + 1;
			if (invFrameHurt > 0){
				invFrame = Common.FrameCount() + invFrameHurt;	
			}
			
			// Flash frames are added only when at most 5 remain, so repeated hits cannot keep
			// stacking them.
			int flashed = 5 + (invFrameHurt / 5) * 5;
			if(flashFrame <= 5) {
				flashFrame += flashed;
			}
			
			if (hitSound == string.Empty){
				Common.PlaySound("hit1");
			}else{
				Common.PlaySound(hitSound);
			}
			
			
			if (hurtState > 0 && objAttack.damage > 0){
				setState(hurtState);
				sendAction();
			}
		}
	}
	/// <summary>
	/// Base version only records attackFrame for the next frame; subclasses can override it.
	/// </summary>
	public virtual void onAttack(GameObj objProne, float damageDone){
		attackFrame = Common.FrameCount() + 1;
	}
	
	/// <summary>
	/// Runs a 5-frame cycle on flashFrame: at remainder 2 each material is tinted (green +2, blue
	/// +1, alpha 1), at remainder 0 the colours saved by initFlash are restored.
	/// </summary>
	public void updateFlash(){
		flashFrame--;
		if (render == null){
			return;
		}
		if (flashFrame % 5 == 2){
            for (int r = 0; r < render.Length; r++){
            	if (render[r]){
					for (int m = 0; m < render[r].materials.Length; m++){
						Color c = render[r].materials[m].color;
				        Color newColor = new Color(c.r, c.g+2, c.b+1, 1);
				        render[r].materials[m].color = newColor;
					}
        		}
            }
		}	
		
		
		if (flashFrame % 5 == 0){
        	int colorIdx = 0;
        	for (int r = 0; r < render.Length; r++){
            	if (render[r]){
					for (int m = 0; m < render[r].materials.Length; m++){
						if (colorIdx < colorList.Length){
							render[r].materials[m].color = colorList[colorIdx];
						}
						colorIdx++;
					}
        		}
        	}
		}
	}
	
	
	void OnTriggerEnter(Collider col){
		GameObj obj = col.gameObject.GetComponentInParent<GameObj>();
		
		// Any contact not with a same-team GameObj marks colFrame.
		if(!(obj && obj.teamID == this.teamID)) {
			colFrame = Common.FrameCount() + 1;
		}
		
		bool isWall = col.gameObject.name.StartsWith("wall");
		if (isWall){
			// Walls cause a crash unless the wall belongs to this team and hitOwnWalls is off.
			if (!(obj && obj.teamID == this.teamID && !this.hitOwnWalls)) {
				onCrash(col.gameObject);
			}
		}
		
		if (col.gameObject.GetComponent<Pickup>()){
			return;
		}
		if (obj == null){
			obj = col.gameObject.GetComponentInParent<GameObj>();
		}
		// Two-way damage: the other object hurts this one, and unless the contact is a wall this
		// one hurts it back; damageDone is the attacker's damage capped at the target's hp before
		// onHurt lowers it.
		if (obj != null && obj.teamID != teamID && invFrame < Common.FrameCount() && obj.teamID >= 0){
			float damageDone = obj.damage < hp ? obj.damage : hp;	
			onHurt(obj);
			obj.onAttack(this, damageDone);
		}
		if (!isWall && obj != null && obj.teamID != teamID && obj.invFrame < Common.FrameCount() && obj.teamID >= 0){
			float damageDone = this.damage < obj.hp ? this.damage : obj.hp;	
			obj.onHurt(this);
			onAttack(obj, damageDone);
		}
	}
	/// <summary>
	/// Solid-contact version: a wall crash ends processing, and damage flows only from the other
	/// object to this one.
	/// </summary>
	void OnCollisionEnter(Collision col) {
		GameObj obj = col.gameObject.GetComponent<GameObj>();
		if (!obj){
			obj = col.gameObject.GetComponentInParent<GameObj>();
		}
		bool isWall = col.gameObject.name.StartsWith("wall");
		if (isWall){
			if (!(obj && obj.teamID == this.teamID && !this.hitOwnWalls)) {
				onCrash(col.gameObject);
				return;
			}
		}

		if (obj != null && obj.teamID != teamID && invFrame < Common.FrameCount() && obj.teamID >= 0 ){
			float damageDone = obj.damage < hp ? obj.damage : hp;
			onHurt(obj);
			obj.onAttack(this, damageDone);
		}
	}
}
