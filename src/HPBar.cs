using UnityEngine;

/// <summary>
/// Health bar under a craft: follows its target, scales the fill child to hp/maxHP and goes away
/// with the target.
/// </summary>
public class HPBar : MonoBehaviour {
	public GameObj targetObj;
	private Transform fill;

	void Start () {
		fill = transform.Find("fill");
	}

	void Update () {
		if (!targetObj || !targetObj.gameObject.activeInHierarchy) {
			Destroy(gameObject);
			return;
		}
		// Sits a little under the craft, further down on larger camera bounds.
		float scale = MapManager.camScale > 0 ? MapManager.camScale : 1f;
		transform.position = targetObj.transform.position + Vector3.down * 2f * scale;
		float ratio = targetObj.maxHP > 0 ? Mathf.Clamp01(targetObj.hp / targetObj.maxHP) : 0f;
		Vector3 s = fill.localScale;
		s.x = ratio;
		fill.localScale = s;
	}
}
