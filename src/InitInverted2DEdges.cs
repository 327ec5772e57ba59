using UnityEngine;

/// <summary>
/// Builds a closed circle edge collider so objects are kept inside it.
/// </summary>
public class InitInverted2DEdges : MonoBehaviour
{

	public int NumEdges;
	public float Radius;
	
	// Use this for initialization
	void Start ()
	{
		EdgeCollider2D edgeCollider = GetComponent<EdgeCollider2D>();

		Vector2[] points = new Vector2[NumEdges];


		for (int i = 0; i < NumEdges; i++)
		{
			
			// calculate the angle between each point on the line
			float angle = (Mathf.PI * 2) * i / (NumEdges-1);
			
			//calculate x position by getting the cos of the angle and multiply it by the radius of the circle
			float x = Radius * Mathf.Cos(angle);
			
			//calculate y position by getting the sin of the angle and multiply it by the radius of the circle
			float y = Radius * Mathf.Sin(angle);
			
			
			points[i] = new Vector2(x, y);
		}

		edgeCollider.points = points;	
	}
}
