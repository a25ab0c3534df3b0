using UnityEngine;
using UnityEngine.EventSystems;

// The scene the Unity editor would hold: the camera, the GameUI object and every prefab it refers to.
public static class Scene {
	public static GameUI Build () {
		GameObject cam = new GameObject("Main Camera");
		cam.AddComponent<MyCamera>();
		new GameObject("EventSystem").AddComponent<EventSystem>();

		// Built inactive and switched on at the end, so Awake sees the prefab fields filled in.
		GameObject obj = new GameObject("GameUI");
		obj.SetActive(false);
		obj.AddComponent<AudioSource>();
		obj.AddComponent<AudioSource>();
		obj.AddComponent<Common>();
		obj.AddComponent<PhotonView>();
		MapManager map = obj.AddComponent<MapManager>();
		obj.AddComponent<PhotonMenu>();
		GameUI ui = obj.AddComponent<GameUI>();
		foreach (string sprite in new string[] { "btnyellowsquare", "btnbeige", "btnorangesquare", "btnredsquare", "flags/ts2badge_2x" }) {
			Resources.Register(sprite, new Sprite() { name = sprite });
		}
		Prefabs.Build(map);
		Stages.Build();
		Screens.Build(ui);
		obj.SetActive(true);
		return ui;
	}
}
