/*
 * Simulates a rope as a chain of points. Setup lays the points on the straight line between the
 * ends, and SetSegmentLength sets each link's rest length. Simulate runs one Verlet step with
 * gravity and then pulls neighbours toward that length. DrawRope hands the points, shifted by the
 * floating origin, to the LineRenderer. Setup must run first, since it allocates the arrays the
 * others use.
 */
using UnityEngine;

/// <summary>
/// A Verlet rope between startPosition and endPosition (relative to FloatingWorldOrigin) with
/// pinned ends.
/// </summary>
[System.Serializable]
public class VertletRope
{
    public LineRenderer lineRenderer;

    [HideInInspector]
    public Vector3 startPosition;
    [HideInInspector]
    public Vector3 endPosition;

    /// <summary>Segments and constraint iterations at rope simulation quality 1.</summary>
    public int segmentCount = 16;
    public int stiffness = 20;
    [Range(0f, 1f)]
    public float damping = 0.98f;

    Vector3[] points, previousPoints, worldPoints;
    float ropeLength, segmentLength;

    public void Setup()
    {
        // There is one more point than segments, and at least two: 16 segments at quality 0.5 give
        // 9 points, and quality 0 still gives 2.
        int count = Mathf.Max(2, Mathf.RoundToInt(segmentCount * OptionsMenu.ropeSimulationQuality) + 1);
        points = new Vector3[count];
        previousPoints = new Vector3[count];
        worldPoints = new Vector3[count];
        for (int i = 0; i < count; i++)
        {
            points[i] = previousPoints[i] = Vector3.Lerp(startPosition, endPosition, i / (count - 1f));
        }
        // This reapplies the stored length because the point count may have changed; before any
        // SetSegmentLength call it is 0.
        SetSegmentLength(ropeLength);
    }

    public void SetSegmentLength(float ropeLength)
    {
        this.ropeLength = ropeLength;
        segmentLength = ropeLength / (points.Length - 1);
    }

    public void Simulate()
    {
        // Gravity enters as a position step of g·dt², the Verlet form of an acceleration.
        Vector3 step = Physics.gravity * Time.fixedDeltaTime * Time.fixedDeltaTime;
        int last = points.Length - 1;
        for (int i = 1; i < last; i++)
        {
            // Velocity is implied by the last move; damping 0.98 keeps 98% of it each step.
            Vector3 velocity = (points[i] - previousPoints[i]) * damping;
            previousPoints[i] = points[i];
            points[i] += velocity + step;
        }
        // The ends are reset after the step, so only the inner points fall.
        points[0] = previousPoints[0] = startPosition;
        points[last] = previousPoints[last] = endPosition;

        // Each pass relaxes every link once, and more passes bring links closer to segmentLength.
        int iterations = Mathf.Max(1, Mathf.RoundToInt(stiffness * OptionsMenu.ropeSimulationQuality));
        for (int n = 0; n < iterations; n++)
        {
            for (int i = 0; i < last; i++)
            {
                // Pinned ends do not move.
                float weightA = i == 0 ? 0f : 1f, weightB = i + 1 == last ? 0f : 1f;
                Vector3 delta = points[i + 1] - points[i];
                float distance = delta.magnitude;
                if (weightA + weightB == 0f || distance == 0f)
                {
                    continue;
                }
                // The error is split between the movable ends. A link 1.2 long against 1.0 moves
                // each free end 0.1 inward; if one end is pinned, the other moves the full 0.2.
                Vector3 correction = delta * ((distance - segmentLength) / distance / (weightA + weightB));
                points[i] += correction * weightA;
                points[i + 1] -= correction * weightB;
            }
        }
    }

    /// <summary>The ends are drawn at this frame's positions, the rest from the last step.</summary>
    public void DrawRope()
    {
        Vector3 origin = FloatingWorldOrigin.origin.position;
        for (int i = 0; i < points.Length; i++)
        {
            worldPoints[i] = points[i] + origin;
        }
        worldPoints[0] = startPosition + origin;
        worldPoints[points.Length - 1] = endPosition + origin;
        lineRenderer.positionCount = points.Length;
        lineRenderer.SetPositions(worldPoints);
    }
}
