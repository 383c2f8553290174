/*
 * Shows a damage number: the label is moved to the screen projection of a world point, prefixed
 * with a minus sign, and queued for removal after delay. Longer overloads chain to shorter ones,
 * setting color first and drift direction and speed after placement.
 */
using UnityEngine;

public class FloatingDamageValue : FloatingText
{
	public FloatingDamageValue ()
	{
	}
    public void DisplayDamageValueTagWorldPoint(Vector3 position, long DamageValue, float delay = 0.3f)
    {
		Vector3 screenPos = Camera.main.WorldToScreenPoint (position);
		transform.position = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
        Label.text = "-" + DamageValue;
        Destroy(delay);
    }
	public void DisplayDamageValueTagWorldPoint(Vector3 position, long DamageValue, Vector3 direction, float velocity, float delay = 0.3f)
	{
		DisplayDamageValueTagWorldPoint (position, DamageValue, delay);
		mDirection = direction;
		mVelocity = velocity;
	}
	public void DisplayDamageValueTagWorldPoint(Vector3 position, long DamageValue, Vector3 direction, float velocity, Color color, float delay = 0.3f )
	{
		Label.color = color;
		DisplayDamageValueTagWorldPoint(position, DamageValue, direction, velocity, delay);
	}
}
