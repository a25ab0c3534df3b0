/*
 * Decides each frame whether an AI enemy fires, using a timing window, a frequency gate and a
 * random roll.
 */
using UnityEngine;

public partial class Enemy : GameObj {

	private bool isAIShoot(float endShootFrame, float interval, float shootPercent){
		if(GameUI.stateFrame < 150){
			return false;
		}
		// Needs a target, stateFrame modulo interval in [shootFrame, endShootFrame), stateFrame
		// modulo aiShootFrequency equal to 1, and Common.Rnd(100, this) below shootPercent.
		if(targetObj && stateFrame % interval >= shootFrame && stateFrame % interval < endShootFrame && stateFrame % GameUI.aiShootFrequency == 1 && Common.Rnd(100, this) < shootPercent ){
			return true;
		}
		return false;
	}
}
