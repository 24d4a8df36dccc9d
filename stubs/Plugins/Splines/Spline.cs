// Stands in for SuperSplines' Spline (Reissgrau): a curve through its nodes, walked by a 0..1 parameter spread evenly over its length.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    // Hermite passes through every node (Catmull-Rom tangents); Bezier takes the nodes as groups of four control points
    // sharing their ends; BSpline is the smooth uniform cubic B-spline near the nodes; Linear joins the nodes straight.
    public enum InterpolationMode { Hermite, Bezier, BSpline, Linear }

    const int SamplesPerSegment = 16;

    public InterpolationMode interpolationMode;
    public List<SplineNode> splineNodes = new List<SplineNode>();

    Vector3[] points;
    Vector3[] ups;
    float[] sampleParams;
    float[] sampleLengths;

    public float Length
    {
        get
        {
            Prepare();
            return sampleLengths[sampleLengths.Length - 1];
        }
    }

    public SplineNode AddSplineNode()
    {
        GameObject go = new GameObject("SplineNode");
        go.transform.parent = transform;
        SplineNode node = go.AddComponent<SplineNode>();
        splineNodes.Add(node);
        return node;
    }

    // Reads the nodes' current places; until then the spline keeps those it read last.
    public void UpdateSpline()
    {
        List<SplineNode> nodes = splineNodes.FindAll(node => node != null);
        points = new Vector3[nodes.Count];
        ups = new Vector3[nodes.Count];
        for (int i = 0; i < nodes.Count; i++)
        {
            points[i] = nodes[i].transform.position;
            ups[i] = nodes[i].transform.up;
        }

        int samples = Segments() * SamplesPerSegment + 1;
        sampleParams = new float[samples];
        sampleLengths = new float[samples];
        Vector3 previous = Blend(points, 0);
        for (int i = 1; i < samples; i++)
        {
            sampleParams[i] = (float)i / SamplesPerSegment;
            Vector3 point = Blend(points, sampleParams[i]);
            sampleLengths[i] = sampleLengths[i - 1] + Vector3.Distance(previous, point);
            previous = point;
        }
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        Prepare();
        return Blend(points, CurveParam(param));
    }

    public Vector3 GetTangentToSpline(float param)
    {
        Prepare();
        float s = CurveParam(param);
        const float step = 0.001f;
        return (Blend(points, Math.Min(s + step, Segments())) - Blend(points, Math.Max(s - step, 0))).normalized;
    }

    // The nodes' up directions, blended like their places.
    public Vector3 GetNormalToSpline(float param)
    {
        Prepare();
        return Blend(ups, CurveParam(param)).normalized;
    }

    // The parameter of the spline's point nearest to point: the nearest of the samples, then each iteration
    // looks half a step to either side.
    public float GetClosestPointParam(Vector3 point, int iterations)
    {
        Prepare();
        float length = Length;
        if (length <= 0)
        {
            return 0;
        }
        float best = 0;
        float bestDistance = float.MaxValue;
        foreach (float sampleLength in sampleLengths)
        {
            Closer(point, sampleLength / length, ref best, ref bestDistance);
        }
        float step = 1f / (sampleLengths.Length - 1);
        for (int i = 0; i < iterations; i++)
        {
            step *= 0.5f;
            Closer(point, Math.Max(0, best - step), ref best, ref bestDistance);
            Closer(point, Math.Min(1, best + step), ref best, ref bestDistance);
        }
        return best;
    }

    void Closer(Vector3 point, float param, ref float best, ref float bestDistance)
    {
        float distance = Vector3.Distance(point, GetPositionOnSpline(param));
        if (distance < bestDistance)
        {
            bestDistance = distance;
            best = param;
        }
    }

    void Prepare()
    {
        if (points == null)
        {
            UpdateSpline();
        }
    }

    int Segments()
    {
        if (points.Length < 2)
        {
            return 0;
        }
        return interpolationMode == InterpolationMode.Bezier ? Math.Max(1, (points.Length - 1) / 3) : points.Length - 1;
    }

    // From a 0..1 share of the length to the curve's own parameter: segment index plus the place within it.
    float CurveParam(float param)
    {
        float target = Mathf.Clamp01(param) * sampleLengths[sampleLengths.Length - 1];
        int i = Array.BinarySearch(sampleLengths, target);
        if (i >= 0)
        {
            return sampleParams[i];
        }
        i = ~i;
        if (i >= sampleLengths.Length)
        {
            return sampleParams[sampleLengths.Length - 1];
        }
        float share = (target - sampleLengths[i - 1]) / (sampleLengths[i] - sampleLengths[i - 1]);
        return sampleParams[i - 1] + (sampleParams[i] - sampleParams[i - 1]) * share;
    }

    // The curve at s over the given values (node places or ups); s runs from 0 to the number of segments.
    Vector3 Blend(Vector3[] values, float s)
    {
        if (values.Length == 0)
        {
            return Vector3.zero;
        }
        int segments = Segments();
        if (segments == 0)
        {
            return values[0];
        }
        int segment = Math.Min((int)s, segments - 1);
        float u = s - segment;
        float v = 1 - u;
        int first = segment - 1;
        float[] weights;
        switch (interpolationMode)
        {
            case InterpolationMode.Bezier:
                first = segment * 3;
                weights = new float[] { v * v * v, 3 * v * v * u, 3 * v * u * u, u * u * u };
                break;
            case InterpolationMode.BSpline:
                weights = new float[] { v * v * v / 6, (3 * u * u * u - 6 * u * u + 4) / 6, (-3 * u * u * u + 3 * u * u + 3 * u + 1) / 6, u * u * u / 6 };
                break;
            case InterpolationMode.Linear:
                weights = new float[] { 0, v, u, 0 };
                break;
            default:
                weights = new float[] { (-u * u * u + 2 * u * u - u) / 2, (3 * u * u * u - 5 * u * u + 2) / 2, (-3 * u * u * u + 4 * u * u + u) / 2, (u * u * u - u * u) / 2 };
                break;
        }
        Vector3 result = Vector3.zero;
        for (int k = 0; k < 4; k++)
        {
            result = result + values[Math.Max(0, Math.Min(values.Length - 1, first + k))] * weights[k];
        }
        return result;
    }
}
