/*
 * Pulls nearby path corners horizontally toward this object's position, by a fraction chosen on
 * each call.
 */
using UnityEngine;

public class PathInfluencer : MonoBehaviour
{
    public float range;
    public float pullStr;
    public float minPull;
    public bool drawRange;
    private float rangeMag;
    
    void Awake()
    {
        rangeMag = range * range;
    }

    public bool isInRange(Vector3 other)
    {
        return rangeMag > Vector3.SqrMagnitude(transform.position - other);
    }

    public Vector3 movePoint(Vector3 other, float randomNumber)
    {
        Vector3 dir = transform.position - other;
        // The point moves by minPull plus (pullStr - minPull) times randomNumber of the offset;
        // e.g. minPull 0.5, pullStr 1 and randomNumber 0.5 move it 75% of the way, with its height
        // kept.
        dir = dir * (pullStr-minPull)*randomNumber + dir * minPull;
        dir.y = 0;
        return dir + other;
    }

    void OnDrawGizmos()
    {
        if (drawRange)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, range);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, range * Mathf.Abs(pullStr));
        }
    }
}
