/*
 * Static helpers for 2D game math in Unity: converting between degree angles and unit direction
 * vectors, rotating vectors, projecting a point onto a segment, stepping and clamping per axis,
 * resizing lists, and packing colors into integers. Every method is stateless, and the angle
 * helpers share degrees as their unit.
 */
using UnityEngine;
using System.Collections.Generic;

public class MathLap : ScriptableObject 
{
	/// <summary>
	/// Rotating about Vector3.back turns positive angles clockwise, so rotating (1,0) by 90 gives
	/// (0,-1).
	/// </summary>
	public static Vector2 RotateVec2(Vector2 vec2, float rotationInDegrees) {
		return Quaternion.AngleAxis(rotationInDegrees, Vector3.back) * vec2;
	}
	
	/// <summary>
	/// Rotates clockwise by the angle of rotationInVec2, so a rotation vector of (0,1) turns (1,0)
	/// into (0,-1).
	/// </summary>
	public static Vector2 RotateVec2(Vector2 vec2, Vector2 rotationInVec2) {
		return RotateVec2(vec2, RotationVec2ToAngleInDegrees(rotationInVec2));
	}
	
	public static float RotationVec2ToAngleInDegrees(Vector2 rotationVec2) {
		return Mathf.Atan2(rotationVec2.y, rotationVec2.x) * Mathf.Rad2Deg;
	}
	
	public static Vector2 AngleInDegreesToRotationVec2(float angleInDegrees) {
		return new Vector2(Mathf.Cos(angleInDegrees * Mathf.PI/180), Mathf.Sin(angleInDegrees * Mathf.PI/180));
	}
	
	public static Vector2 LerpWithoutClamp(Vector2 a, Vector2 b, float t) {
		return a + (b - a)*t;		
	}
	
	/// <summary>
	/// Projects P onto AB as a fraction t of AB and clamps t to [0,1]. For A=(0,0), B=(2,0),
	/// P=(1,1), t=2/4=0.5 and the result is (1,0); for P=(3,1), t=1.5 and the result is B.
	/// </summary>
	public static Vector2 ClosestPointOnLineSegment(Vector2 A, Vector2 B, Vector2 P) {
		Vector2 AP = P - A;
	    Vector2 AB = B - A;
	    float magnitudeAB = Mathf.Pow(AB.x, 2) + Mathf.Pow(AB.y, 2);     //Magnitude of AB vector (it's length squared)     
	    float ABAPproduct = Vector2.Dot(AP, AB);    //The DOT product of a_to_p and a_to_b     
	    float distance = ABAPproduct / magnitudeAB; //The normalized "distance" from a to your closest point  
	    if (distance < 0)     //Check if P projection is over vectorAB     
	    {
	        return A;
	    }
	    else if (distance > 1)
	    {
	        return B;
	    }
	    else
	    {
	        return A + AB * distance;
	    }		
	}
	
	public static Vector2 MoveTowards(Vector2 current, Vector2 target, Vector2 maxDelta) {
		return new Vector2(Mathf.MoveTowards(current.x, target.x, maxDelta.x), Mathf.MoveTowards(current.y, target.y, maxDelta.y));
	}
	
	public static Vector2 Clamp(Vector2 position, Rect rect) {
		Vector2 ret = position;
		ret.x = Mathf.Clamp(ret.x, rect.xMin, rect.xMax);
		ret.y = Mathf.Clamp(ret.y, rect.yMin, rect.yMax);
		return ret;
	}
	
	/// <summary>
	/// Pads with default(T) or trims from the end until Count equals size.
	/// </summary>
	public static void ResizeList<T>(List<T> list, int size) {
		if(size > list.Count) {
			while(size - list.Count > 0) {
				list.Add(default(T));	
			}
		}
		
		else if(size < list.Count) {
			while(list.Count - size > 0) {
				list.RemoveAt(list.Count - 1);	
			}
		}
	}
	
	public static uint ColorToUInt(Color color) {
		// Packs the channels as ARGB with blue in the lowest byte, so opaque red gives 0xFFFF0000.
		uint ret = (byte)(255f * color.b) | 
				   ((uint)(byte)(255f * color.g) << 8) | 
				   ((uint)(byte)(255f * color.r) << 16) | 
				   ((uint)(byte)(255f * color.a) << 24);
		
		return ret;
	}
}
