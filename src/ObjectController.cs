using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plain class; its coroutines must be started by a MonoBehaviour.
/// </summary>
public class ObjectController
{
    // morphs puddles from invisible to visible at certain time
    public IEnumerator makePuddles(List<GameObject> puddles, Animator puddleAnim, int waitSec)
    {
        // After waitSec seconds, each object's own Animator gets "inc". Every listed object must
        // have an Animator with that trigger.
        yield return new WaitForSeconds(waitSec);

        // loop through each puddle
        foreach (GameObject Obj in puddles)
        {
            // get animator component
            puddleAnim = Obj.GetComponent<Animator>();
            // set trigger that indicates animation from invisible to visible
            puddleAnim.SetTrigger("inc");
        }
    }
    // same as before but with snowHills
    public IEnumerator makeSnowHills(List<GameObject> snowHillsObj, Animator snowHillsAnim, int waitSec)
    {
        yield return new WaitForSeconds(waitSec);

        foreach (GameObject Obj in snowHillsObj)
        {
            snowHillsAnim = Obj.GetComponent<Animator>();
            snowHillsAnim.SetTrigger("inc");
        }
    }
    // same as previous but visible to invisible
    public IEnumerator deletePuddles(List<GameObject> puddles, Animator puddleAnim, int waitSec)
    {
        // Sets the "dec" trigger, which runs the visible-to-invisible animation; each puddle needs
        // that trigger.
        yield return new WaitForSeconds(waitSec);

        foreach (GameObject Obj in puddles)
        {
            puddleAnim = Obj.GetComponent<Animator>();
            puddleAnim.SetTrigger("dec");
        }
    }
    // same as previous but visible to invisible
    public IEnumerator deleteSnowHills(List<GameObject> snowHillsObj, Animator snowHillsAnim, int waitSec)
    {
        // Each snow hill also needs an Animator with a "dec" trigger.
        yield return new WaitForSeconds(waitSec);

        foreach (GameObject Obj in snowHillsObj)
        {
            snowHillsAnim = Obj.GetComponent<Animator>();
            snowHillsAnim.SetTrigger("dec");
        }
    }
}
