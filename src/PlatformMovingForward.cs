/*
 * Platform whose right piece slides along local z to the z of moveToPosition once the character's
 * collider enters the trigger, optionally looping back and forth. CreateFromPool picks the tween
 * duration, from distance or at random, and re-arms the trigger. Crafter bounds are recalculated
 * on every tween update so that collisions follow the moving piece. ReturnToPool puts the piece
 * back at the z recorded in Awake, and OnDeletePlatform cancels its tweens.
 */
using UnityEngine;
using System;

public class PlatformMovingForward : Platform
{
    [Serializable]
    public class PlatformMovingForwardConfig
    {
        public bool pingPong;
        public float minTime = 1f;
        public float maxTime = 1f;
        public bool useCalculatedTime = true;
        public LeanTweenType easeType = LeanTweenType.easeInOutBack;
    }

    [SerializeField]
    private PlatformMovingForwardConfig config;

    [SerializeField]
    private Transform moveToPosition;
    [SerializeField]
    private BoxCollider trigger;
    [SerializeField]
    private AudioSource soundSource;

    private PlatformPhysicListener rightListener;
    public PlatformPhysicListener RightListener
    {
        get
        {
            if (rightListener == null)
            {
                rightListener = rightPlatform.GetComponent<PlatformPhysicListener>();
            }
            return rightListener;
        }
    }

    private float tweenTime;

    private float defaultZPos;

    void Awake()
    {
        // Recorded once, when the object is first created, so that every return to the pool
        // restores the same starting z.
        defaultZPos = rightPlatform.transform.localPosition.z;
    }

    void OnEnable()
    {
        JellyMeshReferencePoint.OnJellyTriggerEnter += JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    void OnDisable()
    {
        JellyMeshReferencePoint.OnJellyTriggerEnter -= JellyMeshReferencePoint_OnJellyTriggerEnter;
    }

    void JellyMeshReferencePoint_OnJellyTriggerEnter(JellyMesh.JellyCollider obj)
    {
        if (trigger == obj.Collider)
        {
            // Disabling the trigger makes the move start only once per spawn.
            trigger.enabled = false;
            SoundManager.Instance.PlaySound(soundSource, "pmMove");
            LTDescr ltD = LeanTween.moveLocalZ(rightPlatform, moveToPosition.localPosition.z, tweenTime).setOnUpdate(UpdateZ);
            ltD.setOnComplete(() =>
                {
                    SoundManager.Instance.PlaySound(soundSource, "pmMoveStop");
                });
            if (config.pingPong)
            {
                // With ping-pong the tween keeps looping until OnDeletePlatform cancels it.
                ltD.setLoopPingPong();
            }
        }
    }

    /// <summary>
    /// The tweened value is ignored. The float parameter exists only to match setOnUpdate's
    /// callback.
    /// </summary>
    void UpdateZ(float val)
    {
        for (int i = 0; i < Crafters.Count; i++)
        {
            Crafters[i].RecalculateBoundsWithNewPosition();
        }
    }

    public override void CreateFromPool()
    {
        base.CreateFromPool();
        if (config.useCalculatedTime)
        {
            // Multiplying by 0.0909... is dividing by 11: a world distance of 22 gives a 2 second
            // tween.
            tweenTime = Vector3.Distance(rightPlatform.transform.position, moveToPosition.position) * 0.09090909f;
        }
        else
        {
            // The float form of Random.Range includes both ends. With the default min and max of
            // 1, the time is always 1 second.
            tweenTime = UnityEngine.Random.Range(config.minTime, config.maxTime);
        }
        trigger.enabled = true;
    }

    public override void ReturnToPool()
    {
        base.ReturnToPool();
        Vector3 pos = rightPlatform.transform.localPosition;
        pos.z = defaultZPos;
        rightPlatform.transform.localPosition = pos;
    }

    public override void OnDeletePlatform()
    {
        base.OnDeletePlatform();
        LeanTween.cancel(rightPlatform);
    }
}
