/*
 * Orients a wind meter every physics step while the HUD is active. A yrotation instance tilts by
 * the camera's y value, which is clamped to at least 20. An xrotation instance tints its button
 * and turns by the camera x plus the wind direction.
 */
using UnityEngine;

public class Windmeter : MonoBehaviour {

    public bool xrotation;
    public bool yrotation;

    public UIButton windmeter;

    public static Color windcolor;
    public static float winddirection;
    public static bool windmeterenabled;

    public void Start()
    {
        // Visibility is set only here, so a later change to the static flag does not show or hide
        // an existing instance.
        gameObject.SetActive(windmeterenabled);
    }

    void FixedUpdate()
    {
        if (GameDataManager.HUDActive)
        {
           

            if (yrotation)
            {
                float adjustment = ManualCameraZoom.y;

                // For example, a y of 5 becomes 20, giving a -20 degree tilt.
                if(adjustment < 20)
                {
                    adjustment = 20;
                }

                transform.rotation = Quaternion.Euler(-adjustment, 0, 0);
            }
            if (xrotation)
            {
                windmeter.Color = windcolor;

                // For example, a camera x of 30 and a wind direction of 45 give a yaw of -75
                // degrees.
                transform.localRotation = Quaternion.Euler(0,  -ManualCameraZoom.x-winddirection, 0);
            }
        }
    }
}
