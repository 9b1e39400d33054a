/*
 * Keeps the camera's post-processing profile matching targetProfile and tracks a parent-local
 * offset in currentPos. Update puts the chosen profile back whenever the behaviour holds a
 * different one. SetPos and LateUpdate share wasMoved: after SetPos, the next LateUpdate only
 * clears the flag, keeping currentPos for that frame.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class PlayerCamera : MonoBehaviour
{
    private void Start()
    {
        this.cam = base.GetComponent<Camera>();
        this.m_postProcessingBehaviour = base.GetComponent<PostProcessingBehaviour>();
        // Changes the default profile asset itself, so every camera using it loses motion blur.
        this.defaultPost.motionBlur.enabled = false;
    }

    private void Update()
    {
        if (this.targetProfile == PlayerCamera.PostProfiles.Default && this.m_postProcessingBehaviour.profile != this.defaultPost)
        {
            this.m_postProcessingBehaviour.profile = this.defaultPost;
        }
        if (this.targetProfile == PlayerCamera.PostProfiles.UI && this.m_postProcessingBehaviour.profile != this.uiPost)
        {
            this.m_postProcessingBehaviour.profile = this.uiPost;
        }
    }

    /// <summary>
    /// Example: SetPos in frame N keeps currentPos through frame N's LateUpdate. From frame N+1 on,
    /// any non-zero localPosition resets currentPos to zero, though the transform itself is not
    /// moved.
    /// </summary>
    public void LateUpdate()
    {
        if (this.wasMoved)
        {
            this.wasMoved = false;
            return;
        }
        if (base.transform.localPosition != Vector3.zero)
        {
            this.currentPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Stores the parent-local equivalent of a world point, so the transform must have a parent.
    /// </summary>
    public void SetPos(Vector3 setPos)
    {
        base.transform.position = setPos;
        this.currentPos = base.transform.parent.InverseTransformPoint(setPos);
        this.wasMoved = true;
    }

    public void SetDefaultPost()
    {
        this.targetProfile = PlayerCamera.PostProfiles.Default;
        this.m_postProcessingBehaviour.profile = this.defaultPost;
    }

    public void SetUIPost()
    {
        this.targetProfile = PlayerCamera.PostProfiles.UI;
        this.m_postProcessingBehaviour.profile = this.uiPost;
    }

    public PlayerCamera.PostProfiles targetProfile;
    [SerializeField]
    private PostProcessingProfile defaultPost;
    [SerializeField]
    private PostProcessingProfile uiPost;
    [SerializeField]
    private PostProcessingProfile waterPost;
    private PostProcessingBehaviour m_postProcessingBehaviour;
    private Transform mainCam;
    public bool wasMoved;
    internal Vector3 currentPos;
    internal Camera cam;

    public enum PostProfiles
    {
        Default,
        UI
    }
}
