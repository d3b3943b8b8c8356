using System.Collections.Generic;
using UnityEngine;

public static class LineSmoother
{
    /// <summary>
    /// Returns the line resampled along a Catmull-Rom curve through its points, with about
    /// segmentSize between new points; the first and last points are kept.
    /// </summary>
    public static Vector3[] SmoothLine(Vector3[] inputPoints, float segmentSize)
    {
        if (inputPoints.Length < 2)
        {
            return inputPoints;
        }

        List<Vector3> smoothedPoints = new List<Vector3>();
        for (int i = 0; i < inputPoints.Length - 1; i++)
        {
            Vector3 p0 = inputPoints[Mathf.Max(i - 1, 0)];
            Vector3 p1 = inputPoints[i];
            Vector3 p2 = inputPoints[i + 1];
            Vector3 p3 = inputPoints[Mathf.Min(i + 2, inputPoints.Length - 1)];

            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector3.Distance(p1, p2) / segmentSize));
            for (int j = 0; j < steps; j++)
            {
                float t = (float)j / steps;
                smoothedPoints.Add(0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (t * t) + (3f * p1 - p0 - 3f * p2 + p3) * (t * t * t)));
            }
        }
        smoothedPoints.Add(inputPoints[inputPoints.Length - 1]);

        return smoothedPoints.ToArray();
    }
}
