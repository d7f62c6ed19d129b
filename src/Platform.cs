/*
 * A pooled level segment that shows its left and right halves according to a side setting, builds
 * its crafted parts and monoliths when it is created, and hands them back to the pool when it is
 * deleted. OnPlatformCreated asks each active crafter to build and recompute its jump bounds,
 * then, in play mode only, takes monoliths from the shared pool and places them at the marker
 * transforms. OnDeletePlatform undoes that work, so the two calls are meant to come in pairs. The
 * crafters' jump bounds back both GetNearestPoints and CheckBounds. Mirroring flips the world x of
 * the listed parts, so a second flip restores the layout.
 */
using UnityEngine;
using System.Collections.Generic;

public class Platform : PoolableObject
{
	[System.Serializable]
	public class PlatformMainConfig
	{
		public float forwardDistance;

		public PlatformSides usedSides;
	}

	public string poolKey{ get; set; }

	[SerializeField]
	private List<Transform> mirrorParts;

	[SerializeField]
	private List<Transform> monolithsPosition;

    /// <summary>
    /// Membership is checked by reference against monolithsPosition in OnPlatformCreated, so an
    /// entry here only matters if the same Transform is also in that list.
    /// </summary>
    [SerializeField]
    private List<Transform> monolithsWithHidenParts;

	[SerializeField]
	private List<PlatformCrafter> crafters;

	[SerializeField]
	private List<Transform> bonusPoints;

	public List<Transform> BonusPoints
	{
		get
		{
			return bonusPoints;
		}
	}

	[SerializeField]
	protected GameObject leftPlatform;
	[SerializeField]
	protected GameObject rightPlatform;

    [SerializeField]
    private PlatformMainConfig mainConfig;

	public PlatformMainConfig MainConfig
	{
		get
		{
			return mainConfig;
		}
	}

    protected PlatformSides mainSide;

	public List<PlatformCrafter> Crafters
	{
		get
		{
			return crafters;
		}
	}

	/// <summary>
	/// Random is resolved when it is set: the stored side becomes Left or Right, so the getter
	/// never returns Random. A value matched by no branch leaves both halves as they were.
	/// </summary>
	public virtual PlatformSides MainSide
	{
		get
		{
			return mainSide;
		}
		set
		{
			mainSide = value;

			if(mainSide == PlatformSides.None)
			{
				SetActivePlatforms(false, false);
			}
			else if(mainSide == PlatformSides.Both)
			{
				SetActivePlatforms(true, true);
			}
			else if(mainSide == PlatformSides.Left)
			{
				SetActivePlatforms(true, false);
			}
			else if(mainSide == PlatformSides.Right)
			{
				SetActivePlatforms(false, true);
			}
			else if(mainSide == PlatformSides.Random)
			{
				// The values 0 to 49 give true, so a roll of 37 stores Right, hides the left half
				// and shows the right.
				bool randomBool = Random.Range(0, 100) < 50;

				mainSide = randomBool ? PlatformSides.Right : PlatformSides.Left;

				SetActivePlatforms(!randomBool, randomBool);
			}
		}
	}

    private PoolManager cachedPool;
	
    /// <summary>
    /// The pool singleton is looked up on first use and then cached.
    /// </summary>
    protected PoolManager CachedPool
	{
		get
		{
			if (cachedPool == null)
				cachedPool = MonoBehaviourSingleton<PoolManager>.Instance;
			
			return cachedPool;
		}
	}

    /// <summary>
    /// generatedMonoliths holds every monolith taken from the pool, and hidenPartsMonoliths holds
    /// only those whose objects were hidden, so OnDeletePlatform can restore both groups.
    /// </summary>
    protected List<MonolithPoolHelper> generatedMonoliths = new List<MonolithPoolHelper>();
    private List<MonolithPoolHelper> hidenPartsMonoliths = new List<MonolithPoolHelper>();

    public bool isMirrored { get; set; }

	void OnDrawGizmos()
	{
		Gizmos.DrawWireCube(CachedTransform.position, new Vector3(8f, 4f, mainConfig.forwardDistance));

		for (int i = 0; i < bonusPoints.Count; i++)
		{
			Gizmos.DrawWireSphere(bonusPoints[i].position, 1f);
		}
	}
		
	public void ShadowsOn(bool on)
	{
		for (int i = 0; i < crafters.Count; i++)
		{
			PlatformCrafter item = crafters[i];
			item.TurnOnShadows(on);
		}
	}

    /// <summary>
    /// Takes the closest point on each active crafter's jump bound to pos and keeps only points
    /// whose z is ahead of the character's central point. Returns an empty list when none qualify.
    /// </summary>
    public List<Vector3> GetNearestPoints(Vector3 pos)
	{
		List<Vector3> nearest = new List<Vector3>();

		Vector3 characterCentres = MonoBehaviourSingleton<Character>.Instance.Mesh.CentralPoint.CachedTransform.position;

		for (int i = 0; i < crafters.Count; i++)
		{
			if (crafters[i].isActiveAndEnabled)
			{
				Vector3 p = crafters[i].JumpBound.ClosestPoint(pos);

				if (p.z > characterCentres.z)
					nearest.Add(p);
			}
		}

		return nearest;
	}

	/// <summary>
	/// Returns true as soon as pos lies inside the jump bound of any active crafter. Null entries
	/// are skipped.
	/// </summary>
	public bool CheckBounds(Vector3 pos)
	{
		for (int i = 0; i < crafters.Count; i++)
		{
			if (crafters[i] != null)
            {
				if (crafters[i].isActiveAndEnabled && crafters[i].JumpBound.Contains(pos))
                {
                    return true;
                }
            }
		}

		return false;
	}

	public virtual void OnPlatformCreated()
    {
		for (int i = 0; i < crafters.Count; i++)
		{
			if (crafters[i].isActiveAndEnabled)
			{
				crafters[i].CreatePlatformWithSize(false);
				crafters[i].RecalculateBoundsWithNewPosition();
			}
		}

        // Both lists are cleared before the play-mode check, so a call in the editor leaves no
        // stale monolith references.
        hidenPartsMonoliths.Clear();
		generatedMonoliths.Clear();

		if (!Application.isPlaying)
			return;

        MonolithPoolHelper link = CachedPool.MonolithLink;
          
		for (int i = 0; i < monolithsPosition.Count; i++)
		{
			Transform pos = monolithsPosition[i];

			// Each monolith is parented to the marker's parent at the marker's local position, so
			// it moves with the platform.
			MonolithPoolHelper monolith = CachedPool.GetObjectFromPool(link.name, link) as MonolithPoolHelper;
			monolith.CachedTransform.parent = pos.parent;
			monolith.CachedTransform.localPosition = pos.localPosition;

			// Lights start in the off state, and OnDeletePlatform switches them back on as the
			// monoliths go back to the pool.
			monolith.LightOn.gameObject.SetActive(false);
			monolith.LightOff.gameObject.SetActive(true);

            if (monolithsWithHidenParts.Contains(pos))
            {
                monolith.MoveDownAndLevitate();
                hidenPartsMonoliths.Add(monolith);
                monolith.ShowHideObjects(false);
            }
            else
            {
                monolith.MoveMonolithDown(true, true);
            }

            generatedMonoliths.Add(monolith);
		}
	}

	public virtual void OnMirrorPlatform()
	{
		isMirrored = true;

		// This negates world-space x, so parts are mirrored about world x = 0, not about the
		// platform's own origin.
		for (int i = 0; i < mirrorParts.Count; i++)
		{
			Vector3 v = mirrorParts[i].position;
			v.x = -v.x;
			mirrorParts[i].position = v;
		}
	}

    public void OnUnMirrorPlatform()
    {
        isMirrored = false;

        for (int i = 0; i < mirrorParts.Count; i++)
        {
            Vector3 v = mirrorParts[i].position;
            v.x = -v.x;
            mirrorParts[i].position = v;
        }
    }

	public virtual void OnDeletePlatform()
    {
		for (int i = 0; i < crafters.Count; i++)
		{
			crafters[i].MovePartsToPool();
		}

        // Hidden objects are shown again before their monoliths return to the pool, so a monolith
        // reused elsewhere starts visible.
        for (int i = 0; i < hidenPartsMonoliths.Count; i++)
        {
            hidenPartsMonoliths[i].ShowHideObjects(true);
        }

        hidenPartsMonoliths.Clear();

        MonolithPoolHelper link = CachedPool.MonolithLink;

		for (int i = 0; i < generatedMonoliths.Count; i++)
		{
			MonolithPoolHelper monolith = generatedMonoliths[i];
            CachedPool.MoveObjectToPool(link.name, monolith);
            monolith.LightOn.gameObject.SetActive(true);
            monolith.LightOff.gameObject.SetActive(false);
        }

        generatedMonoliths.Clear();
	}

	public virtual void NextPlatformTweens()
	{
	}

	public virtual void LandedOnTweens()
	{
	}

	/// <summary>
	/// A missing half is skipped, so a platform may define only one side.
	/// </summary>
	private void SetActivePlatforms(bool left, bool right)
	{
		if (leftPlatform != null)
			leftPlatform.SetActive(left);

		if (rightPlatform != null)
			rightPlatform.SetActive(right);
	}
}
