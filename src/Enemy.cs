using UnityEngine;

public partial class Enemy : GameObj {


    public float attackRange;
    public float attackPercent;
    public float wakeRange;
    public float sleepRange;
    public float shootAngle;
    public float rewardRatio;
    /// <summary>
    /// Private, so Unity leaves these defaults out of the Inspector.
    /// </summary>
    private int coinCount = 10;
    private float xp = 10;

    /// <summary>
    /// Index of the rail point the enemy is flying to.
    /// </summary>
    private int railPoint;

    /// <summary>
    /// The one behaviour of every ENEMY*/BOSS* state. attackState is the phase: 0 asleep until the
    /// camera target comes within wakeRange, AI_INTRO on its way in (along the points of the Rail
    /// that owns it, or to a spot on the screen), AI_IDLE arrived: holding that spot, or flying on
    /// along the rail's last leg until it is past sleepRange.
    /// </summary>
    void doAI() {
        float camDist = Common.getDist3(MapManager.targetCamPos, transform.position);
        if (attackState == 0) {
            if (camDist > wakeRange) {
                return;
            }
            doWake();
        }
        else if (camDist > sleepRange) {
            MapManager.removeObject(this);
            return;
        }

        // The target point moves with the scroll too, so the path is flown on the screen.
        pos += MapManager.scrollVel;
        targetPos += MapManager.scrollVel;
        if (Common.getDist3(targetPos, pos) > walkSpeed) {
            pos += Vector3.Normalize(targetPos - pos) * walkSpeed;
        }
        else {
            pos = targetPos;
            if (objParent is Rail) {
                // Past the last point the enemy repeats the last leg, off the screen.
                if (railPoint < objParent.objLink.Length - 1) {
                    railPoint++;
                }
                else {
                    attackState = AI_IDLE;
                }
                targetPos += objParent.objLink[railPoint].transform.position - objParent.objLink[railPoint - 1].transform.position;
            }
            else {
                attackState = AI_IDLE;
            }
        }
        transform.position = pos;

        // Turns to the closest player at 3 degrees a step; angle is the facing in the x-y plane.
        targetObj = MapManager.getClosestEnemy(this);
        if (targetObj) {
            Vector3 dir = targetObj.transform.position - pos;
            targetAngle = Mathf.Atan2(dir.y, dir.x) * 180 / Mathf.PI;
            float turn = (targetAngle - angle + 540) % 360 - 180;
            if (turn > 3) turn = 3;
            if (turn < -3) turn = -3;
            angle = (angle + turn + 540) % 360 - 180;
            transform.LookAt(pos + new Vector3(Mathf.Cos(angle * Mathf.PI / 180), Mathf.Sin(angle * Mathf.PI / 180), 0));

            if (Common.getDist3(dir) < attackRange && Common.eulerDiffABS(angle, targetAngle) < shootAngle && isAIShoot(60, 120, attackPercent)) {
                GameObj bullet = MapManager.spawnWeapon(this, pos, Weapon.weaponBullet);
                bullet.transform.LookAt(targetObj.transform.position);
            }
        }
    }

    void doWake() {
        attackState = AI_INTRO;
        // Team 2 is the enemy team: kills count in onHurt and its shots take aiBulletSpeedRatio.
        teamID = 2;
        hp = maxHP = maxHP * GameUI.aiHPRatio;
        damage = baseDamage = baseDamage * GameUI.aiDamageRatio;
        GameUI.damageTotal += hp;
        if (isBoss) {
            GameUI.bossList.Add(this);
        }
        if (walkSpeed == 0) walkSpeed = 0.2f;
        angle = Mathf.Atan2(transform.forward.y, transform.forward.x) * 180 / Mathf.PI;

        // Placed enemies get an ID from their spawn position, so every client derives the same key.
        if (string.IsNullOrEmpty(objectID)) {
            float ex = Mathf.RoundToInt(spawnPos.x * 10) / 10f;
            float ey = Mathf.RoundToInt(spawnPos.y * 10) / 10f;
            objectID = "e" + ex + "_" + ey;
            MapManager.addObjectID(objectID, this);
        }

        if (objParent is Rail) {
            railPoint = 0;
            targetPos = objParent.objLink[0].transform.position;
        }
        else {
            // Flies in to the right half of the screen at its own height.
            targetPos = new Vector3(MapManager.targetCamPos.x + MapManager.camRangeX / 2, pos.y, pos.z);
        }
    }
}
