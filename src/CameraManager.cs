/*
 * On Start, creates a CameraObserver that subscribes to camera messages.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private CameraObserver listener;

    private void Start() {
        listener = new CameraObserver(this); 
    }
}
