using System.Collections;
using UnityEngine;

public class DoorOpen : MonoBehaviour
{
    Animator anim;

    public bool opened;

    public float currentOpenTime;
    public float doorOpenedAt;
    public float openTime = 3f;
    // Start is called before the first frame update
    void Start()
    {
        anim = gameObject.GetComponent<Animator>();
    }

    public void openTheDoor()
    {
        // Every call extends the open time, even while the door is already open; only the first
        // call starts the closing coroutine.
        currentOpenTime = Time.time;

        if (!opened)
        {
            doorOpenedAt = Time.time;
            anim.ResetTrigger("Close");
            anim.SetTrigger("Open");
            StartCoroutine(tryToCloseTheDoor());
            opened = true;
        }
    }

    public void closeTheDoor()
    {
        anim.ResetTrigger("Open");
        anim.SetTrigger("Close");
        opened = false;
    }

    private IEnumerator tryToCloseTheDoor()
    {
        // Keeps waiting until openTime seconds have passed since the last openTheDoor call. Each
        // wait is the time still to go, e.g. 1 second elapsed of 3 gives a 2 second wait.
        while(Time.time - currentOpenTime < openTime)
        {
            yield return new WaitForSeconds(openTime - (Time.time - currentOpenTime));
        }

       closeTheDoor();
    }
}
