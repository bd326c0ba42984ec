/*
 * Ctrl+L starts a coroutine that writes binary profiler logs in 300-frame files, Profiler0.log,
 * Profiler1.log and so on, restarting the numbering at 0 on each press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;
using System.Runtime.CompilerServices;

public class ProfilerDataLogger : MonoBehaviour
{
    private int fileIndex;
    void Update()
    {

        if(Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.L))
        {
            // Stops any running logger first, so only one loop advances the file index.
            StopAllCoroutines();
            fileIndex = 0;
            StartCoroutine(DataLogger());
        }
       
    }

    IEnumerator DataLogger()
    {

        while(true)
        {

            string filepath = "Assets/Data/Profiler" + fileIndex + ".log";
            Profiler.logFile = filepath;
            Profiler.enableBinaryLog = true;
            Profiler.enabled = true;
            for (int i = 0; i < 300; i++)
            {
                yield return new WaitForEndOfFrame();
                // Logging is switched back on if something turned it off mid-file.
                if (!Profiler.enabled)
                {
                    Profiler.enabled = true;
                }
            }

            fileIndex++;
        }
    }

}
