/*
 * Draws an animated wave with a LineRenderer, one point per world unit between the start and end
 * transforms. Each Update while enabled, UpdatePositions trims or grows the points to that count,
 * recomputes every height from sine terms that scroll over time, and turns start to face end.
 * Decay then removes one point per frame, and the object is destroyed when none remain and
 * willDestroySelf is set.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class WaveRenderer : MonoBehaviour
{
    [System.Serializable]
    public struct WaveParam
    {
        public float frequency;
        public float amplitude;
    }

    [Header("Wave Settings")]
    public Transform start;
    public Transform end;
    [Space(10)]
    public bool polygonalCurve=false;
    public float polygonSideCount=3;
    public float waveAmplitudeMultiplier=1;
    [Space(10)]
    public float waveSpeed;
    public List<WaveParam> waveParams;
    
    int distance;

    public bool isDecay=true;

    [Space(10)]
    public bool willDestroySelf;
    public bool isEnabled;
    public bool isVerticalMask;
    
    public int maxPositions = 10;
    [Space(10)]
    public bool limitTrailLength;

    private Transform objToFollow;
    public LineRenderer lineRenderer;
    private Vector3 lastPosition;
    private MaterialPropertyBlock _propBlock;

    void Awake()
    {
        objToFollow = transform;
        lineRenderer = GetComponent<LineRenderer>();
        Reset();
    }

    private void Reset()
    {		
        lineRenderer.positionCount = 0;
    }

    private void AddPoint(Vector3 newPoint)     
    {
		lineRenderer.positionCount++;
        lineRenderer.SetPosition(lineRenderer.positionCount - 1, newPoint);        

        if (limitTrailLength && lineRenderer.positionCount > maxPositions)
        {
            TruncatePositions(maxPositions);
        }
    }

    private void TruncatePositions(int newLength)
    {	
        Vector3[] savedArr = new Vector3[newLength];

        int baseIndex = lineRenderer.positionCount - newLength;
        for(int i = 0; i < newLength; i++)
        {
            savedArr[i] = lineRenderer.GetPosition(i + baseIndex);
        }

        lineRenderer.positionCount = newLength;
        lineRenderer.SetPositions(savedArr);
    }

    public void UpdatePositions()
    {
        if(!isEnabled)
        {
            return;
        }

        // The distance plus one, cut to an integer and at least 1: a distance of 4.6 gives 5
        // points, at x 0 through 4.
        distance = (int)Mathf.Max(1, Vector3.Distance(start.position,end.position)+1);
        if(distance < lineRenderer.positionCount)
        {
            TruncatePositions(distance);
        }
        
        // offset grows with time inside the sine terms, making the wave travel; its direction
        // follows the sign of waveSpeed.
        float offset = Time.time * -1 * waveSpeed;
        for(int i = 0; i < distance; i++)
        {
            // waveX runs from 0 up to but not including 1, so in the plain case the base sine
            // covers one period less one step across the line.
            float waveX = (float)i / distance;
            float waveY = 1;
            
            for(int j = 0; j < waveParams.Count; j++)
            {
                // Each wave param adds one sine term, scaled by its amplitude, to a base of 1.
                waveY += Mathf.Sin(waveX * 2 * Mathf.PI * waveParams[j].frequency + offset) * waveParams[j].amplitude;
            }
            
            // Missing points are appended as placeholders and set just below, so the list grows
            // one point per index as needed.
            if(i > lineRenderer.positionCount - 1)
            {
                AddPoint(Vector3.zero);
            }

            if(polygonalCurve)
            {
                float n = polygonSideCount;
                // The factor swings between 1 and 1/cos(pi/n) with n/2 periods across the line,
                // giving a faceted shape; with 3 sides it ranges from 1 to 2. Only the base sine
                // uses offset here, and waveY is not applied.
                float normalizationCoefficient = 1/Mathf.Cos(2/n * Mathf.Asin(Mathf.Sin(n/2 * waveX * 2 * Mathf.PI)));
                lineRenderer.SetPosition(i, new Vector3(i, Mathf.Sin(waveX * 2 * Mathf.PI + offset) * normalizationCoefficient * waveAmplitudeMultiplier, 0));
            }
            else
            {
                lineRenderer.SetPosition(i, new Vector3(i, Mathf.Sin(waveX * 2 * Mathf.PI) * waveY * waveAmplitudeMultiplier, 0));
            }            
        }
        
        // Atan2 of the start-to-end vector sets start's z rotation: an end equally far up and to
        // the right gives 45 degrees.
        start.rotation = Quaternion.Euler(new Vector3(0, 0, Mathf.Atan2(end.position.y - start.position.y, end.position.x - start.position.x) * Mathf.Rad2Deg));
    }

	void Update()
	{
        if(isEnabled)
        {
            UpdatePositions();
        }

		if(willDestroySelf && lineRenderer.positionCount==0)
		{
			Destroy(gameObject);
		}

		if(isDecay && lineRenderer.positionCount>0)
		{
            // While enabled, the point removed here is rebuilt by the next UpdatePositions, so the
            // wave only shrinks to nothing once isEnabled is false.
            TruncatePositions(lineRenderer.positionCount-1);
		}
	}
}
