/*
 * Captures snapshots by rendering the main cameras in turn into temporary render textures, keeping
 * only the newest maxTextures. Snaphot waits 0.13 s before capturing, and GetTexture later renders
 * a GUI camera over a stored snapshot. Textures are released when dropped or when the object is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SnapshotManager : MonoBehaviourSingleton<SnapshotManager>
{
    [SerializeField]
    private List<Camera> mainCameras;
    [SerializeField]
    private Camera additionalGuiCamera;
    [SerializeField]
    private Transform additionalGuiRoot;
    [SerializeField]
    private Vector2 screenshotSize = new Vector2(640, 480);
    [SerializeField]
    private int maxTextures = 3;

    private List<RenderTexture> tempTextures = new List<RenderTexture>();
    private Queue<Camera> camerasQueue = new Queue<Camera>();

    void Awake()
    {
        MonoBehaviourSingleton<SnapshotManager>.Instance = this;


    }

    void Start()
    {
        for (int i = 0; i < mainCameras.Count; i++)
        {
            camerasQueue.Enqueue(mainCameras[i]);
        }
    }

    void Snapshot()
    {
        // Cameras rotate round-robin: each one is enabled only for its render, then sent to the
        // back of the queue.
        Camera c = camerasQueue.Dequeue();
        c.gameObject.SetActive(true);
        RenderTexture temp = GetRenderTextureFromCamera(c, RenderTexture.GetTemporary((int)screenshotSize.x, (int)screenshotSize.y, 24));
        c.gameObject.SetActive(false);
        camerasQueue.Enqueue(c);
        tempTextures.Add(temp);

        // Past maxTextures the oldest is released; with the default of 3, the fourth snapshot
        // drops the first.
        if (tempTextures.Count > maxTextures)
        {
            RemoveSnapshotAtIndex(0);
        }
    }

    void RemoveSnapshotAtIndex(int index)
    {
        RenderTexture.ReleaseTemporary(tempTextures[index]);
        tempTextures.RemoveAt(index);
    }

    IEnumerator TakeSnaphot()
    {
        yield return new WaitForSeconds(0.13f);
        Snapshot();
    }

    RenderTexture GetRenderTextureFromCamera(Camera cam, RenderTexture t)
    {
        // The camera's own target is restored after rendering, so it keeps drawing where it did
        // before.
        RenderTexture active = cam.targetTexture;
        cam.targetTexture = t;
        cam.Render();

        cam.targetTexture = active;

        cam.ResetAspect();
        return t;
    }



    public void Snaphot()
    {
        StartCoroutine("TakeSnaphot");
    }

    public RenderTexture GetTexture(int index)
    {
        // The GUI root is shown only for this render, which draws onto the stored texture itself
        // rather than a copy.
        additionalGuiRoot.gameObject.SetActive(true);

        RenderTexture rt = GetRenderTextureFromCamera(additionalGuiCamera, tempTextures[index]);

        additionalGuiRoot.gameObject.SetActive(false);

        return rt;
    }

    public List<RenderTexture> GetAllTextures()
    {
        return tempTextures;
    }

    void OnDestroy()
    {
        // Releases every temporary texture still held.
        while (tempTextures.Count > 0)
        {
            RemoveSnapshotAtIndex(0);
        }
    }
}
