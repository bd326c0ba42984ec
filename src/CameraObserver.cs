/*
 * Subscribes to the "camera" topic of the scene's AsyncClient and logs each received message with
 * a fixed prefix.
 */
using UnityEngine;

class CameraObserver : IObserver
{
    private CameraManager _parent;

    private CameraSwitchScreen _cameraSwitch;

    public CameraObserver(CameraManager parent) {
        _parent = parent;
        // Needs an AsyncClient in the scene when constructed.
        UnityEngine.Object.FindObjectOfType<AsyncClient>().Subject.Attach("camera", this);
        
        _cameraSwitch = UnityEngine.Object.FindObjectOfType<CameraSwitchScreen>();
    }

    public void Notify(string message)
    {
        Debug.Log("IObserver Test" + message);
    }
}
