/*
 * Moves a car object along a smooth curve through the positions of Nodes on the level map. In
 * Awake, ProcessPath builds iTween control points and a table of cumulative arc lengths at each
 * node, which turns a distance along the path into a curve percentage. UpdateCurrentPosition
 * places the car at the last cleared level's node and sets the next level's node as the target.
 * After _delayMove seconds, Update drives MoveTo, which lerps the distance toward that target over
 * _duration seconds.
 */
using UnityEngine;

public class LevelSelectionPath : MonoBehaviour 
{
	public GameObject Car;

	/// <summary>
	/// Node index for each level, used to look up that level's distance in m_piecesLengths.
	/// </summary>
	public int[] LevelNode;

	public GameObject[] Nodes;

	public float _targetPos = 0.5f;
	public float _duration = 6f;
	public float _delayMove = 1f;

	private Vector3[] m_processedPath;
	private Vector3[] m_processedPoints;
	/// <summary>
	/// Cumulative path length at each node: entry 0 is 0 and the last entry is the full Length.
	/// </summary>
	private float[] m_piecesLengths;

	private float _currentPosition;
	private float _time;

	private bool _move;

	void Awake()
	{
		ProcessPath();
		UpdateCurrentPosition();
	}

	void Update()
	{
		// The G key starts the move, but only while GameController.Instance.IDKFA is true.
		if( Input.GetKeyDown(KeyCode.G) && GameController.Instance.IDKFA )
		{
			_move = true;
		}

		if(_move)
			MoveTo();
	}

	public float Length
	{	
		get{ return m_piecesLengths[m_piecesLengths.Length-1]; }
	}

	public float GetDistance( int p_index )
	{
		if( p_index < m_piecesLengths.Length )
			return m_piecesLengths[ p_index ];

		return 0.0f;
	}

	public Vector3 GetAtPercent(float percent)
	{
		return iTween.Interp(m_processedPoints, percent);
	}

	public Vector3 GetAtPosition(float position)
	{
		return GetAtPercent( DistanceToPercent(position) );
	}

	/// <summary>
	/// Finds the segment that holds the distance and interpolates inside it, giving each segment an
	/// equal share of the percent. With lengths {0, 4, 10}, position 7 falls in segment 1 at
	/// (7-4)/(10-4) = 0.5, so the result is (1+0.5)/2 = 0.75.
	/// </summary>
	private float DistanceToPercent(float position)
	{
		if( position <= 0.0f )
		{
			return 0.0f;
		}
		if( position >= Length )
		{
			return 1.0f;
		}

		int idx = System.Array.BinarySearch(m_piecesLengths, position);

		if (idx < 0) //if the value was not located in the distances array, the next bigger index is taken
			idx = ~idx;  

		return (idx - 1 + (position - m_piecesLengths[ idx -1 ]) / (m_piecesLengths[idx] - m_piecesLengths[idx - 1])) /
		(m_piecesLengths.Length - 1);
	}

	void ProcessPath()
	{
		m_processedPath = GetPath( );
		m_processedPoints = iTween.PathControlPointGenerator(m_processedPath);

		m_piecesLengths = new float[ m_processedPath.Length ];
		// Each segment is sampled at 20 points, and the summed chord lengths approximate its arc
		// length.
		int subSegments = 20;
		Vector3 interpPos = iTween.Interp(m_processedPoints, 0.0f);

		for( int i = 0; i < m_processedPath.Length - 1; ++i )
        {
            float curDistance = 0;

			// interpPos carries over from one segment to the next, so no stretch of the curve is
			// skipped.
			for( int j = (i == 0? 1 : 0 ); j < subSegments; ++j )
            {
                float time = (i + (float)j / (float)subSegments) / (m_processedPath.Length - 1);

                Vector3 newInterpPos = iTween.Interp(m_processedPoints, time);
				curDistance += Vector3.Distance(interpPos, newInterpPos);
				interpPos = newInterpPos;
            }
			// Stores the segment length, then adds the previous total to make it cumulative.
			m_piecesLengths[ i + 1 ] = curDistance;
            
			m_piecesLengths[ i + 1 ] += m_piecesLengths[ i ];
        }
	}

    Vector3[] GetPath( )
    {
        Vector3[] path = new Vector3[Nodes.Length];
        
        for(int i=0; i<Nodes.Length; i++)
        {
            path[i] = Nodes[i].transform.position;
        }

        return path;
    }

	/// <summary>
	/// Uses p_level directly as a node index into m_piecesLengths and restarts the timer from
	/// _currentPosition.
	/// </summary>
	public void StartMove( int p_level )
	{
		_targetPos = m_piecesLengths[ p_level ];
		_time = 0.0f;
		_move = true;
	}

	/// <summary>
	/// Takes the first level with a score of 0 as the current one; if every level has a score,
	/// currentLevel stays 0.
	/// </summary>
	public void UpdateCurrentPosition()
	{
		int[] scores = GameProfileController.Instance.Data.Scores;
		int currentLevel = 0;
		for( int i = 0; i < scores.Length; i++ )
		{
			if( scores[i] == 0 )
			{
				currentLevel = i;
				break;
			}
		}

		Debug.Log("Current Progression: " + currentLevel );
		// With at least one level cleared, the car jumps to the previous level's node.
		if(currentLevel>0)
		{
			_currentPosition = m_piecesLengths[ LevelNode[ currentLevel-1 ] ];
			Vector3 position = GetAtPosition( _currentPosition );
			Car.transform.position = position;
		}

		_targetPos = m_piecesLengths[ LevelNode[ currentLevel ] ];

		Invoke("EnableMove", _delayMove);
	}

	public void EnableMove()
	{
		_move = true;
	}

	/// <summary>
	/// Lerps the distance rather than the percent, so the car's speed stays even along the curve.
	/// </summary>
	private void MoveTo()
	{
		if( _time < _duration )
		{
			float newPos = Mathf.Lerp( _currentPosition, _targetPos, _time/_duration );
			Vector3 position = GetAtPosition( newPos );
			Car.transform.position = position;
			_time += Time.deltaTime;
		}
		else
		{
			_currentPosition = _targetPos;
			_move = false;
		}
	}


}
