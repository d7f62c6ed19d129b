/*
 * A platform whose floor pieces drop away as the character approaches. CreateFromPool picks one
 * random set and gives each piece a random trigger distance. Once the character's jelly collider
 * enters the trigger, Update checks every piece each frame. A piece falls when its z minus its
 * distance drops below the character's z: it and its crafter are hidden and shards burst at its
 * place. ReturnToPool shows the hidden pieces again.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformDropingFloor : Platform
{

	[System.Serializable]
	public class PlatformSets
	{
		public List<Vector2> range;
		public List<PlatformCrafter> crafterPart;
		public List<GameObject> set;
	}

	[SerializeField]
	private PhysicalShards shardsLink;

	[SerializeField]
	private List<PlatformSets> sets;

	[SerializeField]
	private BoxCollider trigger;

	List<GameObject> currentSet;
	List<float> ranges = new List<float>();
	List<PlatformCrafter> parts;

	bool isPlatformActivated;

	/// <summary>
	/// Records the pieces that have already dropped, so each piece breaks only once per activation.
	/// </summary>
	List<GameObject> activated = new List<GameObject>();

	void Update()
	{
		if(isPlatformActivated)
		{
			for(int i = 0; i < currentSet.Count; i++)
			{
				ActivatePlatform(currentSet[i], ranges[i], parts[i]);
			}
		}
	}

	void OnEnable()
	{
		JellyMeshReferencePoint.OnJellyTriggerEnter += JellyMeshReferencePoint_OnJellyTriggerEnter;
	}

	void OnDisable()
	{
		JellyMeshReferencePoint.OnJellyTriggerEnter -= JellyMeshReferencePoint_OnJellyTriggerEnter;
	}

	public override void CreateFromPool()
	{
		base.CreateFromPool();

		PlatformSets item = sets[Random.Range(0, sets.Count)];
		currentSet = item.set;
		ranges.Clear();
		for (int i = 0; i < currentSet.Count; i++)
		{
			// Example: x = 2 and y = 5 give (int)3 * 2 = 6. Random.Range returns an integer from 0
			// to 5; halving it and adding 2 gives 2 to 4.5 in steps of 0.5.
			float val = Random.Range( 0, (int)(item.range[i].y - item.range[i].x) * 2) * 0.5f + item.range[i].x;

			ranges.Add(val);
		}
		parts = item.crafterPart;

		trigger.enabled = true;
	}

	public override void ReturnToPool()
	{
		base.ReturnToPool();

		isPlatformActivated = false;
		for (int i = 0; i < currentSet.Count; i++)
		{
			if (!currentSet[i].activeInHierarchy)
			{
				currentSet[i].SetActive(true);
				parts[i].gameObject.SetActive(true);
			}
		}

		activated.Clear();
	}

	private void JellyMeshReferencePoint_OnJellyTriggerEnter(JellyMesh.JellyCollider obj)
	{
		if(trigger == obj.Collider)
		{
			isPlatformActivated = true;
			// The trigger is disabled so activation happens once, until CreateFromPool enables it
			// again.
			trigger.enabled = false;
		}
	}

	private void ActivatePlatform(GameObject obj, float range, PlatformCrafter part)
	{
		if (!activated.Contains(obj))
		{
			if (obj.transform.position.z - range < MonoBehaviourSingleton<Character>.Instance.Mesh.CachedTransform.position.z)
			{
				obj.SetActive(false);
				part.gameObject.SetActive(false);
				
				activated.Add(obj);

				PhysicalShards shards = MonoBehaviourSingleton<PoolManager>.Instance.GetObjectFromPool(PhysicalShards.SHARDS_KEY, shardsLink) as PhysicalShards;
				shards.CachedTransform.position = obj.transform.position;
				// Shards face 0 or 180 degrees around y, chosen at random.
				shards.CachedTransform.localRotation = Quaternion.Euler(Vector3.up * (Random.Range(0, 100) < 50 ? 0 : 180));
				shards.BlowShards(false);
			}
		}
	}
}
