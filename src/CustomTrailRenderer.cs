/*
 * Draws a trail behind its own transform with a world-space LineRenderer. UpdatePositions,
 * scheduled by InvokeRepeating, appends points once the object has moved far enough, optionally
 * filling the gap with evenly spaced or curved points and smoothing the line; AddPoint and
 * TruncatePositions keep spacing and length in bounds. StopTrail turns on decay and dissolve,
 * which Update applies each frame until the trail empties or fully dissolves and the object
 * destroys itself.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomTrailRenderer : MonoBehaviour
{
    public float smootherVertexSpacing=0.1f;
    public bool HDMode;
    public bool cornerSmoothing;
    public bool lineSmoothing;
    public bool isEnabled=true;
	public int decaySpeed=1;
    public float dissolveSpeed=1;
	[Space(10)]
    public bool willDestroySelf;
	public bool isVerticalMask;

	[Space(10)]
    public float minimumDistIncrement=0.02f;
    public float vertexSpacing=0.1f;
    public int maxPositions=10;
    [Space(10)]
    public bool limitTrailLength;
	[Space(10)]
    public Transform rotationOrigin;
	private bool isDissolve;
	private bool isDecay;

    public Transform objToFollow;
    private LineRenderer lineRenderer;
    private Vector3 lastPosition;
    private MaterialPropertyBlock _propBlock;
    private float t;

    void Awake()
    {
        // The trail follows this object's own transform; any value set on objToFollow beforehand
        // is overwritten here.
        objToFollow = transform;
        lineRenderer = GetComponent<LineRenderer>();
        lineRenderer.useWorldSpace = true;
        Reset();

        InvokeRepeating(nameof(UpdatePositions), 0.0f, 0.000015f);
    }

	//assign block here to avoid game object cloning other blocks
	void OnEnable()
	{
		if(_propBlock==null)
		{
			_propBlock = new MaterialPropertyBlock();
		}
	}

    public void StartTrail(Transform rotationOriginParam=null)
    {
        if(rotationOriginParam)
        {
            isVerticalMask=true;
            rotationOrigin=rotationOriginParam;
        }

		Reset();
        isEnabled=true;
    }

    public void StopTrail()
    {		
		isDecay=true;
		isDissolve=true;
        isEnabled=false;

        willDestroySelf=true;
    }

    private void Reset()
    {		
        lineRenderer.positionCount = 0;
        AddPoint(objToFollow.position);
        lastPosition = objToFollow.position;        
    }

    private void AddPoint(Vector3 newPoint)     
    {
        // A point within half of vertexSpacing of the last point is skipped; at spacing 0.1 that
        // is 0.05.
        if(lineRenderer.positionCount > 0 && Vector3.Distance(lineRenderer.GetPosition(lineRenderer.positionCount - 1), newPoint) <= vertexSpacing / 2f)
            return; 

		lineRenderer.positionCount++;
        lineRenderer.SetPosition(lineRenderer.positionCount - 1, newPoint);        

        if (limitTrailLength && lineRenderer.positionCount > maxPositions)
        {
            TruncatePositions(maxPositions);
        }
    }

    private void TruncatePositions(int newLength)
    {	
        if(newLength<0)
        {
            return;
        }

        Vector3[] savedArr = new Vector3[newLength];

        // Keeps the newest newLength points: with 12 points and newLength 10, indices 2 to 11
        // remain and the two oldest are dropped.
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
        
        Vector3 curPos = objToFollow.position;
        float currentDist = Vector3.Distance(curPos, lastPosition);

        // Moves of minimumDistIncrement or less are ignored and lastPosition stays put, so small
        // steps add up until they pass the threshold.
        if(currentDist > minimumDistIncrement)
        {
			if(_propBlock!=null && isVerticalMask)
			{
				lineRenderer.GetPropertyBlock(_propBlock);
				
				if(CCWDirectionCheck(curPos,lastPosition))
				{
					_propBlock.SetFloat("_VerticalMaskMagnitude",1);
				}
				else
				{
					_propBlock.SetFloat("_VerticalMaskMagnitude",0);			
				}
				
				lineRenderer.SetPropertyBlock(_propBlock);
			}

			if(HDMode)
			{
				// Points are spaced vertexSpacing apart from lastPosition toward curPos, and
				// curPos itself is not added: a 0.35 move at spacing 0.1 adds points at 0, 0.1,
				// 0.2 and 0.3.
				for(float i=0; i<currentDist;i+=vertexSpacing)
				{
					Vector3 direction = (curPos - lastPosition).normalized;
					Vector3 addPoint = lastPosition+direction*i;

					if(cornerSmoothing)
					{
						// For moves with more vertical change than vertexSpacing, each point is
						// pushed sideways by a sine bump that is zero at the segment start and
						// peaks mid-segment at 3% of its length, on a side chosen by turn
						// direction.
						if(Mathf.Abs(curPos.y-lastPosition.y)>vertexSpacing)
						{				
							float ccwMag=1;
							if(CCWDirectionCheck(curPos,lastPosition))
							{
								ccwMag=-1;
							}

							Vector3 curveOffsetDir = Quaternion.Euler(0,0,90*ccwMag)*direction;
							addPoint+=Mathf.Sin(i/currentDist*Mathf.PI)*curveOffsetDir*currentDist*0.03f;
						}
					}

					AddPoint(addPoint);
				}		
			}
			else
			{
				AddPoint(curPos); 
			}

			if(lineSmoothing)
			{
				Vector3[] positions=new Vector3[lineRenderer.positionCount];
				lineRenderer.GetPositions(positions);
				positions=LineSmoother.SmoothLine(positions, smootherVertexSpacing);
				lineRenderer.positionCount=positions.Length;
				lineRenderer.SetPositions(positions);
			}

			lastPosition = curPos;
        }
    }

	bool CCWDirectionCheck(Vector3 currentPos, Vector3 lastPos)
	{
		if(rotationOrigin)
		{
			lastPos-=rotationOrigin.position;
			currentPos-=rotationOrigin.position;
		}

		// Sign of the 2D cross product of lastPos and currentPos: true when currentPos lies
		// counterclockwise of lastPos around rotationOrigin, or around the world origin when none
		// is set.
		if(currentPos.y*lastPos.x>currentPos.x*lastPos.y)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	void Update()
	{
		if(willDestroySelf && lineRenderer.positionCount==0)
		{
			Destroy(gameObject);
		}

		if(isDecay && lineRenderer.positionCount>0)
		{
            // Each step drops the oldest point, so up to decaySpeed points vanish per frame; once
            // the count reaches zero, TruncatePositions gets -1 and returns at once.
            for(int i=0;i<decaySpeed;i++)
            {
                TruncatePositions(lineRenderer.positionCount-1);
            }
		}

		if(isDissolve && lineRenderer.positionCount>0)
		{
			lineRenderer.GetPropertyBlock(_propBlock);
			// t rises by dissolveSpeed per second, so the dissolve value falls from 1 to 0 in
			// 1/dissolveSpeed seconds, e.g. 0.5 s at speed 2.
			_propBlock.SetFloat("_DissolveMagnitude", Mathf.Lerp(1, 0, t));
			lineRenderer.SetPropertyBlock(_propBlock);			
            t+=(dissolveSpeed*Time.deltaTime);
			
			if(t>1 && willDestroySelf)
			{
				Destroy(gameObject);
			}
		}	

		if(!isEnabled && lineRenderer.positionCount==0)
        {
            Destroy(gameObject);
        }
	}
}
