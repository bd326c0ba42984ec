using UnityEngine;

/// <summary>
/// While enabled (someone sits on the seat), now and then sets the "Emote" trigger on the seat's Animator.
/// </summary>
public class ChanceToEmote : MonoBehaviour
{
    public float chancePerSecond = 0.05f;
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (Random.Range(0f, 1f) < chancePerSecond * Time.deltaTime)
        {
            anim.SetTrigger("Emote");
        }
    }
}
