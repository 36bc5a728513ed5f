/*
 * Draws a wobbling tentacle from startPos to endPos as 40 points, written to two child
 * LineRenderers every frame; each renderer must accept indices 0–39.
 */
using UnityEngine;

public class SharkLeg : MonoBehaviour {

	public UnityEngine.Vector2[] _points;
	
	private LineRenderer[] _lineRenderers;

	public float wobbleOffset;
	public Vector2 startPos;
	public Vector2 endPos;
	public float lengthDifider = 4.0f;
	
	void Start () {
		_lineRenderers = GetComponentsInChildren<LineRenderer>();
		_points = new Vector2[40];
	}
	
	void Update()
	{

		for (int i = 0; i < _points.Length; i ++) {
			float anchorPos = (float)i / 40f;
			// The parabola 4t(1 - t) is 0 at the root and 1 at t 0.5, so the wave is largest
			// mid-leg; t stops at 0.975 because i/40 never reaches 1.
			float half = -4 * Mathf.Pow(anchorPos, 2) + 4*anchorPos;
			_points[i] = Vector2.Lerp(startPos, endPos, anchorPos);
			_points[i] += 0.25f * MathLap.RotateVec2(endPos - startPos, 90).normalized * half * (Mathf.Cos((i/4f) + 10 * Time.realtimeSinceStartup + wobbleOffset));

		}

		for (int i = 0; i < _points.Length; i++) {
			_lineRenderers[0].SetPosition(i, new Vector3(_points[i].x, _points[i].y, _lineRenderers[0].transform.position.z));
			_lineRenderers[1].SetPosition(i, new Vector3(_points[i].x, _points[i].y, _lineRenderers[1].transform.position.z));
		}
	}
}
