/*
 * Holds the enemy's state and type ids and drives its per-tick behaviour. FixedUpdate advances
 * stateFrame and, every 120 frames, gives ownerless AI enemies to the local player. It then sends
 * any type id from 2000 to 3999 to doAI, or a dying enemy to doDie. doDie does its one-time work
 * on the first counted frame of the death state: sound, achievements, coin and corpse spawning,
 * removal and XP. It then keeps pushing any rigidbody and clears the state after 300 frames.
 * FixedUpdate refreshes pos before dispatch and shifts the position history after it, so doDie
 * sees last tick's position in oldPos.
 */
using System;
using ArabicSupport;
using Rewired;
using P31RestKit;
using UnityEngine;

public partial class Enemy : GameObj 
{
	/// <summary>
	/// Sub-state ids within a behaviour; the value 4 is not used between AI_IDLE and AI_ATTACK0.
	/// </summary>
	public static int AI_DIE=1;
	public static int AI_INTRO=2;
	public static int AI_IDLE=3;
	public static int AI_ATTACK0=5;
	public static int AI_ATTACK1=6;
	public static int AI_ATTACK2=7;
	public static int AI_ATTACK3=8;
	public static int AI_ATTACK4=9;

	/// <summary>
	/// Enemy type ids, mostly 10 apart; FixedUpdate treats any state from 2000 to 3999 as an enemy
	/// behaviour, so every id here has to stay inside that band to reach doAI.
	/// </summary>
	public static int ENEMYPLANE1=2000;
	public static int ENEMYPLANE2=2010;
	public static int ENEMYTROOPER=2020;
	public static int ENEMYTRAILER=2030;
	public static int ENEMYCHOPPER=2040;
	public static int ENEMYTURRETBULLET=2050;
	public static int ENEMYTURRET3WAY=2060;
	public static int ENEMYTURRETLASER=2070;
	public static int ENEMYTURRETRING=2080;
	public static int ENEMYRING1=2090;
	public static int ENEMYRING2=2100;
	public static int BOSSCRUSHINATOR=2110;
	public static int TURRETCRUSHINATOR=2120;
	public static int ENEMYROCK1=2130;
	public static int ENEMYROCK2=2140;
	public static int ENEMYROCK3=2150;
	public static int ENEMYSPAWNER1=2160;
	public static int ENEMYMINERROBOT1=2170;
	public static int ENEMYMINERSHIP1=2180;
	public static int BOSSTERRIVORE=2190;
	public static int BOSSTERRIVOREPART=2210;
	public static int ENEMYTANK1=2220;
	public static int ENEMYBOMBER1=2230;
	public static int ENEMYTOWER1=2240;
	public static int ENEMYTURRETTOWER=2250;
	public static int BOSSBLACKBIRD=2260;
	public static int ENEMYBRAIN=2280;
	public static int BOSSKOJORIUS=2290;
	public static int BOSSKOJORIUSPART=2300;
	public static int ENEMYSKYBREAKER=2310;
	public static int ENEMYSKYBREAKERSUPER=2320;
	public static int ENEMYCRUISER1=2330;
	public static int ENEMYHUNTER1=2340;
	public static int ENEMYHUNTERBLACK=2350;
	public static int ENEMYPLANE3=2360;
	public static int ENEMYSKYBREAKERSPAWNER=2370;
	public static int ENEMYSKYBREAKERBEAM=2380;
	public static int BOSSHALCYON=2390;
	public static int BOSSHALCYONSQUID=2400;
	public static int BOSSHALCYONTURRET=2410;
	public static int ENEMYSUPERSPAWNER=2420;
	public static int ENEMYBIGWORM=2450;
	public static int ENEMYSMALLWORM=2470;
	public static int ENEMYINSECT1=2490;
	public static int BOSSPROTOHYDRA=2510;
	public static int ENEMYSNAKE1=2530;
	public static int ENEMYSNAKE1PART=2540;
	public static int ENEMYSNAKE1SPIN=2550;
	public static int ENEMYBOULDER1=2560;
	public static int ENEMYBOULDER2=2570;
	public static int ENEMYWATCHER1=2580;
	public static int BOSSMALICE=2600;
	public static int BOSSMALICEHELPER1=2620;
	public static int BOSSMALICEHELPER2=2630;
	public static int BOSSRECYCLER=2650;
	public static int BOSSRECYCLERBOT=2660;
	public static int BOSSRECYCLERTRASH=2670;
	public static int BOSSRECYCLERTRAIN=2680;
	public static int ENEMYBUBBLE1=2700;
	public static int ENEMYBUBBLE2=2710;
	public static int ENEMYBUBBLE3=2720;
	public static int ENEMYBUBBLE4=2730;
	public static int ENEMYBABY=2740;
	public static int ENEMYVULPRAWN=2760;
	public static int ENEMYGUKI=2780;
	public static int BOSSGREATONE=2800;
	public static int BOSSGREATWORM=2810;
	public static int BOSSGREATHELPER=2820;
	public static int ENEMYWORMPURPLE=2830;
	public static int ENEMYWORMPURPLEPART=2840;
	public static int ENEMYWORMPURPLESPIN=2850;
	public static int ENEMYSWARMBIG=2860;
	public static int ENEMYSWARMSMALL=2870;
	public static int BOSSBEHEMOTH=2890;
	public static int BOSSBEHEMOTHPART=2900;
	public static int BOSSBEHEMOTHSPAWNER=2910;
	public static int BOSSBEHEMOTHTURRETSMALL=2920;
	public static int BOSSBEHEMOTHTURRETLARGE=2930;
	public static int BOSSBEHEMOTHTURRETMISSILE=2940;
	public static int BOSSBEHEMOTHTHRUSTER=2950;
	public static int BOSSBEHEMOTHMONSTER=2960;
	public static int TURRETVERTICAL=2970;
	public static int ENEMYROCKPILLAR= 2980;
	public static int ENEMYMISSILESILO=2990;
	public static int STAGE11DOOR = 3000;
	public static int BOSSFORTRESS=3010;
	public static int BOSSFORTRESSTURRET=3020;
	public static int BOSSFORTRESSTURRETLARGE=3030;
	public static int BOSSFORTRESSSPAWNER=3040;
	public static int SPAWNEDINTRO=3050;
	public static int ENEMYSUBMARINESTRAIGHT=3060;
	public static int ENEMYSUBMARINEZIGZAG=3070;
	public static int ENEMYSUBMARINEZIGZAG2=3080;
	public static int ENEMYMINEROBOT2=3090;
	public static int BOSSATOMICALL=3100;
	public static int BOSSATOMICBOY=3110;
	public static int STAGE13DEBRIS =3120;
	public static int ENEMYSEWERBOT=3130;
	public static int ENEMYSAI=3140;
	public static int BOSSINVIDIOUS=3150;
	public static int ENEMYCARGO=3160;
	public static int ENEMYCRAWLER1=3170;
	public static int ENEMYWALKER1=3180;
	public static int ENEMYWALLTURRET1=3190;
	public static int BOSSTUMBLER=3200;
	public static int BOSSTUMBLERBOT=3210;
	public static int BOSSTUMBLERFAN=3220;
	public static int ENEMYGHOST=3230;
	public static int ENEMYSCORPION1=3240;
	public static int ENEMYGHOSTWALL=3250;
	public static int BOSSSCHLURGLE=3260;

	public void doDie()
	{
		// Unit vector from the world origin to the enemy, used at the end of each tick to push a
		// rigidbody back toward the origin.
		Vector3 dir=Vector3.Normalize(transform.position);

		// This block runs on the single frame where stateFrame equals 1.
		if(stateFrame==1)
		{
			string expSound="explode"+(1+Common.Rnd(2));
			Common.PlayExplodeSound(expSound);

			// Each name matched here grants one achievement on death, and the match is on the
			// object's exact name.
			if(name=="bosscrushinator")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_1"); //HALYCON
			}
			if(name=="bosshalcyon")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_2"); //BREEDING PLACE
			}
			if(name=="bossgreatone")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_3"); //TUTORIAL 2.0
			}
			if(name=="enemysuperskybreaker")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_4"); //SKYBREAKER
			}
			if(name=="bossfortress")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_5"); //ECOSYSTEM
			}
			if(name=="bossschlurgle")
			{
				GameUI.unlockAchievement("ACHIEVEMENT_ID_6"); //INSECTOID
			}

			// Bosses turn their coins into a UI bonus of 200 plus coinCount and spawn no coin
			// pickups, because coinCount is zeroed before the loops below.
			if(isBoss)
			{
				GameUI.bossCoinCount=200+coinCount;
				coinCount=0;
			}

			// Coins become pickups from largest tier to smallest. Each pass spawns one pickup of
			// its tier but subtracts only half the threshold. A 700-coin enemy gives one
			// spawnList[7] pickup (450 left), three spawnList[6] (150 left) and four spawnList[5]
			// (50 left), then five spawnList[0] in the last loop.
			if(coinCount>500)
			{
				while(coinCount>500)
				{
					// Each pickup starts at the death point plus coinPos, is scattered up to 3
					// units times scale on x and y and half a unit in depth, is parented to the
					// room root and gets a random angle.
					GameObject obj=MapManager.Inst(MapManager.GetInstance().spawnList[7],this.transform.position+coinPos,Quaternion.identity);
					obj.transform.position+=Vector3.right*scale*(-3+Common.Rnd(6f));
					obj.transform.position+=Vector3.up*scale*(-3+Common.Rnd(6f));
					obj.transform.parent=MapManager.rootRoom.transform;
					obj.transform.position+=Vector3.forward*(-0.5f+Common.Rnd(1f));

					obj.GetComponent<Pickup>().angle=Common.Rnd(6f);

					coinCount-=500/2;
				}
			}

			if(coinCount>200)
			{
				while(coinCount>200)
				{
					GameObject obj=MapManager.Inst(MapManager.GetInstance().spawnList[6],this.transform.position+coinPos,Quaternion.identity);
					obj.transform.position+=Vector3.right*scale*(-3+Common.Rnd(6f));
					obj.transform.position+=Vector3.up*scale*(-3+Common.Rnd(6f));
					obj.transform.parent=MapManager.rootRoom.transform;
					obj.transform.position+=Vector3.forward*(-0.5f+Common.Rnd(1f));

					obj.GetComponent<Pickup>().angle=Common.Rnd(6f);

					coinCount-=200/2;
				}
			}

			if(coinCount>50)
			{
				while(coinCount>50)
				{
					GameObject obj=MapManager.Inst(MapManager.GetInstance().spawnList[5],this.transform.position+coinPos,Quaternion.identity);
					obj.transform.position+=Vector3.right*scale*(-3+Common.Rnd(6f));
					obj.transform.position+=Vector3.up*scale*(-3+Common.Rnd(6f));
					obj.transform.parent=MapManager.rootRoom.transform;
					obj.transform.position+=Vector3.forward*(-0.5f+Common.Rnd(1f));

					obj.GetComponent<Pickup>().angle=Common.Rnd(6f);

					coinCount-=50/2;
				}
			}


			// Remaining coins give one small pickup per 10, rounded up: 50 left gives five, and 1
			// left still gives one.
			for(int i=0;i<coinCount;i+=10)
			{
				GameObject obj=MapManager.Inst(MapManager.GetInstance().spawnList[0],this.transform.position+coinPos,Quaternion.identity);
				obj.transform.position+=Vector3.right*scale*(-3+Common.Rnd(6f));
				obj.transform.position+=Vector3.up*scale*(-3+Common.Rnd(6f));
				obj.transform.parent=MapManager.rootRoom.transform;
				obj.transform.position+=Vector3.forward*(-0.5f+Common.Rnd(1f));

				obj.GetComponent<Pickup>().angle=Common.Rnd(6f);
			}

			if(fxDie!=null)
			{
				GameObject fx=MapManager.Inst(fxDie,transform.position,transform.rotation);
				fx.transform.SetParent(MapManager.rootRoom.transform);
			}

			if(objDie!=null)
			{
				Corpse corpse=objDie.GetComponent<Corpse>();
				// A corpse is made when objDie has no Corpse script, at any quality level above 0,
				// for bosses, or above 30 max HP; only small non-boss Corpse enemies at quality 0
				// get none.
				if(corpse==null || GameUI.qualityLevel>0 || isBoss || maxHP>30)
				{
					//minimal corpses if qualitylevel==0 and not a boss
					float cameraScale=GameUI.camBound.transform.localScale.y;

					objCorpse=(GameObject)Instantiate(objDie,transform.position,transform.rotation);
					// The corpse takes the enemy's own parent, not the room root.
					objCorpse.transform.SetParent(this.transform.parent);

					Corpse objCorpseScript=objCorpse.GetComponent<Corpse>();
					// hurtDir is the direction of the last tick's movement; if pos equals oldPos,
					// Vector3.Normalize yields a zero vector.
					if(objCorpseScript!=null)
						objCorpseScript.hurtDir=Vector3.Normalize(pos-oldPos);
				}
			}

			// Removal comes after every spawn above has read transform.position.
			MapManager.removeObject(this);

			GameUI.addXPChar(GameUI.myCharID,xp);
		}

		// The die sound waits until the fifth frame and plays only when S_DIE was entered from a
		// different, positive state.
		if(stateFrame==5 && prevState!=state && prevState>0)
		{
			Common.PlayForcedSound(dieSound);
		}

		if(rigidbody)
			rigidbody.velocity+=dir*-0.3f;

		// After 300 frames the death state ends by switching to state 0.
		if(stateFrame>300)
		{
			this.setState(0);
		}
	}

	void FixedUpdate()
	{
		if(flashFrame>0)
			updateFlash();

		pos=this.transform.position;
		// euler is read from the transform only during a state's first two frames.
		if(stateFrame<=2)
		{
			euler=this.transform.eulerAngles;
		}

		stateFrame++;

		// Every 120 frames after spawning, an AI enemy whose owner is absent or destroyed is taken
		// over by the local player's id.
		if(isAI && (Common.FrameCount()-spawnFrame)%120==0)
		{
			GameObj owner=null;
			if(ownerID!=null)
			{
				owner=(GameObj)MapManager.objectMap[ownerID];
			}

			if(!owner)
				ownerID=Common.getMyPlayerID();
		}

		if(stateFrame>0)
		{
			// This range covers all type ids above; S_DIE is checked only for states outside it.
			if(state>=ENEMYPLANE1 && state<=ENEMYPLANE1+1999)
			{
				doAI();
			}
			else if(state==S_DIE)
			{
				doDie();
			}
		}

		// History shifts after dispatch, so during doAI or doDie oldPos still holds the previous
		// tick's position.
		oldPos2=oldPos;
		oldPos=pos;
	}
}
