// Stand-in for iTween (Pixelplacement): Catmull-Rom paths through points; drawing them does nothing here.
using UnityEngine;

public static class iTween
{
    public static Vector3[] PathControlPointGenerator(Vector3[] p_path)
    {
        int count = p_path.Length;
        Vector3[] points = new Vector3[count + 2];
        System.Array.Copy(p_path, 0, points, 1, count);
        // Always mirrors both end points, whereas iTween makes a closed loop when the first and
        // last points match.
        points[0] = points[1] + (points[1] - points[2]);
        points[count + 1] = points[count] + (points[count] - points[count - 1]);
        return points;
    }

    public static Vector3 Interp(Vector3[] p_points, float p_t)
    {
        int sections = p_points.Length - 3;
        int current = Mathf.Min(Mathf.FloorToInt(p_t * sections), sections - 1);
        float u = p_t * sections - current;
        Vector3 a = p_points[current];
        Vector3 b = p_points[current + 1];
        Vector3 c = p_points[current + 2];
        Vector3 d = p_points[current + 3];
        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (c - a) * u + 2f * b);
    }

    public static void DrawPath(Vector3[] p_path, Color p_color)
    {
    }
}
