using UnityEngine;

public class OIS2Controller : MonoBehaviour
{
    private OIS2Listener ois2Listener;

    // Start is called before the first frame update
    void Start()
    {
        ois2Listener = GetComponent<OIS2Listener>();
        // Only events whose location address contains this string, and not as the start of a longer
        // street number, are kept.
        ois2Listener.updateCoursesInBuilding("Sample Street 2");
    }
}
