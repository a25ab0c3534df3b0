/*
 * Animates a pooled visual effect. Start sets default motion, spin, growth and fade, then
 * overrides them by the object's name. FixedUpdate applies these values each tick and writes alpha
 * into every sprite and mesh material found on the first tick. The effect removes itself through
 * MapManager once alpha reaches 0.01 or, when endFrame is set, after that frame.
 */
using ArabicSupport;
using Rewired;
using P31RestKit;
using UnityEngine;

public class FX : GameObj 
{
	MeshRenderer[] meshRender;
	SpriteRenderer spriteRender;

	public bool isAttachCamera=false;
	
	public void Start()
	{
		isRecyclable=true;

		base.Start();
		pos=transform.position;

		// With alpha 0.5 fading 0.01 per tick, an unmodified effect disappears after about 49
		// ticks while its scale compounds by 1% each tick.
		fadeSpeed=-0.01f;
		alpha=0.5f;
		velDamp=new Vector3(1,1,1);

		spin=new Vector3(0,0,10);
		grow=new Vector3(1.01f,1.01f,1.01f);

		if(name=="fxregen")
		{
			alpha=0.9f;
			spin=Vector3.zero;
			vel.y=0.1f;
			vel.x=-0.1f;
			fadeSpeed=-0.02f;

			// Attached effects also drift by MapManager.scrollVel each tick, on top of vel.
			isAttachCamera=true;
		}

		if(name=="fxsmokeorange")
		{
			fadeSpeed=-0.02f;
			grow=new Vector3(1.02f,1.02f,1.02f);
			vel.x=-0.7f;
			velDamp=Vector3.one*0.8f;
		}

		if(name=="fxsmoke" || name=="fxsmokepurple")
		{
			alpha=1.0f;
			grow=Vector3.one*1.05f;
			fadeSpeed=-0.06f;
		}

		if(name=="fxballhit")
		{
			grav=Vector3.zero;
		}

		if(name=="charbuffyheart")
		{
			this.transform.LookAt(MyCamera.getInstance().transform.position);
			spin=Vector3.zero;
			vel.y=0.1f;
			vel.x=-0.1f;
			fadeSpeed=-0.02f;
		}

		if(name=="charspongebobballfx")
		{
			spin=Vector3.zero;
			fadeSpeed=-0.02f;
		}

		if(name=="charhangersonicfx")
		{
			fadeSpeed=-0.01f;
			spin=new Vector3(0,0,0);
			vel=transform.forward*0.1f;
			velDamp=new Vector3(0.98f,0.98f,0.98f);
			grow=new Vector3(1.03f,1.03f,1.03f);
		}

		if(name=="fxringred")
		{
			fadeSpeed=-0.02f;
			spin=new Vector3(0,10,0);
			grow=new Vector3(1.02f,1.02f,1.02f);
		}
		if(name=="fxringyellow" || name=="fxringblue")
		{
			fadeSpeed=-0.05f;
			spin=new Vector3(0,30,0);
			grow=new Vector3(1.04f,1.04f,1.04f);
		}
		if(name=="trail")
		{
			teamID=-1;

			spin=Vector3.zero;
			grow=new Vector3(1.002f,1.002f,1.002f);

			initFlash();
			// Trails also end 300 frames after start, whatever their alpha.
			endFrame=Common.FrameCount()+300;
		}

		if(name=="charangelicaflame")
		{
			fadeSpeed=-0.06f;
			// Starting above 1 with a 0.06 fade, the flame lasts about 19 ticks.
			alpha=1.1f;

			vel=transform.forward*0.3f;
			grav.y=0.004f;
			velDamp.x=0.7f;
			velDamp.z=0.7f;

			this.transform.LookAt(MyCamera.getInstance().transform.position);

			spin=new Vector3(0,0,20);
			grow=new Vector3(1.07f,1.07f,1.07f);

			//random rotation and position
			pos.x+=-0.2f+Common.Rnd(0.4f);
			pos.y+=-0.2f+Common.Rnd(0.4f);

			euler=transform.eulerAngles;
			euler.z=Common.Rnd(360);
			transform.eulerAngles=euler;

			float scale=1+Common.Rnd(0.5f);
			transform.localScale=new Vector3(scale,scale,scale);
		}
	}

	public void FixedUpdate()
	{
		stateFrame++;

		// Renderers are looked up once, on the first tick.
		if(stateFrame==1)
		{
			spriteRender=this.GetComponentInChildren<SpriteRenderer>();
			meshRender=this.GetComponentsInChildren<MeshRenderer>();
		}

		if(isAttachCamera==true)
			pos+=MapManager.scrollVel;

		transform.eulerAngles+=spin;
		transform.localScale=new Vector3(transform.localScale.x*grow.x,transform.localScale.y*grow.y,transform.localScale.z*grow.z);
		alpha+=fadeSpeed;

		// Position moves by the velocity from before this tick's gravity and damping.
		pos+=vel;
		vel+=grav;
		vel.x*=velDamp.x;
		vel.y*=velDamp.y;
		vel.z*=velDamp.z;

		transform.position=pos;

		if(spriteRender!=null)
		{
			Color c=spriteRender.material.color;
			Color c2=new Color(c.r,c.g,c.b,alpha);
			spriteRender.material.color=c2;
		}
		for(int i=0;i<meshRender.Length;i++)
		{
			Color c=meshRender[i].material.color;
			Color c2=new Color(c.r,c.g,c.b,alpha);
			meshRender[i].material.color=c2;
		}

		if(alpha<=0.01f)
		{
			MapManager.removeObject(this);
		}

		if(endFrame>0)
		{
			if(Common.FrameCount()>endFrame)
			{
				MapManager.removeObject(this);
			}
		}
	}
}
