/*
 * Draws a screen-space health bar from the UnitStats hit points, which are copied every frame, as
 * a foreground texture over a skinned background box.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
	public GUISkin skin;
	public Rect screenRect = new Rect(10, 30, 200, 20);
	private float health;
	private float maxHealth;
	private UnitStats unitStats;
	
	
	void Start()
	{
		this.unitStats = this.gameObject.GetComponent<UnitStats>();
	}

	void Update()
	{
		this.health = this.unitStats.hitPoints;
		this.maxHealth = this.unitStats.maxHitPoints;
	}

	void OnGUI()
	{
		GUI.skin = this.skin;
		Rect r = this.screenRect;
		GUI.Box(r, GUIContent.none, this.skin.GetStyle("HealthBarBackground"));
		// The clamp keeps the fill between empty and full; for example, 30 of 40 hit points gives
		// 150 of 200 pixels.
		r.width *= Mathf.Clamp01(health / this.maxHealth);
		r.y += 1;
		r.height -= 2;
		Texture tex = this.skin.GetStyle("HealthBarForeground").normal.background;
		GUI.DrawTextureWithTexCoords(r, tex, new Rect(0, 0, r.width / tex.width, 1));
	}

}
