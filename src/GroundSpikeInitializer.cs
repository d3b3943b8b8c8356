using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GroundSpikeInitializer : SkillSecondaryInitializerBase {
    public Transform rockTransform;
    public List<ParticleSystem> particleEffects;    // our particle effects of rock are associated with two children gameobjects, rather than one combined game object with both
     
    private float destroyDelay = 1f;
    public override void InitializeSkillSecondary() {
        StartCoroutine(StartRockMovement());
    }

    private IEnumerator StartRockMovement() {
        Vector3 originalPosition = rockTransform.localPosition;
        // The rock rises 3 to 4.4 units at 0.2 to 0.3 units per frame, so it tops out within one
        // step of that height.
        float rockHeight = Random.Range(3.0f, 4.4f); //setting rock height based on range of random values
        float speed = Random.Range(0.2f, 0.3f); //setting speed based on range of random values

        // rises rock out of the ground
        float increment = 0;
        while (increment < rockHeight) {
            rockTransform.localPosition = originalPosition + new Vector3(0, increment, 0); //creates sliding motion of the rock with no friction
            yield return null;
            increment += speed;
        }


        // stops particle effects 
        particleEffects.ForEach(x => x.Stop());

        yield return new WaitForSeconds(destroyDelay);

        // puts rock back into the ground
        increment = 0; 
        while (increment < rockHeight) {
            // Lowering subtracts the growing increment each frame, so the drop speeds up and falls
            // past the rise height.
            rockTransform.localPosition = rockTransform.localPosition - new Vector3(0, increment, 0);
            yield return null;
            increment += 0.01f;
        }
        
        Destroy(gameObject);
    }
}
