/*
 * Draws a shrinking sword trail. AddPoints appends pairs of edge points, and each frame every pair
 * contracts toward its own midpoint until it vanishes. When the last pair goes, the renderer
 * clears its line and frees its attack ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SwordLineRenderer : MonoBehaviour
{
    public int AttackID { get; set; }
    /// <summary>
    /// Alternates the order within each pair so that successive pairs zigzag along the line.
    /// </summary>
    private bool _flip;
    private List<Vector3> _worldPositions;
    private LineRenderer _lineRenderer;

    public void Awake() {
        AttackID = -1;
        _lineRenderer = GetComponent<LineRenderer>();
        _worldPositions = new List<Vector3>();
    }

    public void AddPoints(Vector3 point1, Vector3 point2) {
        _worldPositions.Add(_flip ? point1 : point2);
        _worldPositions.Add(_flip ? point2 : point1);
        _flip = !_flip;
    }

	// Update is called once per frame
	void Update ()
	{
	    // Each end moves 1 unit per second toward the center. Ends 1 unit apart (half-gap 0.5)
	    // fall under 0.1 after about 0.4 seconds and are dropped.
	    float growAmount = 1f*Time.deltaTime;

        // Walks the pairs backwards in steps of two, so removing a pair never shifts one not yet
        // visited. The list always has an even count because points are only added in pairs.
        for (int i = _worldPositions.Count - 1; i >= 0; i -= 2) {
            Vector3 position1 = _worldPositions[i - 1];
            Vector3 position2 = _worldPositions[i];

            Vector3 center = (position1 + position2)/2f;
            _worldPositions[i - 1] = position1 + (center - position1).normalized*growAmount;
            _worldPositions[i] = position2 + (center - position2).normalized*growAmount;

            if ((_worldPositions[i] - center).magnitude < 0.1f) {
                _worldPositions.RemoveAt(i - 1);
                _worldPositions.RemoveAt(i - 1);

                if (_worldPositions.Count == 0) {
                    _lineRenderer.SetVertexCount(0);
                    // Setting -1 lets SwordLineRenderManager hand this renderer to a new attack.
                    AttackID = -1;
                }
            }
	    }

        if (_worldPositions.Count > 0) {
            _lineRenderer.SetVertexCount(_worldPositions.Count);
            for (int i = 0; i < _worldPositions.Count; i++) {
                _lineRenderer.SetPosition(i, _worldPositions[i]);
            }
        }
	}
}
