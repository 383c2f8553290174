/*
 * UI label that floats over the game view. Awake finds the UILabel and reparents the object beside
 * the NGUI camera, and the Display overloads set position, text, optional color and drift. Update
 * then either follows an attached Actor or drifts along mDirection at mVelocity. The object is
 * removed through AssetsManager after timedLife seconds.
 */
using UnityEngine;

public class FloatingText : MonoBehaviour
{
	public GameObject Background;

	protected Actor mTarget;
	protected UILabel Label;
	protected float mVelocity;
	protected Vector3 mDirection = Vector3.zero;

	public FloatingText ()
	{
	}

	/// <summary>
	/// Moving under the NGUI camera's parent puts the label in UI space, and the scale is reset to
	/// 1 after the move.
	/// </summary>
	void Awake()
	{
		if (Label == null)
		{
			Label = GetComponent<UILabel>();
		}
		transform.parent = Game.NGUICamera.transform.parent;
		transform.transform.localScale = new Vector3(1,1,1);
	}

	public void AttachTarget(Actor target)
	{
		mTarget = target;
	}

	/// <summary>
	/// A target takes priority, and the label tracks a point 1.5 units forward of it. Drift applies
	/// only with no target and non-zero velocity, and it steps by GameScene's TimeDelta.
	/// </summary>
	void Update()
	{
		if (mTarget != null)
		{
			Vector3 screenPos = Camera.main.WorldToScreenPoint(mTarget.transform.position + Vector3.forward * 1.5f);
			transform.position = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
		}
		else if (mVelocity != 0)
		{
			float dt = GameScene.Singleton.TimeDelta;
			transform.position += mDirection * mVelocity * dt;
		}
	}

	/// <summary>
	/// Screen-point overloads set localPosition directly, so the position is in the parent's local
	/// UI space.
	/// </summary>
	public void DisplayTextTagScreenPoint(Vector3 position, string text, float timedLife = 0.5f)
	{
		transform.localPosition = position;
		Label.text = text;
		Destroy(timedLife);
	}
	public void DisplayTextTagScreenPoint(Vector3 position, string text, Color color, float timedLife = 0.5f)
	{
		Label.color = color;
		DisplayTextTagScreenPoint(position, text, timedLife);
	}
	public void DisplayTextTagScreenPoint(Vector3 position, string text, Vector3 direction, float velocity, float timedLife = 0.5f)
	{
		DisplayTextTagScreenPoint(position, text, timedLife);
		mDirection = direction;
		mVelocity = velocity;
	}
	public void DisplayTextTagScreenPoint(Vector3 position, string text, Vector3 direction, float velocity, Color color, float timedLife = 0.5f)
	{
		Label.color = color;
		DisplayTextTagScreenPoint(position, text, direction, velocity, timedLife);
	}
	/// <summary>
	/// Projects through the main camera to screen space, then into NGUI world space at depth 0.
	/// </summary>
	public void DisplayTextTagWorldPoint(Vector3 position, string text, float timedLife = 0.5f)
	{
		Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
		transform.position = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0));
		Label.text = text;
		Destroy(timedLife);
	}
	public void DisplayTextTagWorldPoint(Vector3 position, string text, Color color, float timedLife = 0.5f)
	{
		Label.color = color;
		DisplayTextTagWorldPoint(position, text, timedLife);
	}
	public void DisplayTextTagWorldPoint(Vector3 position, string text, Vector3 direction, float velocity, float timedLife = 0.5f)
	{
		DisplayTextTagWorldPoint(position, text, timedLife);
		mDirection = direction;
		mVelocity = velocity;
	}
	public void DisplayTextTagWorldPoint(Vector3 position, string text, Vector3 direction, float velocity, Color color, float timedLife = 0.5f)
	{
		Label.color = color;
		DisplayTextTagWorldPoint(position, text, direction, velocity, timedLife);
	}

	/// <summary>
	/// A timedLife of zero or less leaves the object alive.
	/// </summary>
	public void Destroy(float timedLife = 0)
	{
		if (timedLife > 0)
		{
			AssetsManager.Singleton.DestroyGameObject(gameObject, AssetsManager.ResType.UIObject, gameObject.name, timedLife);
		}
	}
	
	public void SetText(string text)
	{
		Label.text = text;
	}
	
	public void SetSize(int size)
	{
		Label.fontSize = size;
	}
	
	public void SetColor(Color color)
	{
		Label.color = color;
	}

	public void SetVelocity(float velocity)
	{
		mVelocity = velocity;
	}

	public void ShowBackground(bool b)
	{
		Background.SetActive(b);
	}
}
