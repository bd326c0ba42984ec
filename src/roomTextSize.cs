using UnityEngine.UI;
using UnityEngine;

public class roomTextSize : MonoBehaviour
{
    public GameObject subject;
    Text mtext;
    Text mtext2;

    // Use this for initialization
    void Start()
    {
        mtext2 = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the size best fit actually chose for the subject's first Text each frame, so both
        // labels stay the same size.
        mtext = subject.GetComponents<Text>()[0];
        mtext2.fontSize = mtext.cachedTextGenerator.fontSizeUsedForBestFit;
    }
}
