/*
 * Lets the pointer select a settings group: while its collider is enabled, hovering calls the
 * settings manager's SelectGroup with this object's val. The collider is off after Awake until
 * EnableCollider turns it on.
 */
using UnityEngine;

public class SettingHeaderCollider : SPBehavior 
{
	public SettingsManager settingsManager;
	Collider2D collider;
	public int val;

	void Awake()
	{
		collider = GetComponent<Collider2D>();
		collider.enabled = false;
	}

	void OnMouseEnter()
	{
		settingsManager.SelectGroup(val);
	}

	public void EnableCollider()
	{
		collider.enabled = true;
	}

	public void DisableCollider()
	{
		collider.enabled = false;
	}
}
