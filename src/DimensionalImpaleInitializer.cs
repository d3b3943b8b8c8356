/*
 * Spawns portalCount portal projectiles as children of this object, one every 0.1 to 0.15 s. Each
 * is placed at a random offset around a point 5 units above the object and turned to face away
 * from that point. After one more second it re-enables the user's actions and clears the damage
 * controller's waiting flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DimensionalImpaleInitializer : SkillSecondaryInitializerBase {
    [SerializeField] private int portalCount = 5;
    
    public GameObject dimensionalImpalePrefab;

    public override void InitializeSkillSecondary() {
        StartCoroutine(StartSpawningPortals());
        this.GetComponent<DamageController>().isWaitingForSkill = true;
    }

    private IEnumerator StartSpawningPortals() {

        for (int i = 0; i < portalCount; i++) {
            GameObject dimensionalImpaleProjectile = Instantiate(dimensionalImpalePrefab, this.gameObject.transform);
            // The loop index is passed on so each portal's sprite mask can differ.
            dimensionalImpaleProjectile.GetComponent<DimensionalImpaleController>().InitializeSpriteMask(i);
            // The offset is x 1 to 2.2 and y -1 to 2.5 around the raised point.
            Vector3 offset = new Vector3(Random.Range(1f, 2.2f), Random.Range(-1f, 2.5f), 0f);
            Vector3 verticalOffset = new Vector3(0f, 5f, 0f);
            dimensionalImpaleProjectile.transform.localPosition = verticalOffset + offset; 
            // Points each portal's right axis from the raised centre out toward the portal.
            dimensionalImpaleProjectile.transform.right
                = (dimensionalImpaleProjectile.transform.position - (transform.position + verticalOffset)).normalized;
            yield return new WaitForSeconds(Random.Range(0.1f, 0.15f));
        }

        yield return new WaitForSeconds(1f);

        this.GetComponent<DamageController>().userController.WaitAndEnableActions(false);
        this.GetComponent<DamageController>().isWaitingForSkill = false;
    }
}
