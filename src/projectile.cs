/*
 * Projectile skill that, on its animation event, starts a coroutine on the user that spawns
 * projectiles with sequentialDelay between them and gives each a velocity and a shared instance
 * ID. Each direction comes from one source: the user's facing or first marker plus a random angle,
 * the launch point's rotation, or a ballistic arc from SolveBallisticArc aimed at the target cell
 * or, for cascades, at successive cells. With bEnableActionsWhenDestroyed, each projectile is
 * recorded and the coroutine waits until the user's record for this skill is empty before
 * re-enabling actions.
 */
using System.Collections;
using UnityEngine;

[CreateAssetMenu(menuName = "Skills/Projectile")]
public class Projectile : Skill
{
    [Header("Projectile")]
    public int projectileCount = 1;
    public float sequentialDelay;
    public float upperProjectileSpeed = 20.0f;
    public float lowerProjectileSpeed = 20.0f;
    public bool bEnableActionsWhenDestroyed = false;

    [Header("Projectile Behaviour")]
    public bool bRangeCheck = true;

    [Header("Only One Can Be Enabled")]
    public bool isArcTrajectory;

    public float groundOffset;

    [Space(10)]
    public bool bUseProjectileLocationRotation;

    [Header("Shooting Angles")]
    public float angleOffset;
    public float upperAngle;
    public float lowerAngle;

    public bool isProjectileStick;
    public bool isMarkerProjectile;
    public bool isPiercing;

    [Tooltip("Disables normal floor effect spawning")]
    public bool bCreateFloorEffectOnGroundHit = false;

    [Space(5)] 
    public AudioClip travelSound;
    public GameObject destroyedObject;

    //called in response to an animation event
    override public void AnimationTrigger(UserController userController)
    {
        userController.UpdateSkillUse(skillID, cooldown);
        // Runs the coroutine on the user because a ScriptableObject cannot start coroutines
        // itself.
        userController.StartCoroutine(SpawnProjectile(userController));
    }

    IEnumerator SpawnProjectile(UserController userController)
    {
        //intiial forward direction and spawn position
        Transform projSpawnLocation = userController.projectileLaunchPosition;

        Vector3 forward = new Vector3(userController.GetForwardSign(), 0, 0);
        if (isMarkerProjectile)
        {
            if (userController.markerQueue.Count > 0)
            {
                // Marker projectiles face left or right toward the front marker in the queue by
                // the sign of the x gap, e.g. marker at x=2 and user at x=5 gives -1.
                forward = new Vector3(Mathf.Sign(userController.markerQueue.Peek().transform.position.x - userController.transform.position.x), 0, 0);
            }
        }

        // One ID is shared by every projectile from this trigger.
        System.Guid projectileSkillInstanceID = System.Guid.NewGuid();

        int calculatedProjectileCount = projectileCount;
        if (isArcTrajectory && isCascade)
        {
            // Cascading arcs fire one projectile per cell of range instead of projectileCount.
            calculatedProjectileCount = range;
        }

        for (int i = 0; i < calculatedProjectileCount; i++)
        {
            float speed = Random.Range(lowerProjectileSpeed, upperProjectileSpeed);

            GameObject newProjectile = Instantiate(skillObject, projSpawnLocation.position, Quaternion.identity); //instantiate projectile object
            newProjectile.GetComponent<AudioSource>().clip = travelSound;
            newProjectile.GetComponent<AudioSource>().Play();

            float angle = 0;
            //set angle and direction
            if (!isMarkerProjectile || userController.markerQueue.Count == 0)
            {
                // Marker shots with a queued marker keep angle 0 and fly straight along forward.
                angle = Random.Range(upperAngle, lowerAngle) + angleOffset;
            }

            // Scaling by forward.x mirrors the angle when facing left, e.g. 30 degrees with
            // forward (-1,0,0) rotates by -30 and gives (-0.87,0.5), still tilted upward.
            Vector3 direction = Quaternion.Euler(0f, 0f, angle * forward.x) * forward;

            //remove angle if set to face forward
            Rigidbody2D rb2D = newProjectile.GetComponent<Rigidbody2D>();

            if (bUseProjectileLocationRotation)
            {
                // Overrides both the angle and the arc; the projectile spawned with identity
                // rotation, so its right axis is world right before rotation.
                direction = projSpawnLocation.rotation * newProjectile.transform.right;
            }
            else if (isArcTrajectory)
            {
                //pass gravity scale adjustments into calculations
                float gravityScale = 1.0f;
                if (rb2D)
                {
                    gravityScale = rb2D.gravityScale;
                }

                //calculates a ballistic arc to target regardless of unreachability. creates problems with certain values when the desired target should be reachable, but that's your fault
                Vector3 arcTarget = (isCascade ? GridSystem.manager.GetCellFromIndex(((i+1) * (int)forward.x) + userController.CellIndex) : userController.targetCell).transform.position + new Vector3(0,GridSystem.groundHeight + groundOffset,0);
                // Gravity magnitude 9.81 times the rigidbody's gravity scale, so the solved arc
                // matches how strongly the projectile falls.
                if (SolveBallisticArc(projSpawnLocation.position, speed, arcTarget, 9.81f * gravityScale, out Vector3 s0, out Vector3 s1) > 0)
                {
                    // If only one solution exists, s1 stays zero and the single arc s0 is used.
                    direction = s1 == Vector3.zero ? s0 : s1; //return s1 as the higher arc
                }
                else
                {
                    // With no solution the direction keeps the angled value computed above.
                    Debug.LogError("ERROR: Ballistic Arc solution not found");
                }
            }

            //apply force
            rb2D.velocity = direction.normalized * speed;

            //run initialization on new projectile
            newProjectile.GetComponent<DamageController>().Initialize(userController, this, userController.CurrentCell, projectileSkillInstanceID);

            // Recorded so the final wait can tell when every projectile is gone.
            if (bEnableActionsWhenDestroyed)
            {
                userController.AddActiveObjectRecord(skillID, newProjectile);
            }

            // The delay also follows the last projectile, so the final wait starts sequentialDelay
            // after it.
            yield return new WaitForSeconds(sequentialDelay);
        }

        if (bEnableActionsWhenDestroyed)
        {
            //wait until the projectile has been destroyed before enabling player actions
            yield return new WaitUntil(() => userController.userActiveSkillObjectDictionary[skillID].Count == 0);
            userController.WaitAndEnableActions(false);
        }
    }

    /// <summary>
    /// Solves tan(angle) = (v² ± sqrt(v⁴ − g(gx² + 2yv²))) / (gx), where x is the horizontal
    /// distance in the XZ plane and y the height gap. It returns 0 when the value under the root is
    /// negative, otherwise 1 or 2. s0 holds the lower arc and s1 the higher one, both velocity
    /// vectors of length proj_speed.
    /// </summary>
    public static int SolveBallisticArc(Vector3 proj_pos, float proj_speed, Vector3 target, float gravity, out Vector3 s0, out Vector3 s1)
    {
        s0 = Vector3.zero; // Solution #1
        s1 = Vector3.zero; // Solution #2

        Vector3 diff = target - proj_pos;
        Vector3 diffXZ = new Vector3(diff.x, 0f, diff.z);

        float groundDist = diffXZ.magnitude;

        float speed2 = proj_speed * proj_speed;
        float speed4 = proj_speed * proj_speed * proj_speed * proj_speed;
        float y = diff.y;
        float x = groundDist;
        float gx = gravity * x;

        float root = speed4 - gravity * ( gravity * x * x + 2 * y * speed2 );

        // No solution
        if ( root < 0 )
        {
            return 0;
        }

        root = Mathf.Sqrt( root );

        float angle1 = Mathf.Atan2( speed2 - root, gx );
        float angle2 = Mathf.Atan2( speed2 + root, gx );

        // The two angles match only when the root is zero, e.g. v=10, g=10, x=10, y=0 gives root 0
        // and a single 45 degree arc.
        int numSolutions = angle1 != angle2 ? 2 : 1;

        Vector3 groundDir = diffXZ.normalized;
        s0 = groundDir * Mathf.Cos( angle1 ) * proj_speed + Vector3.up * Mathf.Sin( angle1 ) * proj_speed;
        if ( numSolutions > 1 )
        {
            s1 = groundDir * Mathf.Cos( angle2 ) * proj_speed + Vector3.up * Mathf.Sin( angle2 ) * proj_speed;
        }

        return numSolutions;
    }
}
