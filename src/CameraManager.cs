/*
 * Keeps the camera at the offset it had from the jelly's central point in Start, which needs
 * Character's mesh to be set. Each Update, while CameraUpdating is true, the camera follows the
 * jelly in z. It follows in x only while a game is started, and y is never changed.
 */
using UnityEngine;

/// <summary>
/// Moves the camera along with the jelly, keeping the offset it starts with.
/// </summary>
public class CameraManager : MonoBehaviourSingleton<CameraManager>
{
    [SerializeField]
    private Transform cameraTransform;

    private Vector3 startPosition;
    private Vector3 offset;

    public bool CameraUpdating { get; set; }

    private void Awake()
    {
        MonoBehaviourSingleton<CameraManager>.Instance = this;
        CameraUpdating = true;
    }

    private void Start()
    {
        startPosition = cameraTransform.position;
        offset = startPosition - MonoBehaviourSingleton<Character>.Instance.Mesh.CentralPoint.CachedTransform.position;
    }

    private void Update()
    {
        if (CameraUpdating)
        {
            Vector3 target = MonoBehaviourSingleton<Character>.Instance.Mesh.CentralPoint.CachedTransform.position + offset;
            Vector3 pos = cameraTransform.position;
            // Outside a game the camera holds its start x, so it does not swing sideways as the
            // jelly is reset.
            pos.x = GameManager.IsGameStarted ? target.x : startPosition.x;
            pos.z = target.z;
            cameraTransform.position = pos;
        }
    }
}
