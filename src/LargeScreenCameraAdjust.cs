using UnityEngine;

public class LargeScreenCameraAdjust : MonoBehaviour {

    public float iPadFieldOfView;

    #region MonoBehaviour Methods
    private void Awake() {
    #if UNITY_ANDROID
        if (Screen.height > 1080) {
            float scale = (float)Screen.height / 1080.0f;
            camera.fieldOfView = iPadFieldOfView * scale;
        }
    #endif
    }
    #endregion
}
