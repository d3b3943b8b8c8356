using UnityEngine;

[CreateAssetMenu(menuName = "Experience Curve")]
public class Experience : ScriptableObject
{
    public float levelCap;

    public int xpMultiplier;

    public AnimationCurve experienceCurve;

    /// <summary>
    /// Returns the integer value required to level up from your input level
    /// </summary>
    public int GetExperienceRequired(float level)
    {
        // Level is clamped into 0..levelCap and normalised, so the curve is read on 0..1; a
        // levelCap of 0 divides by zero.
        level = Mathf.Clamp(level, 0, levelCap);
        // Example: curve value 0.5 with xpMultiplier 1000 needs 500 experience.
        return Mathf.RoundToInt(experienceCurve.Evaluate(level / levelCap) * xpMultiplier);
    }
}
