/*
 * Splits the screen at start: the second camera draws a 350 pixel strip on the left and the main
 * camera the rest, and ToggleCamera switches the disabled second camera back on.
 */
using UnityEngine;

public class DevideCam : MonoBehaviour {

    public Camera m_SecondCamera;
    Camera m_FirstCamera;

    void Start() {

        m_SecondCamera.gameObject.SetActive (true);
        m_SecondCamera.enabled = false;
        m_SecondCamera.pixelRect = new Rect(0, 0, 350, Screen.height);

        m_FirstCamera = Camera.main;
        m_FirstCamera.pixelRect = new Rect (350, 0, Screen.width - 350, Screen.height);

        ToggleCamera (m_SecondCamera, m_FirstCamera);

    }

    void ToggleCamera(Camera cameraToggle, Camera cameraOutput) {

        cameraToggle.enabled = !cameraToggle.enabled;

    }
}
