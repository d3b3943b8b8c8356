/*
 * Each frame, turns the character to face left or right from horizontal input and passes the
 * input's magnitude to the animator.
 */
using UnityEngine;

public class CharacterMotion : MonoBehaviour
{
    Animator animator;
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        var move = Input.GetAxis("Horizontal");

        var angles = transform.localEulerAngles;
        // Zero input leaves the facing unchanged.
        if (move < 0)
        {
            angles.y = 180;
        }
        else if (move > 0)
        {
            angles.y = 0;
        }
        transform.localRotation = Quaternion.Euler(angles);

        animator.SetFloat("Forward", Mathf.Abs(move));
    }
}
