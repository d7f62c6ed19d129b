/*
 * Forwards every physics collision on its object to the character singleton, passing itself (which
 * exposes the owning platform and its transform) and the configured deadCollision flag.
 */
using UnityEngine;

public class PlatformPhysicListener : MonoBehaviour
{
	[SerializeField]
	private Platform platformListener;

	/// <summary>
	/// Passed unchanged to Character.OnCollision with each collision.
	/// </summary>
	[SerializeField]
	private bool deadCollision;

	private Character cachedCharacter;

	private Character CachedCharacter
	{
		get
		{
			if (cachedCharacter == null)
				cachedCharacter = MonoBehaviourSingleton<Character>.Instance;
		
			return cachedCharacter;
		}
	}

	public Platform PlatformListener
	{
		get
		{
			return platformListener;
		}
	}

	private Transform cachedTransform;
	public Transform CachedTransform
	{
		get
		{
			if (cachedTransform == null)
				cachedTransform = transform;
		
			return cachedTransform;
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		CachedCharacter.OnCollision(this, deadCollision);
	}
}
