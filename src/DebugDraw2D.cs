/*
 * Static helpers that draw 2D debug shapes (rectangle, cross, ellipse and arrow) with
 * Debug.DrawLine, each visible for the given duration. The component holds no state, and Vector2
 * points are widened to Vector3 with z 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugDraw2D : MonoBehaviour
{
	public DebugDraw2D()
	{
	}
	
	public static void Rect(float centerX, float centerY, float width, float height, Color color, float duration = 0)
	{ Rect(new Rect(centerX-width/2, centerY-height/2, width, height), color, duration); }

	public static void Rect(Rect rect, Color color, float duration)
	{
		// The four edges are drawn in order around the rectangle.
		Debug.DrawLine(new Vector2(rect.xMin, rect.yMin), new Vector3(rect.xMax, rect.yMin), color, duration);
		Debug.DrawLine(new Vector2(rect.xMax, rect.yMin), new Vector3(rect.xMax, rect.yMax), color, duration);
		Debug.DrawLine(new Vector2(rect.xMax, rect.yMax), new Vector3(rect.xMin, rect.yMax), color, duration);
		Debug.DrawLine(new Vector2(rect.xMin, rect.yMax), new Vector3(rect.xMin, rect.yMin), color, duration);
	}

	public static void Cross(Vector2 center, Vector2 size, Color color, float duration = 0)
	{
		Debug.DrawLine(new Vector2(center.x-size.x/2, center.y), new Vector2(center.x+size.x/2, center.y), color, duration);
		Debug.DrawLine(new Vector2(center.x, center.y-size.y/2), new Vector2(center.x, center.y+size.y/2), color, duration);
	}

	public static void Circle(Vector2 circle, Vector2 size, Color color, float duration = 0)
	{ Circle((Vector3)circle, size, color, duration); }
	public static void Circle(Vector3 circle, Vector2 size, Color color, float duration)
	{
		List<Vector3> vertexes = new List<Vector3>();
		// Samples a point every 15 degrees and scales cos and sin by size separately, so size
		// holds the two radii and unequal values draw an ellipse.
		for(float angle = 0; angle < 2 * Mathf.PI; angle += 15 * Mathf.Deg2Rad)
		{ vertexes.Add(circle + (Vector3)Vector2.Scale(size, new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)))); }

		for(int i = 0; i < vertexes.Count-1; i++)
		{ Debug.DrawLine(vertexes[i], vertexes[i+1], color, duration); }
		// Closes the outline by joining the last sample back to the first.
		Debug.DrawLine(vertexes[vertexes.Count-1], vertexes[0], color, duration);
	}

	public static void Arrow(Vector2 start, Vector2 end, float arrowSize, float arrowPosition, Color color, float duration)
	{
		Debug.DrawLine(start, end, color, duration);
		// arrowPosition places the head along the line, with 0 at start and 1 at end. The head's
		// two sides are the diagonals (1,1) and (1,-1), turned by the line's angle and scaled by
		// arrowSize, then joined to close a triangle.
		Vector2 arrowBase = Vector2.Lerp(start, end, arrowPosition);
		float rotZ = MathLap.RotationVec2ToAngleInDegrees((start-end).normalized);
		Vector2 arrowVecLeft = arrowBase + arrowSize * MathLap.RotateVec2(new Vector2(1, 1), -rotZ);
		Vector2 arrowVecRight = arrowBase + arrowSize * MathLap.RotateVec2(new Vector2(1, -1), -rotZ);
		Debug.DrawLine(arrowBase, arrowVecLeft, color, duration);
		Debug.DrawLine(arrowBase, arrowVecRight, color, duration);
		Debug.DrawLine(arrowVecLeft, arrowVecRight, color, duration);
	}
}
