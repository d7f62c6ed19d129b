// Stand-in for the JellyMesh soft-body asset (Mudloop): reference points with rigidbodies that the mesh follows; no soft-body physics.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A jelly body: reference points under a separate PointParent; the mesh follows the central point.</summary>
public class JellyMesh : MonoBehaviour
{
    /// <summary>One reference point: a GameObject with a Rigidbody and a JellyMeshReferencePoint.</summary>
    public class ReferencePoint
    {
        public ReferencePoint(GameObject gameObject)
        {
            GameObject = gameObject;
            Body3D = gameObject.GetComponent<Rigidbody>();
            CachedTransform = gameObject.transform;
        }

        public GameObject GameObject { get; private set; }

        public Rigidbody Body3D { get; private set; }

        public Transform CachedTransform { get; private set; }

        public Transform transform => CachedTransform;
    }

    /// <summary>The collider a reference point has entered.</summary>
    public class JellyCollider
    {
        public JellyCollider(Collider collider)
        {
            Collider = collider;
        }

        public Collider Collider { get; private set; }
    }

    public List<ReferencePoint> ReferencePoints { get; private set; }

    public ReferencePoint CentralPoint => ReferencePoints[0];

    public Transform PointParent { get; private set; }

    public Transform CachedTransform { get; private set; }

    public MeshRenderer CachedRenderer { get; private set; }

    private void Awake()
    {
        CachedTransform = transform;
        CachedRenderer = GetComponent<MeshRenderer>();
        if (CachedRenderer == null)
        {
            CachedRenderer = gameObject.AddComponent<MeshRenderer>();
        }
        PointParent = new GameObject(name + " points").transform;
        PointParent.position = CachedTransform.position;
        ReferencePoints = new List<ReferencePoint>();
        foreach (Vector3 offset in new[] { Vector3.zero, Vector3.right, Vector3.left, Vector3.forward, Vector3.back })
        {
            GameObject point = new GameObject("ReferencePoint" + ReferencePoints.Count);
            point.transform.SetParent(PointParent, false);
            point.transform.localPosition = offset * 0.3f;
            point.AddComponent<Rigidbody>();
            point.AddComponent<JellyMeshReferencePoint>();
            ReferencePoints.Add(new ReferencePoint(point));
        }
    }

    private void Update()
    {
        CachedTransform.position = CentralPoint.CachedTransform.position;
    }

    /// <summary>Moves all points so the central one is at pos (the others keep their offsets), and the mesh with them.</summary>
    public void SetPosition(Vector3 pos, bool resetVelocity = false)
    {
        Vector3 delta = pos - CentralPoint.CachedTransform.position;
        foreach (ReferencePoint point in ReferencePoints)
        {
            point.CachedTransform.position += delta;
            if (resetVelocity)
            {
                point.Body3D.velocity = Vector3.zero;
            }
        }
        CachedTransform.position = pos;
    }

    /// <summary>Sets isKinematic on all points, or on the central one only.</summary>
    public void SetKinematic(bool kinematic, bool centralPointOnly = false)
    {
        foreach (ReferencePoint point in ReferencePoints)
        {
            if (!centralPointOnly || point == CentralPoint)
            {
                point.Body3D.isKinematic = kinematic;
            }
        }
    }
}
