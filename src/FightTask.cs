/*
 * Quest task asset describing a fight as rounds, each round listing opponents that are either a
 * given prefab or of random type, plus a long description.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Questing/Fight Task")]
public class FightTask : Task
{
    [Header("Fight Task")]
    [TextArea(5,40)]
    public string fightTaskDescription;

    public enum OpponentType { PREFAB = 0, RANDOM, NUM_OPPONENTTYPE }
    [System.Serializable]
    public class OpponentData
    {
        public OpponentType opponentType;
        public GameObject opponentPrefab;
    }
    [System.Serializable]
    public class RoundData
    {
        public OpponentData[] opponentData;
    }
    public RoundData[] rounds;



}
