/*
 * Keyboard test driver for the main camera's CameraScissorRect: key 1 turns the mask on over the
 * centred half-screen rectangle, key 2 turns it off and stores the same rectangle, and R calls the
 * obsolete reset method.
 */
using UnityEngine;

public class CameraScissorRectTest : MonoBehaviour
{
    private CameraScissorRect scissorRect;

    void Start()
    {
        // Camera.main finds the camera tagged MainCamera, so the component must sit on that
        // camera.
        scissorRect = Camera.main.GetComponent<CameraScissorRect>();
        if (scissorRect == null)
        {
            Debug.LogError("CameraScissorRect component not found on main camera!");
            return;
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            scissorRect.EnableMask = true;
            scissorRect.MaskRect = new Rect(0.25f, 0.25f, 0.5f, 0.5f);
            Debug.Log("Set to keep original size mode");
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            // Disabling first means the MaskRect setter only stores the rectangle, because
            // UpdateMask returns while the mask is off.
            scissorRect.EnableMask = false;
            scissorRect.MaskRect = new Rect(0.25f, 0.25f, 0.5f, 0.5f);
            Debug.Log("Set to fill screen mode");
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            // 按R键重置
            scissorRect.ResetScissorRect();
            Debug.Log("Reset scissor rect");
        }
    }
}
