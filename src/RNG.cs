/*
 * Integer Random.Range(1, 101) yields 1 to 100, so a chance of 30 succeeds on 30 of the 100
 * values.
 */
using UnityEngine;

public class RNG : MonoBehaviour {

    public static bool PercentChanceRoll(int percentChance)
    {
        return Random.Range(1, 101) <= percentChance;
    }
}
