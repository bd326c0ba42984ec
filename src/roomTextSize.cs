using UnityEngine.UI;
using UnityEngine;

public class roomTextSize : MonoBehaviour
{
    public GameObject subject;
    Text subjectText;
    Text label;

    // Use this for initialization
    void Start()
    {
        label = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        // Copies the size best fit actually chose for the subject's first Text each frame, so both
        // labels stay the same size.
        subjectText = subject.GetComponents<Text>()[0];
        label.fontSize = subjectText.cachedTextGenerator.fontSizeUsedForBestFit;
    }
}
