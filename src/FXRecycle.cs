/*
 * Plays a pooled animated effect from its start and returns it to MapManager after duration
 * frames.
 */
using System;
using ArabicSupport;
using Rewired;
using P31RestKit;
using UnityEngine;

public class FXRecycle : GameObj
{
	public int duration=30;

	public void Start()
	{
		// Drops everything from the first '(' on, such as Unity's clone suffix, so the name
		// matches the animation state.
		name=name.Split('(')[0];
		spawnFrame=Common.FrameCount();

		//restart the anim
		GetComponent<Animator>().Play(name,-1,0);
	}

	public void Update()
	{
		if(Common.FrameCount()>spawnFrame+duration)
		{
			MapManager.removeObject(this);
		}
	}
}
