using SimpleJSON;
using UnityEngine;

public class CumulocityManager : MonoBehaviour
{
    // Event Handlers
    private CumulocityObserver listener;
 
 
    // Start is called before the first frame update
    private void Start()
    {
        // Constructing the observer registers it for building messages on the scene's AsyncClient.
        listener = new CumulocityObserver(this);
    }
 
    // Update is called once per frame
    private void Update()
    {
     
     
    }
}
