/*
 * Runs every projectile, shield, support effect and pet that is spawned as a Weapon. Start sorts
 * the object into a type, sets its damage and, for most types, moves it onto the camera target's
 * depth. FixedUpdate then calls doWeapon on each physics tick, which runs the branch chosen by the
 * integer weaponType, and finally moves the object by vel. Callers pass a type to
 * MapManager.spawnWeapon, and several branches also assign weaponType on the object they get back.
 * All live instances share the static weaponList, which the clearing branches scan to destroy
 * weapons whose teamID is not 1. Branches do their one-off setup when stateFrame == 1.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Adds per-type behaviour on top of GameObj. The fields this class reads and writes throughout,
/// such as pos, vel, grav, stateFrame, objParent, targetObj, objLink, damage, hp and the frame
/// stamps attackFrame, colFrame and crashFrame, are not declared here, so they come from GameObj.
/// </summary>
public class Weapon: GameObj {
	// weapon id range (for internal checking)---------
	public static int weaponShot = 0;
	/// <summary>
	/// 24 sits just past the generic range, so enemy bullets get their own branch and skip Start's
	/// charID damage table.
	/// </summary>
	public static int weaponBullet = 24;
	public static int weaponLaserPink = 28;
	public static int weaponLaser = 29;
	/// <summary>
	/// Start also assigns this type to an object named "weaponclear", fixing its damage at 10 and
	/// its team at 1.
	/// </summary>
	public static int weaponClear = 25;
	public static int petFreeShot = 30;
	public static int petLaserShot = 31;
	public static int petBombShot = 32;
	public static int petHomingShot = 33;
	public static int petSpinningShot = 34;
	public static int petTrailShot = 35;
	public static int petRapidShot = 36;
	public static int terrivoreBall = 37;
	public static int crushinatorHoming = 38;
	public static int weaponHomingShot = 39;
	public static int weaponBomb = 40;
	public static int weaponHoming = 41;
	public static int weaponPlasma = 42;
	public static int weaponPlasmaShot = 43;
	public static int weaponRing = 44;
	public static int weaponSurfer = 45;
	public static int weaponDiagonal = 46;
	public static int weaponDiagonalShot = 47;
	public static int weaponCrawler = 48; 
	public static int weaponHeal = 49;
	public static int weaponAirStrike = 50;
	public static int weaponLaserGreen = 51;
	public static int weaponRear = 52;
	public static int weaponNapalm = 53;
	public static int weaponRingClone = 54;
	public static int weaponNapalmExplode = 55;
	public static int weaponNapalmClone = 56;
	public static int weaponHealClone = 57;
	public static int shieldPaul = 58;
	public static int shieldTed = 59;
	public static int weaponCharge = 60;
	public static int weaponCharge2 = 61;
	public static int fxCharge = 62;
	public static int fxCharge2 = 63;
	public static int weaponNapalmEnemy = 64;
	public static int weaponNapalmEnemyExplode = 65;
	public static int weaponNapalmEnemyClone = 66;
	public static int blackBirdBomb = 67;
	public static int blackBirdHoming = 68;
	public static int weaponChargeSmall = 69;
	public static int skybreakerBomb = 70;
	public static int halcyonBall = 71;
	public static int insectBullet = 72;
	public static int protoHydraBall = 73;
	public static int maliceHoming = 74;
	public static int swarmBall = 75;
	public static int swarmSmoke = 76;
	public static int gukiBall = 77;
	public static int greatOneBall = 78;
	public static int behemothBall = 79;
	public static int behemothBall2 = 80;
	public static int behemothBall3 = 81;
	public static int missileBlack = 82;
	public static int fortressLaser = 83;
	public static int invidiousBall = 84;
	public static int invidiousHoming = 85;
	public static int jonathanShield = 86;
	public static int messengerShot0 = 87;
	public static int messengerShot1 = 88;
	public static int messengerFlameSpawner = 89;
	public static int messengerFlame = 90;
	public static int messengerHoming = 91;
	public static int schlurgleBall = 92;
	public static int jonathanTurretShot = 93;
	
	// pet types
	public static int petFree = 1001;
	public static int petLaser = 1002;
	public static int petBomb = 1003;
	public static int petHoming = 1004;
	public static int petRegen = 1005;
	public static int petSpinning = 1006;
	public static int petTrail = 1007;
	public static int petRapid = 1008;
	//---------------------------------------------
	
	// list of all active weapons
	public static ArrayList weaponList = new ArrayList();
	/// <summary>
	/// When true, Start slides the object along its line to the camera until it sits at the camera
	/// target's depth. Only a name ending in "petfree" turns it off.
	/// </summary>
	bool isAutoZ = true;
	/// <summary>
	/// Set by branches that position themselves, such as behemothBall3 moving in local space and
	/// the crawler moving through CharacterController.Move. It tells FixedUpdate not to add vel as
	/// well.
	/// </summary>
	bool isSpecialMove;
	/// <summary>
	/// Start resets this to -1 and sets it to 0 through 7 only for objects it recognises by name as
	/// pets.
	/// </summary>
	public int petType = -1;
	/// <summary>
	/// Slot 0 places a pet above its owner and makes a crawler try upward tilts first. Slot 1 is
	/// the lower or downward counterpart. Spinning and trail pets use the slot to offset their
	/// orbit phase or their position along the trail.
	/// </summary>
	public int petSlotID;
	
	public Weapon() {
	}
	
	// Use this for initialization
	public void Start () {
		// GameObj's setup runs first, so the zero checks below see whatever the base class and the
		// prefab produced.
		base.Start(); // call GameObj's Start()
		
		// Joining weaponList here means a weapon only becomes visible to the bullet-clearing
		// sweeps once Unity has called Start on it.
		weaponList.Add(this); // register to weapon list
		petType = -1;
		// A damping of (1,1,1) makes FixedUpdate's per-axis multiply a no-op unless a branch
		// changes velDamp.
		velDamp = new Vector3(1,1,1);
		// Zero is treated as unset. hp defaults to 1 so onAttack's one-hit rule has a hit to
		// spend, and walkSpeed defaults to 0.3.
		if (hp == 0) hp = 1;
		if (walkSpeed == 0) walkSpeed = 0.3f;
		// Enemy projectiles (teamID 2) scale their speed by GameUI.aiBulletSpeedRatio; for
		// example, a default 0.3 with a ratio of 1.5 becomes 0.45. Many doWeapon branches
		// overwrite walkSpeed on their first tick, which discards this.
		if (teamID == 2) {
			walkSpeed *= GameUI.aiBulletSpeedRatio;
		}		
		
		// Only objects spawned without a type fall back to name matching. The checks are suffix
		// tests, so if several match, the last assignment wins. A name that matches none keeps
		// type 0 and is handled below as a generic bullet.
		if (weaponType == 0) {
			// a special weapon?
			if (name == "weaponclear") { damage = baseDamage = 10; weaponType = weaponClear; teamID = 1; }
			if (name.EndsWith("crawler")) weaponType = weaponCrawler;
			// petfree is the only pet that skips the auto-Z depth adjustment.
			if (name.EndsWith("petfree")) { petType = 0; isAutoZ = false; weaponType = petFree; }
			if (name.EndsWith("petlaser")) { petType = 1; weaponType = petLaser; }
			if (name.EndsWith("petbomber")) { petType = 2; weaponType = petBomb; }
			if (name.EndsWith("pethoming")) { petType = 3; weaponType = petHoming; }
			if (name.EndsWith("petregen"))  { petType = 4; weaponType = petRegen; }
			if (name.EndsWith("petspinning")) { petType = 5; weaponType = petSpinning; }
			if (name.EndsWith("pettrail")) { petType = 6; weaponType = petTrail; }
			if (name.EndsWith("petrapid")) { petType = 7; weaponType = petRapid; }
		}
		
		// messenger shots
		if (weaponType == messengerShot0 || weaponType == messengerShot1) {
			transform.localScale = Vector3.one * (1+powLv*0.125f);
			isRecyclable = true;
			transform.position += (-0.3f + Common.Rnd(0.6f)) * Vector3.up;
			transform.localScale = transform.localScale * (0.8f + Common.Rnd(0.4f));
			damage = baseDamage = 0.8f + powLv * 0.08f;
			// LookAt toward the object's own forward with world up keeps the heading and removes
			// any roll.
			transform.LookAt(transform.position + transform.forward, Vector3.up); 
			damage = baseDamage *= 1.3f;
		}
		
		// When weaponType == 0-23
		if (weaponType < 24)
		{
			isRecyclable = true;
			transform.position += (-0.3f + Common.Rnd(0.6f)) * Vector3.up;
			transform.localScale = (0.8f + Common.Rnd(0.4f)) * transform.localScale;
			// Base damage before the character multiplier: powLv 0 gives 0.8 and powLv 10 gives
			// 1.6.
			damage = baseDamage = 0.8f + powLv * 0.08f;
			transform.LookAt(transform.position + transform.forward, Vector3.up); 
			
			// Each charID matches at most one of these blocks, so exactly one multiplier is
			// compounded into baseDamage. Unlisted charIDs keep the unscaled value.
			if (charID == 0 || charID == 3) damage = baseDamage *= 0.9f;
			if (charID == 1) { 
				// A shot whose x direction has the same sign as its owner's gets ×1.3, otherwise
				// ×1.1. Without an owner the test fails, so ×1.1 applies.
				if (objParent && transform.forward.x > 0 == objParent.transform.forward.x > 0) damage = baseDamage *= 1.3f;
				else damage = baseDamage *= 1.1f;
			}
			if (charID == 6) { 
				if (objParent && transform.forward.x > 0 == objParent.transform.forward.x > 0) damage = baseDamage *= 1.3f;
				else damage = baseDamage *= 1.1f;
			}
			if (charID == 2) { 
				// The -0.01 tolerance counts horizontal shots as level, giving them ×1.1; only
				// clearly downward shots drop to ×0.7. At powLv 0 a downward shot deals 0.8 × 0.7
				// = 0.56.
				if (transform.forward.y >= -0.01f) damage = baseDamage *= 1.1f;
				else damage = baseDamage *= 0.7f;
			}
			if (charID == 4) { 
				// Mirror of charID 2: level or downward shots get ×1.1 and rising shots ×0.7.
				if (transform.forward.y <= 0.01f) damage = baseDamage *= 1.1f;
				else damage = baseDamage *= 0.7f;
			}
			if (charID == 5) { 
				damage = baseDamage *= 1.3f;
			}
			if (charID == 7) { 
				damage = baseDamage *= 1.3f;
			}
		}
		
		// Copies the final type, after name matching, into GameObj's state field.
		state = weaponType;
		
		// adjust Z (auto aiming)
		if (isAutoZ) {
			// The rotation is saved because LookAt is used only to get a direction toward the
			// camera; the original rotation is restored after the walk.
			euler = transform.eulerAngles;
			transform.LookAt(MyCamera.getInstance().transform.position);
			int i;
			// Steps 0.5 toward the camera while past the target depth, then away from it while
			// short of it, each loop capped at 100 steps. For example, with the camera straight
			// along -z and the object 1.2 too deep: three steps leave it 0.3 short, and one step
			// back ends it 0.2 past the target.
			for (i = 0; i < 100; i++) {
				if (transform.position.z > MapManager.targetCamPos.z) {
					transform.position = pos = transform.position + transform.forward * 0.5f;
				} else break;
			}
			for (i = 0; i < 100; i++) {
				if (transform.position.z < MapManager.targetCamPos.z) {
					transform.position = pos = transform.position - transform.forward * 0.5f;
				} else break;
			}
			transform.eulerAngles = euler;
		}
		
		// Cached for the crawler, the only branch in this class that calls control.Move.
		control = GetComponent<CharacterController>();
		rigidbody = GetComponent<Rigidbody>();
	}
	
	/// <summary>
	/// Keeps weaponList free of destroyed objects. ArrayList.Remove does nothing if a sweep or a
	/// first-tick branch already took the entry out.
	/// </summary>
	public void OnDestroy() {
		weaponList.Remove(this); // remove from weapon list
	}
	
	/// <summary>
	/// Given the damage dealt (damageDone), piercing types treat hp as a budget. A weaponCharge
	/// shot starts with hp 9; hits of 4 and then 5 bring it to 0, and its branch removes it. All
	/// other types treat hp as a hit count: each hit costs 1, and the hit that reaches 0 also
	/// zeroes damage. Rings ignore hp and run out their timer.
	/// </summary>
	public override void onAttack(GameObj objProne, float damageDone) {
		base.onAttack(objProne, damageDone);

		// piercing weapons lose hp by the damage they deal
		if (weaponType == weaponCharge || weaponType == weaponCharge2 || weaponType == weaponHomingShot || weaponType == weaponChargeSmall ||
			weaponType == weaponRing || weaponType == weaponRingClone) { 
			// Clamped so that a large final hit leaves hp at exactly 0 rather than negative.
			hp -= damageDone; if (hp < 0) hp = 0;
		}
		else if (hp > 0) { hp --; if (hp <= 0) damage = 0;	}
		
		if (attackSound != null) Common.PlaySound(attackSound);
	}
	
	/// <summary>
	/// Called from FixedUpdate before vel is applied. Most branches rebuild vel for the tick and
	/// remove themselves in one of four cases: leaving the camera box around targetCamPos, a hit, a
	/// contact stamp equal to Common.FrameCount(), or an age limit. On removal they usually spawn
	/// objDie, turned toward the camera.
	/// </summary>
	void doWeapon() {
		// [0..23] bullets
		if (weaponType >= weaponShot && weaponType < weaponShot+24 ||
			weaponType == messengerShot0 || weaponType == messengerShot1) { // generic bullet
			// vel is rebuilt every tick from the scroll speed plus 1.5 along the heading, so the
			// gravity and damping that FixedUpdate applies never accumulate for these shots.
			vel = MapManager.scrollVel + transform.forward * 1.5f;
			// Only the right edge of the camera box is checked here; shots leaving in any other
			// direction end at the age limits below.
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX) {
				MapManager.removeObject(this);
				return;
			}
			
			// Shots whose owner is not the local player (Player.GetMyPlayer()) are cut at 20
			// frames without an effect; the local player's shots last up to 50.
			if (stateFrame > 20 && objParent != Player.GetMyPlayer()) MapManager.removeObject(this);
			
			// Ends on a recorded attack, at 50 frames, or when colFrame matches this frame's
			// count. The objDie effect is turned to the camera and pushed 3 units toward it so it
			// draws in front.
			if (attackFrame > 0 || stateFrame > 50 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = MapManager.Inst(objDie, transform.position, transform.rotation);
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward * 3;
				}
				MapManager.removeObject(this);
			}
			// Returning here keeps generic shots out of the branch chain below.
			return;
		}
		
		// bullets for enemies
		if (weaponType == weaponBullet || weaponType == insectBullet) {
			// First tick: hitOwnWalls is turned on and the bullet is nudged one unit toward the
			// camera.
			if (stateFrame == 1) {
				hitOwnWalls = true;
				Vector3 dir = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position += dir;
				
				// insectBullet always uses its own speed: with a ratio of 1 that is 0.2 + 0.15 =
				// 0.35.
				if (weaponType == insectBullet) walkSpeed = 0.2f + 0.15f * GameUI.aiBulletSpeedRatio;
				if (walkSpeed == 0) walkSpeed = 0.18f * GameUI.aiBulletSpeedRatio;
			}
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			
			// Removed as soon as it leaves the camera box on either axis, measured from the camera
			// target each tick.
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX ||
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// Enemy bullets end on crashFrame, unlike player shots, which use colFrame.
			if (attackFrame > 0 || crashFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation);
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}

		// shield
		else if (weaponType == jonathanShield) {
			// First tick: 50 hp, a size that grows 6% per weaponLV, and damage fixed at 1.
			if (stateFrame == 1) {
				isSpecialWeapon = true;
				hp = maxHP = 50;
				transform.localScale = Vector3.one * (1f + weaponLV * 0.06f);
				damage = baseDamage = 1;
			}
			
			// The areaattack child is switched off and back on every 9 frames. Re-enabling a
			// trigger makes Unity report its current contacts again, so the shield keeps hitting
			// whatever stays inside it.
			if (stateFrame % 9 == 0) transform.Find("areaattack").gameObject.SetActive(false);
			if (stateFrame % 9 == 1) transform.Find("areaattack").gameObject.SetActive(true);
			
			// The rotation is pinned to zero every tick so the shield never turns.
			transform.eulerAngles = Vector3.zero;
			
			// Scroll lock
			vel = MapManager.scrollVel + Vector3.Normalize(MapManager.scrollVel) * 0.05f;
			
			// Lifetime is 300 + 30 per weaponLV. At level 2 it lasts 360 frames and shrinks 1% per
			// frame from frame 211, ending near 0.22 of its size (0.99^150). It calls Destroy
			// directly instead of MapManager.removeObject.
			int endTime = (300+weaponLV*30);
			if (stateFrame > endTime-150) {
				transform.localScale *= 0.99f;
			}
			if (stateFrame > endTime) {
				Destroy (gameObject);
			}
		}

		// enemy missiles
		else if (weaponType == missileBlack) {
			// Launched at 30% of the scroll speed plus 0.3 along its heading, then multiplied by
			// 1.018 each tick through frame 59, reaching about 2.9× the launch speed. vel is never
			// rebuilt, so FixedUpdate's gravity and damping act on it.
			if (stateFrame == 1) vel = MapManager.scrollVel * 0.3f + transform.forward * 0.3f;
			if (stateFrame < 60) vel *= 1.018f;
			// Ends on a hit, at frame 100, or when shot down (hp <= 0). The explosion sound plays
			// only when an objDie effect is set.
			if (attackFrame > 0 || stateFrame > 100 || hp <= 0) {
				if (objDie) {
					Common.PlayDieSound("explode"+(1+Common.Rnd(2)));
					GameObject fx = MapManager.Inst(objDie, transform.position, transform.rotation);
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward * 3;
				}
				MapManager.removeObject(this);
			}
		}
		
		// Behemoth's engine blaster
		else if (weaponType == behemothBall3) {
			// Records its starting local position and switches to local-space movement
			// (isSpecialMove). It also leaves weaponList, so the bullet-clearing sweeps never
			// remove it.
			if (stateFrame == 1) {
				spawnPos = transform.localPosition;
				posLocal = transform.localPosition;
				isSpecialMove = true;
				euler = transform.eulerAngles;
				weaponList.Remove(this);			
				walkSpeed = 0.19f + 0.09f * GameUI.aiBulletSpeedRatio;
			}
			
			// Each ball spawns one follower once it has travelled 4 units, at frame ceil(4 /
			// walkSpeed). With a ratio of 1, walkSpeed is 0.28, so that is frame 15. The follower
			// starts at the same local point and heading with spawnID one higher, and spawnID < 2
			// caps the chain at three balls spaced 4 units apart.
			if (objParent && stateFrame == Mathf.CeilToInt(4/walkSpeed) && spawnID < 2) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos, weaponType);
				wpn.spawnID = spawnID+1;
				wpn.objLink[1] = objLink[1]; // bouncing area
				wpn.transform.eulerAngles = euler;
				wpn.transform.parent = transform.parent;
				wpn.transform.localPosition = spawnPos;
			}
			// Here vel is in the parent's local space and flattened to z = 0. It is added to
			// posLocal below rather than by FixedUpdate.
			vel = transform.forward*walkSpeed;
			vel.z = 0;
			
			// objlink utilization:
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);

			Bounds scrollBound = objLink[1].GetComponent<MeshRenderer>().bounds;
			Transform area = objLink[1].transform;
			
			posLocal += vel;
			// The rectangle spans the area's local position ± half its local scale. Reaching an
			// edge clamps posLocal to it and reflects the matching velocity component inward.
			float floatAreaL = area.localPosition.x + area.localScale.x * -0.5f;
			float floatAreaR = area.localPosition.x + area.localScale.x * 0.5f;
			float floatAreaD = area.localPosition.y + area.localScale.y * -0.5f;
			float floatAreaU = area.localPosition.y + area.localScale.y * 0.5f;

			if (posLocal.x < floatAreaL) { posLocal.x = floatAreaL; vel.x = Mathf.Abs(vel.x); }
			if (posLocal.x > floatAreaR) { posLocal.x = floatAreaR; vel.x = -Mathf.Abs(vel.x);
				// Only the right edge can end the ball, and only after frame 500.
				if (stateFrame > 500) MapManager.removeObject(this);
			}
			if (posLocal.y < floatAreaD) { posLocal.y = floatAreaD; vel.y = Mathf.Abs(vel.y); }
			if (posLocal.y > floatAreaU) { posLocal.y = floatAreaU; vel.y = -Mathf.Abs(vel.y); }
			transform.localPosition = posLocal;
			// Facing follows the reflected vel, so next tick's transform.forward, and with it vel,
			// carries the bounce on.
			transform.LookAt(transform.position+vel);
		}
		
		// Swarm's smoke ball
		else if (weaponType == swarmSmoke) {
			if (stateFrame == 1) {
				// Pushed 3 units away from the camera, the reverse of most enemy shots, and given
				// a random start size, speed and spin angle.
				Vector3 dir = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position -= dir*3;
				
				scale = 0.6f + Common.Rnd(0.2f);
				walkSpeed = 0.3f + 0.1f * GameUI.aiBulletSpeedRatio;
				alpha = 1;
				angle = Common.Rnd(360);
			}
			
			// vel is rebuilt each tick, so the 0.97 applied to x below trims only this tick's
			// horizontal motion by 3% and does not compound.
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			vel.z = 0;
			angle += 5;
			scale += 0.005f;
			objLink[0].transform.eulerAngles = new Vector3(0, 0, angle);
			vel.x *= 0.97f;
			
			// Alpha falls by 0.015 per tick after frame 10, so the 0.25 cutoff below is reached
			// after about 50 steps, near frame 60.
			if (stateFrame > 10 && alpha > 0) alpha -= 0.015f;
			
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
				
			transform.localScale = scale * Vector3.one;
			if (alpha <= 0.25f ||
					Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
		}
		
		// The Great One's aura
		else if (weaponType == greatOneBall) {
			if (stateFrame == 1) {
				// Leaves weaponList so the clearing sweeps cannot remove it.
				weaponList.Remove(this);
				walkSpeed = 0.4f + 0.2f * GameUI.aiBulletSpeedRatio;
			}
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			vel.z = 0;
			objLink[0].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			
			// Slows 1% per tick from frame 31 to frame 79, ending at about 0.61 of its speed
			// (0.99^49).
			if (stateFrame > 30 && stateFrame < 80) walkSpeed *= 0.99f;
			
			// At the left or right edge of the camera box it turns onto a 45° diagonal: vel.x
			// points back inward and |vel.y| is set to |vel.x|, keeping vel.y's sign. The top and
			// bottom edges only reflect vel.y.
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX) {
				vel.x = Mathf.Abs(vel.x);
				vel.y = vel.y > 0 ? vel.x : -vel.x;
			}
			if (pos.x > MapManager.targetCamPos.x + MapManager.camRangeX) {
				vel.x = -Mathf.Abs(vel.x);
				vel.y = vel.y > 0 ? -vel.x : vel.x;
			}
			if (pos.y < MapManager.targetCamPos.y - MapManager.camRangeY) { vel.y = Mathf.Abs(vel.y); }
			if (pos.y > MapManager.targetCamPos.y + MapManager.camRangeY) { vel.y = -Mathf.Abs(vel.y); }
			// This LookAt makes the bounce stick, because next tick's vel is built from the new
			// forward.
			transform.LookAt(transform.position+vel);
			
			// If it never leaves, it lives 2000 frames.
			if (stateFrame > 2000) {
				MapManager.removeObject(this);
			}
		}
		
		// Proto's tentacles
		else if (weaponType == protoHydraBall) {
			// Starts with hp 0, out of weaponList, and facing yaw -90. Its speed starts at 0.3 and
			// decays 1% per tick until frame 60, ending near 0.17.
			if (stateFrame == 1) {
				hp = 0;
				weaponList.Remove(this);
				walkSpeed = 0.3f;
				print ("protoball "+spawnID);
				euler = new Vector3(0, -90, 0);
				transform.eulerAngles = euler;
			}
			if (stateFrame < 60) walkSpeed *= 0.99f;
			
			// Each spawnID gives a different pitch wave on a 210-frame cycle. For spawnID 0, after
			// frame 40 it pitches -3° per tick for 120 frames (-360°), then +4° for 90 frames
			// (+360°), so each cycle draws one full loop and returns to its heading. spawnID 10 is
			// the mirror image; 20 and 30 use 90 frames at 4°, then 120 at 3°. Other spawnIDs fly
			// straight.
			if (spawnID == 0) {
				int loop = (stateFrame-40) % 210;
				if (stateFrame > 40) {
					if (loop < 120) euler.x -= 3;
					if (loop >= 120) euler.x += 4;
				}
			}
			if (spawnID == 10) {
				int loop = (stateFrame-30) % 210;
				if (stateFrame > 40) {
					if (loop < 120) euler.x += 3;
					if (loop >= 120) euler.x -= 4;
				}
			}
			if (spawnID == 20) {
				int loop = (stateFrame-30) % 210;
				if (stateFrame > 20) {
					if (loop < 90) euler.x += 4;
					if (loop >= 90) euler.x -= 3;
				}
			}
			
			if (spawnID == 30) {
				int loop = (stateFrame-40) % 210;
				if (stateFrame > 20) {
					if (loop < 90) euler.x -= 4;
					if (loop >= 90) euler.x += 3;
				}
			}
			
			vel = transform.forward * walkSpeed;
			
			//direction
			transform.eulerAngles = euler;
			// The child sprite spins 20° per frame, independent of the heading.
			transform.Find("sprite").eulerAngles = new Vector3(0,0,stateFrame*20);
			if (GameUI.camBound) {
				Vector3 area = GameUI.camBound.transform.position;
				pos.z = area.z;
			}
			// Depth is forced to the camera target's z every tick.
			pos.z = MapManager.targetCamPos.z;
			transform.position = pos = pos + vel + MapManager.scrollVel;
			
			// Removed only once it is 10 units past the left edge; no other edge is checked.
			if (pos.x < MapManager.targetCamPos.x - MapManager.camRangeX - 10) {
				MapManager.removeObject(this);
				return;
			}
		}
		
		// Skybreaker bomb
		else if (weaponType == skybreakerBomb) {
			// Drifts on its launch vel, which loses 2% per tick.
			transform.position = pos = pos + vel + MapManager.scrollVel;
			vel *= 0.98f;
			
			// From frame 90 it fires a pink laser on every even frame. (stateFrame - 90) / 2 steps
			// the angle by 22.5°, so frames 90 to 104 fire 8 lasers at 0° to 157.5°, and the bomb
			// is removed at frame 105.
			if (stateFrame >= 90) {
				if (stateFrame % 2 == 0) {
					float angle = (stateFrame-90) / 2 * 22.5f;
					GameObj wpn = MapManager.spawnWeapon(this, pos, weaponLaserPink);
					// The laser gets its heading both as Euler angles (pitch = angle, yaw 90) and
					// as angle in radians.
					wpn.transform.eulerAngles = wpn.euler = new Vector3(angle, 90, 0);
					wpn.angle = angle / 180 * Mathf.PI;
					// Each laser is scaled to 1.4 across and 0.6 along z.
					Vector3 scale = wpn.transform.localScale;
					scale.z = 0.6f;
					scale.x = scale.y = 1.4f;
					wpn.transform.localScale = scale;
				}
				if (stateFrame == 105) MapManager.removeObject(this);
			}
		}
		
		// Blackbird bomb
		else if (weaponType == blackBirdBomb) {
			// Falls along its launch vel with an extra -0.003 on vel.y per tick, on top of
			// FixedUpdate's gravity.
			transform.position = pos = pos + vel + MapManager.scrollVel;
			vel.y -= 0.003f;
			
			if (stateFrame >= 60) {
				// At frame 60 it bursts into 8 homing missiles at 45° steps, pitch 0 to 315, then
				// removes itself.
				for (float angle = 0; angle < 360; angle += 45) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, blackBirdHoming);
					wpn.transform.eulerAngles = wpn.euler = new Vector3(angle, 90, 0);
					wpn.angle = angle / 180 * Mathf.PI;
				}
				MapManager.removeObject(this);
			}
		}
		
		// crawler
		else if (weaponType == weaponCrawler) {
			Transform tr = transform;
			if (stateFrame == 1) {
				// Damage is 80% of baseDamage. startDir freezes the owner's facing at launch, so
				// later turns of the owner do not steer the crawler. objParent must exist on this
				// tick.
				damage = baseDamage * 0.8f;
				startDir = objParent.transform.forward;
				walkSpeed = 1f;
				isSpecialMove = true;
				if (petSlotID == 0) tr.LookAt(pos + startDir * 0.3f + Vector3.up);
				if (petSlotID == 1) tr.LookAt(pos + startDir * 0.3f + Vector3.down);
			}
			
			// Each tick, slot 0 tries tilts from most upward to most downward and slot 1 the
			// reverse. It keeps the first heading for which canSee reports a clear point about 2
			// units ahead. If none passes, the last tilt tried stays.
			if (petSlotID == 0)
			for (float tilt = 1; tilt >= -1; tilt -= 0.5f) {
				tr.LookAt(pos + startDir * 0.5f + Vector3.up * tilt);
				if (canSee(pos + transform.forward*2)) break;
			}

			if (petSlotID == 1)
			for (float tilt = -1; tilt <= 1; tilt += 0.5f) {
				tr.LookAt(pos + startDir * 0.5f + Vector3.up * tilt);
				if (canSee(pos + transform.forward*1.8f)) break;
			}
			
			// Pinned to the owner's depth, then moved through the CharacterController. pos is read
			// back afterwards because Move can shorten the step against walls.
			pos.z = objParent.pos.z;
			transform.position = pos;
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			control.Move(vel);
			pos = transform.position;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// block hit
			if (Common.getDist3(oldPos, pos) < 0.01f) {
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 100 || attackFrame > 0) { // hit terrain or too old
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}

		// terrivore slimeball
		else if (weaponType == terrivoreBall) {
			if (stateFrame == 1) {
				Vector3 dir = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position += dir;
				
				if (walkSpeed == 0) walkSpeed = 0.03f + 0.1f * GameUI.aiBulletSpeedRatio;
			}
			vel = MapManager.scrollVel + transform.forward * walkSpeed;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// Ends only on crashFrame or on leaving the camera box; there is no age limit.
			if (crashFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = (GameObject)Instantiate(objDie, transform.position, transform.rotation);
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// straight balls and lasers
		else if (weaponType == weaponLaser || weaponType == weaponLaserPink || 
			weaponType == weaponLaserGreen || weaponType == swarmBall || weaponType == gukiBall ||
			weaponType == behemothBall || weaponType == behemothBall2 || 
			weaponType == fortressLaser || weaponType == invidiousBall || weaponType == schlurgleBall) {
			
			// First tick: nudged one unit toward the camera. hitOwnWalls is false for weaponLaser
			// and schlurgleBall and true for the rest.
			if (stateFrame == 1) {
				isRecyclable = true;
				Vector3 dir = Vector3.Normalize(MyCamera.getInstance().transform.position - transform.position);
				transform.position += dir;
				
				hitOwnWalls = (weaponType != weaponLaser && weaponType != schlurgleBall);
			}
			
			// Speeds on top of scrolling, with a ratio of 1: fortressLaser and behemothBall 0.3;
			// swarmBall and behemothBall2 0.6; weaponLaserGreen 0.8; gukiBall 0.9; invidiousBall
			// 0.3, or 0.4 on map 11; weaponLaser and weaponLaserPink 0.45.
			if (weaponType == fortressLaser) {
				vel = MapManager.scrollVel + transform.forward * (0.20f + 0.1f * GameUI.aiBulletSpeedRatio);
				// fortressLaser stretches 0.5 per frame along z for its first 29 frames, reaching
				// 14.5, at a fixed width of 5.
				if (stateFrame < 30) transform.localScale = new Vector3(5, 5, stateFrame * 0.5f);
			} else if (weaponType == schlurgleBall) {
				// schlurgleBall sets vel once, then brakes 8% per tick through frame 10, keeping
				// about 43% (0.92^10). Its vel is not rebuilt afterwards, so gravity and damping
				// apply to it.
				if (stateFrame == 1) vel = MapManager.scrollVel + transform.forward * (0.20f + 0.2f * GameUI.aiBulletSpeedRatio);
				if (stateFrame <= 10) vel *= 0.92f; // slow down phase
			} else if (weaponType == invidiousBall) {
				vel = MapManager.scrollVel + transform.forward * (0.20f + 0.1f * GameUI.aiBulletSpeedRatio);
				if (GameUI.mapID == 11) vel = MapManager.scrollVel + transform.forward * (0.20f + 0.2f * GameUI.aiBulletSpeedRatio);
			} else if (weaponType == behemothBall) {
				vel = MapManager.scrollVel + transform.forward * (0.20f + 0.1f * GameUI.aiBulletSpeedRatio);
			} else if (weaponType == behemothBall2) {
				vel = MapManager.scrollVel + transform.forward * (0.50f + 0.1f * GameUI.aiBulletSpeedRatio);
			} else if (weaponType == weaponLaserGreen) {
				vel = MapManager.scrollVel + transform.forward * (0.70f + 0.1f * GameUI.aiBulletSpeedRatio);
			} else if (weaponType == gukiBall) {
				vel = MapManager.scrollVel + transform.forward * (0.80f + 0.1f * GameUI.aiBulletSpeedRatio);
			} else if (weaponType == swarmBall) {
				vel = MapManager.scrollVel + transform.forward * (0.50f + 0.1f * GameUI.aiBulletSpeedRatio);
			} else {
				vel = MapManager.scrollVel + transform.forward * (0.35f + 0.1f * GameUI.aiBulletSpeedRatio);
			}
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// Crashes during the first two frames are ignored.
			if (stateFrame > 2 && crashFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// bomb
		else if (weaponType == weaponBomb) {
			// Dropped with a small forward and downward push, then pulled down by grav.y -0.012
			// each tick. Damage scales with height: 3 × baseDamage × localScale.y.
			if (stateFrame == 1) {
				vel = transform.forward * 0.08f;
				vel.y = -0.05f;
				grav.y = -0.012f;
				vel += MapManager.scrollVel;
				damage = baseDamage * 3 * transform.localScale.y;
			}
			// The heading is eased 2% toward forward + down each tick so the nose follows the
			// fall.
			Vector3 dir2 = transform.forward + Vector3.down;
			Vector3 dir = transform.forward;
			transform.LookAt(pos + Vector3.Lerp(dir, dir2, 0.02f));
			
			// Allows 5 extra units vertically before removal.
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY+5) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		else if (weaponType == weaponNapalm) {
			// A steeper drop than the bomb (grav.y -0.03). Damage is 2 × baseDamage + 0.4 per
			// weaponLV, and scale is 0.9 + 0.08 per level; level 3 gives 2 × base + 1.2 at scale
			// 1.14.
			if (stateFrame == 1) {
				Common.PlayForcedSound("bombdrop");
				vel = transform.forward * 0.3f;
				vel.y = -0.15f;
				grav.y = -0.030f;
				vel += MapManager.scrollVel;
				damage = baseDamage * 2;
				
				damage += weaponLV * 0.4f;
				transform.localScale *= 0.9f + weaponLV * 0.08f;
			}
			Vector3 dir2 = transform.forward + Vector3.down;
			Vector3 dir = transform.forward;
			transform.LookAt(pos + Vector3.Lerp(dir, dir2, 0.02f));
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY+5) { 
				MapManager.removeObject(this);
				return;
			}
			
			// On contact it spawns the weaponNapalmExplode chain, scaled 0.85 + 0.15 per level
			// (1.3 at level 3), but only when an objDie prefab is set; otherwise it simply
			// vanishes.
			if (colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObj wpn = MapManager.spawnWeapon(objParent, pos, weaponNapalmExplode);
					wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				}
				MapManager.removeObject(this);
			}
		}
		// returning napalm - player
		else if (weaponType == weaponNapalmExplode) {
			// The explosion and its clones end with their owner.
			if (!objParent || objParent.hp <= 0) {
				MapManager.removeObject(this);
				return;
			}

			if (stateFrame == 1) {
				Common.PlayForcedSound("firebomb");
			}
			// Damage is reset to 10 on every tick.
			damage = baseDamage = 10;
			// Offsets scale with the explosion's own height scale. At sz 1.3 the pairs land at
			// ±3.9, ±7.8 and ±11.7 along forward.
			float sz = transform.localScale.y;
			// Pairs spawn one frame apart (10/11, 20/21, 30/31), front first. Each is retagged
			// weaponNapalmClone with 10 damage, so it only lingers until its own frame 40 and does
			// not spawn more.
			if (stateFrame == 10) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 3*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.damage = wpn.baseDamage = baseDamage;
				wpn.isSpecialWeapon = true;
				wpn.weaponType = weaponNapalmClone;
			}
			if (stateFrame == 11) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -3*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.weaponType = weaponNapalmClone;
				wpn.isSpecialWeapon = true;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 20) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 6*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.weaponType = weaponNapalmClone;
				wpn.isSpecialWeapon = true;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 21) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -6*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.weaponType = weaponNapalmClone;
				wpn.isSpecialWeapon = true;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 30) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 9*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.weaponType = weaponNapalmClone;
				wpn.isSpecialWeapon = true;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 31) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -9*sz, weaponNapalmExplode);
				wpn.transform.localScale *= 0.85f + weaponLV * 0.15f;
				wpn.weaponType = weaponNapalmClone;
				wpn.isSpecialWeapon = true;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			// After frame 31 the original becomes a clone too, so the branch below removes it at
			// frame 40.
			if (stateFrame >= 31) weaponType = weaponNapalmClone;
		}
		// Napalm - after sub-explosion
		else if (weaponType == weaponNapalmClone || weaponType == weaponNapalmEnemyClone) {
			// Clones only expire; their damage is whatever was set on them when spawned.
			if (stateFrame >= 40) MapManager.removeObject(this);
		}
		
		// enemy napalm
		else if (weaponType == weaponNapalmEnemy) {
			if (!objParent || objParent.hp <= 0) {
				MapManager.removeObject(this);
				return;
			}
		
			// Harmless while falling (damage 0). With a BOSSBLACKBIRD owner it is tossed backward
			// at -0.3 and falls more gently.
			if (stateFrame == 1) {
				Common.PlayForcedSound("bombdrop");
				damage = 0;
				vel = transform.forward * 0.45f;
				vel.y = -0.1f;
				grav.y = -0.020f;
				if (objParent && objParent.defaultState == Enemy.BOSSBLACKBIRD) {
					vel = transform.forward * (-0.3f);
					vel.y = -0.02f;
					grav.y = -0.01f;
				}
				transform.LookAt(pos + transform.forward, Vector3.up); 
				vel += MapManager.scrollVel;
			}
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY+5) { 
				MapManager.removeObject(this);
				return;
			}
			
			// On contact it spawns the enemy explosion, which carries this bomb's baseDamage.
			if (colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObj wpn = MapManager.spawnWeapon(objParent, pos, weaponNapalmEnemyExplode);
					wpn.damage = baseDamage; // Enemy uses the number hit damage multiplier
				}
				MapManager.removeObject(this);
			}
		}

		
		// returning napalm - enemy
		else if (weaponType == weaponNapalmEnemyExplode) {
			if (!objParent || objParent.hp <= 0) {
				MapManager.removeObject(this);
				return;
			}

			if (stateFrame == 1) {
				Common.PlayForcedSound("firebomb");
			}
			// Same pair pattern as the player version, but at fixed offsets of ±4, ±8 and ±12 with
			// no scaling. The clones become weaponNapalmClone, not weaponNapalmEnemyClone, and
			// this explosion keeps whatever damage its spawner gave it.
			if (stateFrame == 10) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 4, weaponNapalmEnemyExplode);
				wpn.damage = wpn.baseDamage = baseDamage;
				wpn.weaponType = weaponNapalmClone;
			}
			if (stateFrame == 11) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -4, weaponNapalmEnemyExplode);
				wpn.weaponType = weaponNapalmClone;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 20) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 8, weaponNapalmEnemyExplode);
				wpn.weaponType = weaponNapalmClone;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 21) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -8, weaponNapalmEnemyExplode);
				wpn.weaponType = weaponNapalmClone;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 30) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * 12, weaponNapalmEnemyExplode);
				wpn.weaponType = weaponNapalmClone;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame == 31) {
				GameObj wpn = MapManager.spawnWeapon(objParent, pos + transform.forward * -12, weaponNapalmEnemyExplode);
				wpn.weaponType = weaponNapalmClone;
				wpn.damage = wpn.baseDamage = baseDamage;
			}
			if (stateFrame >= 31) weaponType = weaponNapalmClone;
		}
		
		// regen bomb
		else if (weaponType == weaponHeal) {
			if (stateFrame == 1) {
				// Scale is 0.6 + 0.2 per weaponLV and damage 3 + 0.3 per level; level 2 gives
				// scale 1.0 and damage 3.6.
				transform.localScale *= 0.6f + weaponLV * 0.2f;
				isSpecialWeapon = true;
				damage = baseDamage = 3 + weaponLV * 0.3f;
				
				// Destroys every weapon not on team 1 and spawns fxList[2] at the heal's position
				// for each. RemoveAt followed by i-- keeps the index on the entry that slid into
				// the removed slot.
				for (int i = 0; i < weaponList.Count; i++) {
					Weapon w = (Weapon)weaponList[i];
					if (w.teamID != 1) {
						Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
						MapManager.removeObject(w);
						weaponList.RemoveAt(i); i--;
					}
				}
				
				// heal all players
				foreach (DictionaryEntry de in MapManager.objectMap) {
					GameObj go = (GameObj)de.Value;
					if (go && go.teamID == 1 && go.GetComponent<Player>()) {
						MapManager.spawnWeapon(go, go.pos, weaponHealClone);
					}
				}
			}
			
			// Grows 11% per tick for 13 ticks (about 3.9×) while alpha falls as 1 - stateFrame/15,
			// for example 0.6 at frame 6. Removed after frame 15.
			if (stateFrame < 14) transform.localScale *= 1.11f;
			float fade = 1f - stateFrame/15f;
			GetComponentInChildren<SpriteRenderer>().color = new Color(1,1,1,fade);

			if (stateFrame > 15) MapManager.removeObject(this);
		}
		
		// heal effect for a player
		else if (weaponType == weaponHealClone) {
			if (stateFrame == 1) {
				// Heals once by 5 + 8% of maxHP + 1.5 per weaponLV, capped at maxHP. With maxHP
				// 100 at level 2 that is 5 + 8 + 3 = 16.
				objParent.hp += 5 + objParent.maxHP * 0.08f;
				objParent.hp += weaponLV * 1.5f;
				if (objParent.hp > objParent.maxHP) objParent.hp = objParent.maxHP;
			}
			// Follows the healed object until frame 240.
			transform.position = objParent.pos;
			if (stateFrame > 240) MapManager.removeObject(this);
		}
		
		// clear all bullets!
		else if (weaponType == weaponClear) {
			if (stateFrame == 1) {
				// Damage scales with GameUI.aiHPRatio. The sweep runs backward so a removal never
				// shifts an entry it has not visited yet.
				damage = baseDamage = 10 * GameUI.aiHPRatio;
				for (int i = weaponList.Count - 1; i >= 0; i--) {
					Weapon w = (Weapon)weaponList[i];
					if (w.teamID != 1) {
						Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
						MapManager.removeObject(w);
					}
				}
			}

			// Grows 20% per tick for 13 ticks and fades the same way as the heal.
			if (stateFrame < 14) transform.localScale *= 1.2f;
			float fade = 1f - stateFrame/15f;
			GetComponentInChildren<SpriteRenderer>().color = new Color(1,1,1,fade);
			
			if (stateFrame > 15) MapManager.removeObject(this);
		}
		
		// air support
		else if (weaponType == weaponAirStrike) {
			// Recomputed every tick: damage is 0.9 + 0.1 per weaponLV, and the position is pinned
			// to the camera target so the strike moves with the view.
			isSpecialWeapon = true;
			damage = baseDamage = 0.9f + weaponLV * 0.1f;
			transform.position = MapManager.targetCamPos;
			// During the first 19 frames the child planes tie0 to tie2 fly in along forward at 0.4
			// per tick, slowing by 0.02 per frame.
			if (stateFrame < 20) {
				float spd = 0.4f + stateFrame * -0.02f;
				for (int i = 0; i < 3; i++) {
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * spd;
				}
			}
			GameObj pl = Player.GetMyPlayer();
			// Pushing the local player's invFrame 5 frames ahead every tick means it never lapses
			// while the strike runs.
			if (pl) pl.invFrame = Common.FrameCount() + 5;
			// Until frame 70 each plane bobs on a sin/cos path, with phases 2 radians apart.
			if (stateFrame < 70) {
				angle += 0.3f;
				for (int i = 0; i < 3; i++) {
					float dir = angle + i*2;
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * Mathf.Sin(dir) * 0.1f;
					tie.position += transform.up * Mathf.Cos(dir) * 0.07f;
				}
			}
			// After frame 60 the planes fly off forward. Every third frame each drops a plasma
			// shot with a random pitch of 80 to 120, with the shot's areaattack child disabled.
			if (stateFrame > 60) {
				for (int i = 0; i < 3; i++) {
					Transform tie = transform.Find("tie"+i);
					tie.position += transform.forward * 0.3f;
					if (stateFrame %3 == 1) {
						GameObj wpn = MapManager.spawnWeapon(this, tie.position + tie.forward*2 + tie.up*-3 + Vector3.back*3, weaponPlasmaShot);
						wpn.transform.eulerAngles = new Vector3(80+Common.Rnd(40), -90, 0);
						wpn.transform.Find("areaattack").gameObject.SetActive(false);
					}
				}
			}
			// After frame 60 the strike's own areaattack is on for frames 1 to 7 of every 10.
			if (stateFrame > 60 && stateFrame % 10 == 1) transform.Find("areaattack").gameObject.SetActive(true);
			if (stateFrame > 60 && stateFrame % 10 == 8) transform.Find("areaattack").gameObject.SetActive(false);
			if (stateFrame > 60) {
				alpha = Mathf.Sin(stateFrame * 0.5f);
				transform.Find("sprite").GetComponent<SpriteRenderer>().color = new Color(1,1,1,alpha);
			}
			
			// Lives 180 frames at weaponLV 1, plus 20 for each further level.
			float life = 180 + (weaponLV-1) * 20;
			if (stateFrame > life) MapManager.removeObject(this);
		}
		
		// homing missile
		else if (weaponType == crushinatorHoming) {
			// hp 0.1 means any damage ends it. The target is the closest enemy as
			// MapManager.getClosestEnemy sees this object.
			if (stateFrame == 1) {
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.22f + 0.08f * GameUI.aiBulletSpeedRatio;
			}
			// Every 5th tick before frame 100, the heading is blended toward the target by
			// turnRate, and LookAt renormalises it. turnRate is 0.1 + 0.04 × ratio, doubled
			// between frames 16 and 39. A lost target is re-acquired on the same schedule.
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null) {
					if (stateFrame < 100) {
						float turnRate = 0.1f + GameUI.aiBulletSpeedRatio * 0.04f;
						if (stateFrame > 15 && stateFrame < 40) turnRate *= 2;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			// Leaves a smoke puff from fxList[1] every 4 ticks, with a random roll.
			if (stateFrame % 4 == 1) {
				GameObject fx = Instantiate(MapManager.GetInstance().fxList[1],
					pos, transform.rotation) as GameObject;
				fx.transform.eulerAngles = new Vector3(0, 0, Common.Rnd(360));
			}
			
			// Brakes 3% per tick over frames 11 to 29, then accelerates by 0.005 per tick up to
			// 0.25 + 0.15 × ratio.
			if (stateFrame > 10 && stateFrame < 30) walkSpeed *= 0.97f;
			if (stateFrame > 30 && walkSpeed < 0.25f + 0.15f * GameUI.aiBulletSpeedRatio) walkSpeed += 0.005f;
			
			vel = transform.forward * walkSpeed;
			// Depth is matched to the target's z so the missile stays in its plane.
			if (targetObj) pos.z = targetObj.pos.z;
			transform.position = pos = pos + vel;
			
			// Gets 15 extra units of margin before removal.
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 15 || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 15) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount() || hp <= 0) {		
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// homing missile
		else if (weaponType == blackBirdHoming || weaponType == invidiousHoming) {
			// Steering starts only after frame 5, with turnRate 0.07 + 0.07 × ratio.
			// invidiousHoming is slower, at 0.08 + 0.08 × ratio. Unlike crushinatorHoming these
			// also ride scrollVel and use removeRangeX as the margin on both axes.
			if (stateFrame == 1) {
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.1f + 0.1f * GameUI.aiBulletSpeedRatio; 
				if (weaponType == invidiousHoming) walkSpeed = 0.08f + 0.08f * GameUI.aiBulletSpeedRatio; 
			}
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5) {
					if (stateFrame < 100) {
						float turnRate = 0.07f + GameUI.aiBulletSpeedRatio * 0.07f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			
			vel = transform.forward * walkSpeed;
			if (targetObj) pos.z = targetObj.pos.z;
			transform.position = pos = pos + vel + MapManager.scrollVel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + removeRangeX) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount() || hp <= 0) {		
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		else if (weaponType == maliceHoming) {
			// Starts at 0.2 and gains 0.0015 per tick up to 0.4 × ratio. turnRate is 0.2 + 0.1 ×
			// walkSpeed, so it steers harder as it speeds up.
			if (stateFrame == 1) {
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.2f;
			}
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5) {
					if (stateFrame < 100) {
						float turnRate = 0.2f + walkSpeed * 0.1f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			
			if (walkSpeed < 0.4f * GameUI.aiBulletSpeedRatio) walkSpeed += 0.0015f;
			vel = transform.forward * walkSpeed;
			if (targetObj) pos.z = targetObj.pos.z;
			transform.position = pos = pos + vel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + removeRangeX) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount() || hp <= 0) {		
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		else if (weaponType == halcyonBall) {
			// hp is set to 0.1, but this branch never checks it. The ball ends only on crashFrame
			// or on leaving the extended camera box.
			if (stateFrame == 1) {
				hp = 0.1f;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.07f + 0.05f * GameUI.aiBulletSpeedRatio;
			}
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null && stateFrame > 5) {
					if (stateFrame < 100) {
						float turnRate = 0.06f + GameUI.aiBulletSpeedRatio * 0.04f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			// From frame 6 it accelerates by 0.003 per tick up to 0.1 + 0.13 × ratio, while
			// objLink[0] spins 10° per frame.
			if (stateFrame > 5 && walkSpeed < 0.1f + 0.13f * GameUI.aiBulletSpeedRatio) walkSpeed += 0.003f;
			objLink[0].transform.eulerAngles = new Vector3(0, 0, stateFrame*10);
			vel = transform.forward * walkSpeed;
			if (targetObj) pos.z = targetObj.pos.z;
			transform.position = pos = pos + vel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + removeRangeX || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + removeRangeX) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (crashFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// charge effect in front of the owner
		else if (weaponType == fxCharge || weaponType == fxCharge2) {
			// Sits 3 units ahead of its owner with the owner's rotation minus roll, and is removed
			// once the owner's hp is gone.
			targetObj = objParent;
			if (!targetObj) return;
			if (targetObj.hp <= 0) { MapManager.removeObject(this); return; }
			
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			transform.position = targetObj.transform.position + targetObj.transform.forward * 3 + MapManager.scrollVel;
			
			Transform part = transform.Find("ball");
			part.eulerAngles = new Vector3(0, 0, stateFrame * 5);
			// The ball grows 0.05 per frame to a cap of 3 at frame 40, while the spark shrinks
			// from 5 to 0 by frame 100. Each spins at 5° per frame, in opposite directions.
			float sz = 1 + stateFrame * 0.05f;
			if (sz > 3) sz = 3;
			part.localScale = Vector3.one * sz;
			
			part = transform.Find("spark");
			part.eulerAngles = new Vector3(0, 0, stateFrame * -5);
			sz = 5 - stateFrame * 0.05f;
			if (sz < 0) sz = 0;
			part.localScale = Vector3.one * sz;
		}
		
		// charge shot
		else if (weaponType == weaponCharge || weaponType == weaponCharge2 || weaponType == weaponChargeSmall) {
			// Damage is 5 for weaponChargeSmall, 9 for weaponCharge and 16 for weaponCharge2. hp
			// starts equal to it so onAttack can spend it as a budget.
			if (stateFrame == 1) {
				transform.LookAt(pos + transform.forward, Vector3.up);
				damage = baseDamage = 5;
				if (weaponType == weaponCharge) damage = baseDamage = 9;
				if (weaponType == weaponCharge2) damage = baseDamage = 16;
				hp = damage;
			}
			// invFrame is kept 10 frames ahead of the current frame on every tick.
			invFrame = Common.FrameCount() + 10;
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (hp <= 0 || crashFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// front shield
		else if (weaponType == shieldPaul) {
			// Registers itself in the owner's objPet[2] each tick and sits 4 units in front of the
			// owner, on team 1 with damage 1.2.
			targetObj = objParent;
			if (!targetObj || targetObj.hp <= 0) { MapManager.removeObject(this); return; }
			
			targetObj.objPet[2] = this;
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			damage = baseDamage = 1.2f;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward * 4;
			
			// The y scale gets a random magnitude from 0.9 + Common.Rnd(0.2) and flips sign for 3
			// of every 6 frames, giving a mirrored flicker.
			Vector3 flicker = transform.localScale;
			flicker.y = 0.9f + Common.Rnd(0.2f);
			if (stateFrame % 6 < 3) flicker.y *= -1;
			transform.localScale = flicker;
			
			// areaattack is switched off and on within the same tick every 6 frames.
			if (stateFrame % 6 == 0) {
				transform.Find("areaattack").gameObject.SetActive(false);
				transform.Find("areaattack").gameObject.SetActive(true);
			}
		}
		
		// rear shield
		else if (weaponType == shieldTed) {
			// Same as shieldPaul, mirrored 4 units behind the owner.
			targetObj = objParent;
			if (!targetObj || targetObj.hp <= 0) { MapManager.removeObject(this); return; }
			
			targetObj.objPet[2] = this;
			euler = targetObj.transform.eulerAngles;
			euler.z = 0;
			transform.eulerAngles = euler;
			damage = baseDamage = 1.2f;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward * -4;
			
			Vector3 flicker = transform.localScale;
			flicker.y = 0.9f + Common.Rnd(0.2f);
			if (stateFrame % 6 < 3) flicker.y *= -1;
			transform.localScale = flicker;
			
			if (stateFrame % 6 == 0) {
				transform.Find("areaattack").gameObject.SetActive(false);
				transform.Find("areaattack").gameObject.SetActive(true);
			}
		}
		
		// flame thrower
		else if (weaponType == messengerFlameSpawner) {
			targetObj = objParent;
			if (!targetObj || targetObj.hp <= 0) return;
			
			damage = baseDamage = 1;
			teamID = 1;
			// Anchored 2 units ahead of and 0.3 below the owner, and aimed at a point 25 units
			// ahead.
			transform.position = targetObj.transform.position + targetObj.transform.forward * 2 + Vector3.down * 0.3f;
			transform.LookAt(targetObj.pos + targetObj.transform.forward * 25);
			
			// A puff spawns on every odd frame during the first 50 of each 60, which is 25 puffs
			// per cycle.
			if (stateFrame % 2 == 1 && stateFrame % 60 < 50) {
				GameObj wpn = MapManager.spawnWeapon(this, pos + transform.forward * 2, messengerFlame);
				wpn.transform.localScale = Vector3.one * (1 + weaponLV * 0.08f);
			}
			
			// Lasts 360 frames plus 30 per weaponLV.
			float life = 360 + weaponLV * 30;
			if (stateFrame >= life) MapManager.removeObject(this);
		}
		
		// flame puff
		else if (weaponType == messengerFlame) {
			if (stateFrame == 1) {
				// Launched at 1.1 forward with a downward pull that grows 10% per level, plus
				// random speed and position jitter. vel is not rebuilt, so the 0.97 damping below
				// compounds.
				vel = transform.forward * 1.1f + Vector3.down * 0.2f * (1 + weaponLV * 0.1f);
				vel += MapManager.scrollVel;
				vel.x += -0.1f + Common.Rnd(0.2f);
				vel.y += -0.1f + Common.Rnd(0.2f);
				pos.x += -1 + Common.Rnd(2f);
				pos.y += -1 + Common.Rnd(2f);
				pos.z += -1 + Common.Rnd(2f);
				transform.position = pos;
				transform.localScale *= 0.8f + Common.Rnd(0.4f);
				isSpecialWeapon = true;
				damage = baseDamage = 0.6f + weaponLV * 0.06f;
			}
			
			transform.localScale *= 1.03f;
			vel *= 0.97f;
			// rndID offsets the spin so that puffs do not rotate in step.
			objLink[0].transform.eulerAngles = Vector3.forward * (stateFrame + rndID) * 3;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// Dies after 30 frames, on a hit, or on terrain contact.
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// plasma gun
		else if (weaponType == weaponPlasma) {
			// Mounted 1 unit ahead of and 2 above the owner. It fires every 4th frame while
			// stateFrame % 60 < 50, which is 13 shots per cycle (frames 1, 5 … 49), and lasts 100
			// + 10 per weaponLV frames.
			targetObj = objParent;
			if (!targetObj || targetObj.hp <= 0) return;
			
			damage = baseDamage = 1;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward + Vector3.up * 2;
			transform.LookAt(targetObj.pos + targetObj.transform.forward * 25);
			
			if (stateFrame % 4 == 1 && stateFrame % 60 < 50) {
				GameObj wpn = MapManager.spawnWeapon(this, pos + transform.forward * 2, weaponPlasmaShot);
				wpn.transform.localScale *= 0.8f + weaponLV * 0.08f;
			}
			
			float life = 100 + weaponLV * 10;
			if (stateFrame >= life) MapManager.removeObject(this);
		}
		
		// plasma shot
		else if (weaponType == weaponPlasmaShot) {
			// Fixed speed of 1.2 and a 30-frame life; this branch sets no damage.
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}			
		}

		// diagonal shot attack
		else if (weaponType == weaponDiagonal) {
			// Rides 1 unit ahead of and 2 above the owner. Every 3rd frame it fires a shot aimed
			// along forward + up, which is 45° above its heading when forward is level.
			targetObj = objParent;
			if (!targetObj || targetObj.hp <= 0) return;
			isSpecialWeapon = true;
			damage = baseDamage = 1.2f + weaponLV * 0.1f;
			teamID = 1;
			transform.position = targetObj.transform.position + targetObj.transform.forward + Vector3.up*2;

			if (stateFrame % 3 == 1) {
				GameObj wpn = MapManager.spawnWeapon(this, pos, weaponDiagonalShot);
				wpn.transform.LookAt(wpn.transform.position + transform.forward + Vector3.up);
				wpn.transform.localScale *= 0.9f + weaponLV * 0.1f;
			}
			
			float life = 360 + weaponLV * 30;
			if (stateFrame >= life) MapManager.removeObject(this);
		}
		// diagonal shot
		else if (weaponType == weaponDiagonalShot) {
			vel = MapManager.scrollVel + transform.forward * 1;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
						
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		else if (weaponType == jonathanTurretShot) {
			// Damage is recomputed every tick from weaponLV; level 5 gives 1.5.
			damage = baseDamage = 1 + weaponLV * 0.1f;
			vel = MapManager.scrollVel + transform.forward * 1;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		// surfer
		else if (weaponType == weaponSurfer) {
			// Starts at scroll speed plus a 0.3 downward push. Damage is 3 × baseDamage × height
			// scale.
			if (stateFrame == 1) { vel = MapManager.scrollVel + Vector3.down*0.3f; damage = baseDamage * 3 * transform.localScale.y; }
			
			// Pushes 0.03 along its heading each tick, while all of vel then loses 2%.
			vel += transform.forward * 0.03f;
			float wallDist = Common.getWallDist(pos, Vector3.down);
			vel *= 0.98f;
			if (vel.y > -0.5f) vel.y -= 0.1f;
			// Within 5 units of the floor below, vel.y is set to hold a hover height of 3. At
			// distance 3 it matches the scroll, at 4 it sinks 0.3 relative to it, and at 2 it
			// rises 0.3. Higher up it falls by a further 0.1 per tick until vel.y reaches -0.5.
			if (wallDist < 5) vel.y = MapManager.scrollVel.y - (wallDist-3) * 0.3f;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
						
			if (attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		// rear
		else if (weaponType == weaponRear) {
			// damage is reset to baseDamage every tick.
			damage = baseDamage * 1;
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			// An 11-frame range. The impact effect is skipped at qualityLevel 0.
			if (stateFrame > 11 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie && GameUI.qualityLevel > 0) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// homing launcher: clears enemy bullets and fires a fan of homing shots
		else if (weaponType == weaponHoming) {
			// The local player gets 30 frames of invFrame on the first tick.
			if (stateFrame == 1) {
				GameObj pl = Player.GetMyPlayer();
				if (pl) pl.invFrame = Common.FrameCount() + 30;
			}
			
			// Sweeps weaponList backward, destroying every weapon not on team 1.
			for (int i = weaponList.Count - 1; i >= 0; i--) {
				Weapon w = (Weapon)weaponList[i];
				if (w.teamID != 1) {
					Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
					MapManager.removeObject(w);
				}
			}
			
			// Fires 4 + (weaponLV - 1) shots, 45° apart, starting 120° past the heading angle
			// atan2(forward.x, forward.y). Level 1 gives 4 shots covering 135°; level 3 gives 6
			// covering 225°.
			int shotCount = 4 + (weaponLV - 1);
			angle = Mathf.Atan2(transform.forward.x, transform.forward.y);
			float shotAngle = angle * 180 / Mathf.PI;
			shotAngle += 120;
			for (int i = 0; i < shotCount; i++) {
				GameObj wpn = MapManager.spawnWeapon(this, pos + MapManager.scrollVel, weaponHomingShot);
				wpn.transform.eulerAngles = wpn.euler = new Vector3(shotAngle, 90, 0);
				shotAngle += 45;
			}
			MapManager.removeObject(this);
		}
		
		// homing shot
		else if (weaponType == weaponHomingShot) {
			// Damage is 4 × baseDamage - 0.25 per weaponLV. hp starts equal to it and onAttack
			// spends it on each hit.
			if (stateFrame == 1) {
				isRecyclable = true;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.2f;
				damage = baseDamage * 4 - weaponLV * 0.25f;
				hp = damage;
			}
			// invFrame is kept 2 frames ahead of the current frame.
			invFrame = Common.FrameCount() + 2;
			
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null) {
					if (stateFrame < 100) {
						// turnRate grows by 0.02 per frame and caps at 0.5. Sampled every 5th
						// frame, it is 0.12 at frame 1 and 0.32 at frame 11, and capped from frame
						// 21. Steering stops at frame 100.
						float turnRate = 0.1f + stateFrame * 0.02f;
						if (turnRate > 0.5f) turnRate = 0.5f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			
			if (stateFrame % 4 == 1) {
				GameObject fx = Instantiate(MapManager.GetInstance().fxList[1],
					pos, transform.rotation) as GameObject;
				fx.transform.eulerAngles = new Vector3(0, 0, Common.Rnd (360));
			}
			
			// Accelerates by 0.01 per tick to about 0.9. There is no camera-box check; the shot
			// ends on spent hp or after frame 300.
			if (walkSpeed < 0.9f) walkSpeed += 0.01f;
			
			vel = transform.forward * walkSpeed;
			transform.position = pos = pos + vel;
			
			if (hp <= 0 || stateFrame > 300) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}

		// ring attack
		else if (weaponType == weaponRing || weaponType == weaponRingClone) {	
			// Only the primary ring does this first-tick work: 30 frames of invFrame for the
			// owner, removal of non-team-1 weapons within 12 units, and a second ring retagged
			// weaponRingClone so it skips this block. The angle flip puts the two rings on
			// opposite sides of the orbit.
			if (stateFrame == 1) {
				isSpecialWeapon = true;
				if (weaponType == weaponRing) {
					// bomb = clear all bullets
					GameObj pl = objParent;
					if (pl) pl.invFrame = Common.FrameCount() + 30;
					// clear all bullets!
					for (int i = 0; i < weaponList.Count; i++) {
						Weapon w = (Weapon)weaponList[i];
						if (w.teamID != 1 && Common.getDist3 (w.pos, pos) < 12) {
							Instantiate(MapManager.GetInstance().fxList[2], transform.position, Quaternion.identity);
							MapManager.removeObject(w);
							weaponList.RemoveAt(i); i--;
						}
					}
					
					// double rings
					GameObj wpn = MapManager.spawnWeapon(objParent, pos, weaponRing);
					wpn.weaponType = weaponRingClone;
					angle += Mathf.PI; // 180 degree flip
					
				} 
			}
			// Damage is fixed at 1.3. The orbit is centred on objParent and stops updating if the
			// parent is gone.
			damage = baseDamage = 1.3f;
			
			targetObj = objParent;
			if (!targetObj) return;
			
			// The radius grows 0.8 per frame and holds at 10 after frame 10. It shrinks 0.4 per
			// frame after shrinkFrame (30 + 5 per level). It is removed 20 frames after that. Both
			// radius and size are then scaled by level. For example, level 1 holds at a radius of
			// 6.8.
			float spread = 2 + stateFrame * 0.8f;
			float starSize = 1 + stateFrame * 0.06f;
			
			float shrinkFrame = 30 + weaponLV * 5;
			if (stateFrame > 10) { spread = 10; starSize = 1.6f; }
			if (stateFrame > shrinkFrame) { spread = 10 - (stateFrame-shrinkFrame)*0.4f; starSize = 1.6f - (stateFrame-shrinkFrame)*0.03f; }
			
			spread *= 0.6f + weaponLV * 0.08f;
			starSize *= 0.7f + weaponLV * 0.08f;
			
			transform.localScale = Vector3.one * starSize;
			// Advances 0.5 rad per tick around the owner, about 12.6 ticks per turn. The pitch is
			// set to the same angle in degrees so the sprite turns with the orbit.
			angle += 0.5f;
			pos.x = targetObj.pos.x + Mathf.Sin(angle) * spread;
			pos.y = targetObj.pos.y + Mathf.Cos(angle) * spread;
			pos += MapManager.scrollVel;
			transform.position = pos;
			euler.y = 90;
			euler.x = angle / Mathf.PI * 180;
			euler.z = 0;
			transform.eulerAngles = euler;
			
			// At level 1, shrinkFrame is 35, so the ring is removed at frame 56, when its last
			// radius was 1.6 × 0.68 ≈ 1.09.
			if (stateFrame > shrinkFrame + 20) MapManager.removeObject(this);
		}
		
		// pets
		else if (weaponType >= petFree && weaponType <= petFree+9) {
			if (!targetObj) { // walk off from screen if no parent
				if (stateFrame > 60) MapManager.removeObject(this); 
				return;
			}
			// A dead owner removes the pet.
			if (targetObj.hp <= 0) { MapManager.removeObject(this); return; }
			
			// Claims the owner's objPet[0] slot on every tick.
			targetObj.objPet[0] = this;
			
			transform.eulerAngles = new Vector3(targetObj.transform.eulerAngles.x, targetObj.transform.eulerAngles.y, 0);
			
			// Pets are on team 1 with a contact damage of 1.5.
			damage = baseDamage = 1.5f;
			teamID = 1;
			
			if (weaponType != petTrail) {
				// Pets other than the trail pet ease 30% of the way each tick toward a point 4
				// units above the owner (slot 0) or 4 units below (any other slot).
				if (petSlotID == 0) targetPos = targetObj.pos + Vector3.up * 4;
				else targetPos = targetObj.pos + Vector3.up * -4;
				
				pos += (targetPos - pos) * 0.3f;
				transform.position = pos;
			}
			
			if (weaponType == petFree) {
				// Firing per 30-frame cycle: free and laser pets fire on frames 1 and 7, the
				// bomber on frame 1, and the homing pet once per 60 frames. Each shot's damage is
				// set to 0.9 after spawning.
				if (stateFrame % 30 < 12 && stateFrame % 6 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, petFreeShot);
					wpn.damage = 0.9f;
				}
			}
			if (weaponType == petLaser) {
				if (stateFrame % 30 < 12 && stateFrame % 6 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, petLaserShot);
					wpn.damage = 0.9f;
				}
			}
			if (weaponType == petBomb) {
				if (stateFrame % 30 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, petBombShot);
					wpn.damage = 0.9f;
				}
			}
			if (weaponType == petHoming) {
				if (stateFrame % 60 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, petHomingShot);
					wpn.damage = 0.9f;
				}
			}
			if (weaponType == petRegen) {
				// Every 180 frames the regen pet heals 3 hp, capped at maxHP, and shows fxList[3]
				// on frames 1 and 10 of the cycle.
				if (stateFrame % 180 == 1 || stateFrame % 180 == 10) Instantiate(MapManager.GetInstance().fxList[3], pos, Quaternion.identity); 
				
				if (stateFrame % 180 == 1) { targetObj.hp += 3; if (targetObj.hp > targetObj.maxHP) targetObj.hp = targetObj.maxHP; }
			}
			
			if (weaponType == petSpinning) {
				// The orbit angle comes from the global frame count rather than stateFrame, so two
				// spinning pets stay exactly half a turn apart (petSlotID × π) on a 6 by 5.5
				// ellipse. They fire on frames 1, 7 and 13 of each 30.
				angle = Common.FrameCount() * 0.15f;
				angle += petSlotID * Mathf.PI;
				pos = targetObj.pos;
				pos.x += Mathf.Sin(angle) * 6;
				pos.y += Mathf.Cos(angle) * 5.5f;
				transform.position = pos;
				if (stateFrame % 30 < 18 && stateFrame % 6 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos, petSpinningShot);
					wpn.damage = 0.9f;
				}
			}
			if (weaponType == petTrail) {
				// Trail pets fire on frames 1, 6, 11 and 16 of each 30.
				if (stateFrame % 30 < 18 && stateFrame % 5 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos + transform.forward, petTrailShot);
					wpn.damage = 0.9f;
				}
				// trailList holds 20 owner positions relative to the camera target, so the trail
				// scrolls with the view. It is filled with the current position on first use. A
				// new sample is appended and the oldest dropped only when the owner is more than
				// 0.3 from the newest sample.
				if (trailList.Count < 1) for (int i = 0; i < 20; i++) trailList.Add(targetObj.pos - MapManager.targetCamPos);
				Vector3 dest = (Vector3)trailList[19] + MapManager.targetCamPos;
				if (Common.getDist3(targetObj.pos, dest) > 0.3f) {
					trailList.Add(targetObj.pos - MapManager.targetCamPos);
					trailList.RemoveAt(0);
				}
				// Slot 0 takes entry 11 and slot 1 takes entry 2, which are 8 and 17 samples
				// behind the newest entry at index 19.
				int trailID = 11 - petSlotID*9;
				transform.position = pos = (Vector3)trailList[trailID] + MapManager.targetCamPos;
			}

			if (weaponType == petRapid) {
				// Rapid pets fire every 4 frames during the first 22 of each 30: frames 1, 5, 9,
				// 13, 17 and 21.
				if (stateFrame % 30 < 22 && stateFrame % 4 == 1) {
					GameObj wpn = MapManager.spawnWeapon(this, pos + transform.forward, petRapidShot);
					wpn.damage = 0.9f;
				}
			}
		}
		
		// pet shot
		else if (weaponType == petFreeShot) {
			// The slowest pet shot at 0.8, with only 10 frames of life.
			vel = MapManager.scrollVel + transform.forward * 0.8f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 10 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// sniper
		else if (weaponType == petLaserShot) {
			// Speed 1.2 along the heading plus scroll, with a 30-frame life.
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// pet bomb
		else if (weaponType == petBombShot) {
			if (stateFrame == 1) {
				vel = transform.forward * 0.08f;
				vel.y = -0.05f;
				grav.y = -0.012f;
				vel += MapManager.scrollVel;
				// Damage becomes 7 × baseDamage on the first tick, replacing any damage set when
				// it was spawned.
				damage = baseDamage * 7;
			}
			
			Vector3 dir2 = transform.forward + Vector3.down;
			Vector3 dir = transform.forward;
			transform.LookAt(pos + Vector3.Lerp(dir, dir2, 0.02f));
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		else if (weaponType == messengerHoming) {
			// Targets the enemy closest to a point 5 units ahead rather than to the missile
			// itself, so targets in front win. Damage is 2 × baseDamage, replacing any value set
			// at spawn.
			if (stateFrame == 1) {
				hp = 1;
				targetObj = MapManager.getClosestEnemy(this, pos + transform.forward * 5);
				endFrame = 120;
				walkSpeed = 0.1f;
				damage = baseDamage * 2;
			}
			
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this, pos + transform.forward * 5);
				if (targetObj != null) {
					if (stateFrame < 100) {
						// turnRate is 0.15 + 0.015 per frame, capped at 0.35 from frame 14. Speed
						// climbs by 0.007 per tick from 0.1 to about 0.8, with a trail from
						// fxList[4].
						float turnRate = 0.15f + stateFrame * 0.015f;
						if (turnRate > 0.35f) turnRate = 0.35f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			
			if (stateFrame % 4 == 1) {
				GameObject fx = Instantiate(MapManager.GetInstance().fxList[4],
					pos, transform.rotation) as GameObject;
				fx.transform.eulerAngles = new Vector3(0, 0, Common.Rnd (360));
			}
			
			if (walkSpeed < 0.8f) walkSpeed += 0.007f;
			
			vel = transform.forward * walkSpeed;
			transform.position = pos = pos + vel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 10 || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 10) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount()) {		
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		else if (weaponType == petHomingShot) {
			if (stateFrame == 1) {
				hp = 1;
				targetObj = MapManager.getClosestEnemy(this);
				endFrame = 120;
				walkSpeed = 0.1f;
				// Damage becomes 3 × baseDamage, replacing the 0.9 set by the homing pet when it
				// was spawned.
				damage = baseDamage * 3;
			}
			
			if (stateFrame % 5 == 1) {
				if (targetObj == null) targetObj = MapManager.getClosestEnemy(this);
				if (targetObj != null) {
					if (stateFrame < 100) {
						// turnRate is 0.18 + 0.02 per frame; at the 5-frame samples it is 0.2, 0.3
						// and 0.4, then capped at 0.5 from frame 16.
						float turnRate = 0.18f + stateFrame * 0.02f;
						if (turnRate > 0.5f) turnRate = 0.5f;
						Vector3 tdir = Vector3.Normalize(targetObj.pos - pos);
						transform.LookAt(pos + Vector3.Lerp(transform.forward, tdir, turnRate)); 
					}
				}
			}
			
			if (stateFrame % 4 == 1) {
				GameObject fx = Instantiate(MapManager.GetInstance().fxList[1],
					pos, transform.rotation) as GameObject;
				fx.transform.eulerAngles = new Vector3(0, 0, Common.Rnd (360));
			}
			
			if (walkSpeed < 0.8f) walkSpeed += 0.007f;
			
			vel = transform.forward * walkSpeed;
			transform.position = pos = pos + vel;
			
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX + 10 || 
				Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY + 10) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (attackFrame > 0 || colFrame == Common.FrameCount()) {		
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// spinning star bullets
		else if (weaponType == petSpinningShot) {
			// Same straight-shot pattern as the other pet shots: 1.2 along the heading plus
			// scroll, with a 30-frame life.
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
			
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// trailing pet's shot
		else if (weaponType == petTrailShot) {
			vel = MapManager.scrollVel + transform.forward * 1.2f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
						
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
		
		// rapid shot
		else if (weaponType == petRapidShot) {
			// The fastest pet shot, at 1.4.
			vel = MapManager.scrollVel + transform.forward * 1.4f;
			if (Mathf.Abs(pos.x - MapManager.targetCamPos.x) > MapManager.camRangeX || 
					Mathf.Abs(pos.y - MapManager.targetCamPos.y) > MapManager.camRangeY) { 
				MapManager.removeObject(this);
				return;
			}
						
			if (stateFrame > 30 || attackFrame > 0 || colFrame == Common.FrameCount()) {
				if (objDie) {
					GameObject fx = Instantiate(objDie, transform.position, transform.rotation) as GameObject;
					fx.transform.LookAt(MyCamera.getInstance().transform.position);
					fx.transform.position += fx.transform.forward;
				}
				MapManager.removeObject(this);
			}
		}
	}
	
	/// <summary>
	/// Disables the BoxCollider at frame 6, so the object can only register contacts during its
	/// first few ticks.
	/// </summary>
	void doFXBallHit() {
		if (stateFrame == 6) {
			GetComponent<BoxCollider>().enabled = false;
		}
	}
	
	// turret AI
	void doTurret() {
		// Turret: team 1, baseDamage 7 plus GameUI.weaponLevel[9], and vel.y forced to -1 on every
		// call.
		teamID = 1;
		baseDamage = 7 + GameUI.weaponLevel[9];
		vel.y = -1f; // slowly falling...
		// Every 120 frames it picks the closest enemy and snaps the turret's yaw to the nearest
		// 45°. The angle from atan2(dx, dz) is divided by π/4, rounded and multiplied back; for
		// example, 0.9 rad → 1.15 → 1 → 45°.
		if (stateFrame % 120 == 1) {
			targetObj = MapManager.getClosestEnemy(this);
			if (targetObj != null) {
				GameObject objTurret = transform.Find("turret").gameObject;
				float dir = Mathf.Atan2(targetObj.pos.x - pos.x, targetObj.pos.z - pos.z);
				float dirBlock = 45f / 180 * Mathf.PI;
				dir = Mathf.RoundToInt(dir / dirBlock) * dirBlock;
				objTurret.transform.eulerAngles = new Vector3(0, dir * 180/Mathf.PI, 0);
			}
		}
		// Fires objSpawn[0] twice per cycle, at frames 15 and 25, from 1.3 above and 1.5 ahead of
		// the barrel, with the turret's team and damage.
		if (stateFrame % 120 == 15 || stateFrame % 120 == 25) {
			GameObject objTurret = transform.Find("turret").gameObject;
			Vector3 pos2 = pos + Vector3.up * 1.3f + objTurret.transform.forward * 1.5f;
			GameObject wpn = Instantiate(objSpawn[0], pos2, objTurret.transform.rotation) as GameObject;
			GameObj wpnObj = wpn.GetComponent<GameObj>();
			wpnObj.teamID = teamID;
			wpnObj.fallDamage = 100; // instant destroy on bottom fallout
			wpnObj.damage = baseDamage;
		}
	}
	
	/// <summary>
	/// Follows the owner one unit back and one up at the owner's scale, keeping the owner's
	/// invFrame 20 frames ahead. It lives 720 + 90 per GameUI.weaponLevel[8] frames, for example
	/// 900 at level 2.
	/// </summary>
	void doShieldFX() {
		if (!objParent || objParent.hp <= 0) { 
			MapManager.removeObject(this); // remove if parent does not exist
			return;
		}
		transform.position = objParent.pos + Vector3.back + Vector3.up;
		transform.localScale = objParent.transform.localScale;
		objParent.invFrame = Common.FrameCount() + 20;
		float life = 720 + GameUI.weaponLevel[8] * 90;
		if (stateFrame > life) MapManager.removeObject(this);
	}
	
	
	
	/// <summary>
	/// On each physics tick: advance stateFrame, run the type branch, then move by vel unless
	/// isSpecialMove is set. A stateFrame still below 1 after the increment skips both, so a weapon
	/// started at a negative count waits. Branches that set transform.position from pos + vel
	/// themselves still get this addition, so they advance by vel twice per tick.
	/// </summary>
	void FixedUpdate () {
		stateFrame ++;
		if (stateFrame > 0) {
			doWeapon();
			if (!isSpecialMove) transform.position += vel;
		}
		// pos is synced after the move so next tick's branch and bounds checks see the current
		// position.
		pos = transform.position;
		
		// Gravity and damping are applied after the move, so they shape next tick's vel. Branches
		// that rebuild vel at the start of the tick discard them.
		vel.y += grav.y;
		vel.x *= velDamp.x;
		vel.y *= velDamp.y;
		vel.z *= velDamp.z;
	}
}
