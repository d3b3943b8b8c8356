/*
 * Runs random-number experiments from the inspector. SeedingExperiment compares a fresh
 * Guid-seeded System.Random for each run against one shared instance. TestInt and TestFloat log
 * how often UnityEngine.Random lands on each value from 0 to 3. The public min and max fields set
 * the ranges, and results go only to the log.
 */
using UnityEngine;
using System.Linq;

public class RNGTest : MonoBehaviour
{
    public int count;
    public int minI;
    public int maxI;
    public float minF;
    public float maxF;

    private int[] testI;
    private float[] testF;

    void Start()
    {

    }

    public void SeedingExperiment()
    {
        double testCNT = 0;
        double testDNS = 0;

        // Treats one hit as expected per maxI draws, so a maxI of 100 prints 1%.
        Debug.Log("Odds: " + 100f / maxI + "% chance");

        float successCNT = 0;
        float successDNS = 0;

        var spraySeed = new System.Random();

        for (int trial = 0; trial < 500 ; trial++)
        {
            var resultsCNT = new System.Collections.Generic.List<int>();
            var sumCNT = 0;

            for (int i = 0; i < 1000; i++)
            {
                int result = SeedTestInt(null);
                if (result != 0)
                {
                    sumCNT++;
                    resultsCNT.Add(result);
                }
            }

            // Averages only the runs that hit, and Average throws if all 1000 runs missed. The
            // value is overwritten each trial, so the logs show the last trial's averages.
            testCNT = resultsCNT.Average();
            resultsCNT.Clear();

            var sumDNS = 0;
            for (int i = 0; i < 1000; i++)
            {
                int result = SeedTestInt(spraySeed);
                if (result != 0)
                {
                    sumDNS++;
                    resultsCNT.Add(result);
                }
            }

            testDNS = resultsCNT.Average();

            // A trial counts for the fresh-seed side only if it had strictly more hits, so ties go
            // to the shared instance.
            if (sumCNT > sumDNS) successCNT++;
            else successDNS++;
        }

        Debug.Log("Reseeding is better " + successCNT + " times. Average attempts: " + testCNT);
        Debug.Log("NOT reseeding is better " + successDNS + " times. Average attempts: " + testDNS);
        Debug.Log("NOT reseeding is better " + (successDNS / (successCNT+successDNS)) * 100 + "% of the time.");
    }

    public int SeedTestInt(System.Random r_  = null)
    {
        System.Random seed;
        if (r_ != null)
        {
            seed = r_;
        }
        else
        {
            seed = new System.Random(System.Guid.NewGuid().GetHashCode());
        }

        // Next excludes maxI, so 25 can come up only if minI is at most 25 and maxI is above 25.
        int randNum = seed.Next(this.minI, this.maxI);
        int count = 1;
        while (randNum != 25)
        {
            // Returns the number of draws needed to get 25, or 0 once more than 1500 draws have
            // missed.
            if (count > 1500) return 0;


            randNum = seed.Next(this.minI, this.maxI);
            count++;
        }

        return count;
    }

    public void TestInt()
    {
        this.testI = new int[4];

        for (int i = 0; i < this.count; ++i)
        {
            // Integer Range excludes maxI. Values outside 0 to 3 are drawn but not counted.
            switch (Random.Range(minI, maxI))
            {
                case 0 : this.testI[0]++; break;
                case 1 : this.testI[1]++; break;
                case 2 : this.testI[2]++; break;
                case 3 : this.testI[3]++; break;
            }
        }

        Debug.LogFormat("RNG Int Test distribution: {0} {1} {2} {3}", 
            (float)testI[0]/count, (float)testI[1]/count, (float)testI[2]/count, (float)testI[3]/count);
    }

    public void TestFloat()
    {
        this.testF = new float[4];

        for (int i = 0; i < this.count; ++i)
        {
            // The float bounds are truncated to int, so this is the same integer draw as TestInt.
            switch (Random.Range((int)this.minF, (int)this.maxF))
            {
                case 0: this.testF[0]++; break;
                case 1: this.testF[1]++; break;
                case 2: this.testF[2]++; break;
                case 3: this.testF[3]++; break;
            }
        }

        Debug.LogFormat("RNG Float Test distribution: {0} {1} {2} {3}",
            testF[0] / count, testF[1] / count, testF[2] / count, testF[3] / count);
    }


}
