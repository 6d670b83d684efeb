/*
 * Turns an ordered chain of Node transforms into a smooth path using iTween's spline helpers, and
 * builds a flat strip mesh along it. The path can be extended by one end node borrowed from a
 * single neighbouring section on each side. ProcessPath samples the spline to fill m_piecesLengths
 * with cumulative distances, which the distance-based queries use to map a distance along the path
 * to a spline percent. Processing is lazy: Process rebuilds only while m_piecesLengths is null,
 * and AddNode sets it back to null. GetBorders offsets each path point sideways by half its node's
 * Width, and both GenerateMesh and OnDrawGizmos use those borders.
 */
using System.Linq;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Section : MonoBehaviour
{
	/// <summary>
	/// Ordered control points of the path; each node's world position and Width are read.
	/// </summary>
	public Node[] Nodes;
	/// <summary>
	/// A neighbour adds a node to this path only when exactly one entry remains after nulls are
	/// dropped; GetPath then prepends that section's last node.
	/// </summary>
	public Section[] Previous;
	/// <summary>
	/// Same single-entry rule as Previous; GetPath appends that section's first node.
	/// </summary>
	public Section[] Next;
	public Section.PathChoiceOverride[] PathChoiceOverrides;
	/// <summary>
	/// World positions the spline was last built from, including any borrowed neighbour nodes.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector3[] m_processedPath;
	/// <summary>
	/// Padded control points from iTween.PathControlPointGenerator; every spline evaluation reads
	/// these.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private Vector3[] m_processedPoints;
	/// <summary>
	/// Cumulative arc length per path point: entry 0 is 0 and entry k is the sampled distance from
	/// the start to point k, so the last entry is the total length. A null value marks the spline
	/// as stale.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	private float[] m_piecesLengths;
	public bool DoProcessPath = true;
	public bool DoGenerateMesh = true;
	private Section[] m_lastPrevious = new Section[0];
	private Section[] m_lastNext = new Section[0];
	/// <summary>
	/// Previous with null entries removed, or an empty array when Previous is null; recomputed on
	/// every read.
	/// </summary>
	private Section[] CleanPrevious
	{
		get
		{
			return this.CleanArray<Section>(this.Previous);
		}
	}
	private Section[] CleanNext
	{
		get
		{
			return this.CleanArray<Section>(this.Next);
		}
	}
	/// <summary>
	/// Total sampled length of the whole path, borrowed neighbour nodes included.
	/// </summary>
	public float Length
	{
		get
		{
			this.Process();
			return this.m_piecesLengths[this.m_piecesLengths.Length - 1];
		}
	}
	/// <summary>
	/// Distance from the path start to path point p_index; indices past the end give 0.
	/// </summary>
	public float GetDistance(int p_index)
	{
		this.Process();
		if (p_index < this.m_piecesLengths.Length)
		{
			return this.m_piecesLengths[p_index];
		}
		return 0f;
	}
	/// <summary>
	/// percent runs from 0 at the first path point to 1 at the last and is spread evenly per piece,
	/// not per unit of distance.
	/// </summary>
	public Vector3 GetAtPercent(float percent)
	{
		this.Process();
		return iTween.Interp(this.m_processedPoints, percent);
	}
	/// <summary>
	/// Converts the distance to a percent first, so equal steps in position give roughly equal
	/// spacing on the curve.
	/// </summary>
	public Vector3 GetAtPosition(float position)
	{
		return this.GetAtPercent(this.DistanceToPercent(position));
	}
	/// <summary>
	/// Approximates the direction of travel as the difference of two points 0.005 either side of
	/// percent, so its size scales with the local piece length and callers normalise it. When
	/// clamping collapses the window, one end is pushed back out: for percent 1.5 both ends clamp
	/// to 1 and low becomes 0.995; for -0.5 high becomes 0.005.
	/// </summary>
	public Vector3 GetGradientAtPercent(float percent)
	{
		float lowPercent = Mathf.Clamp01(percent - 0.005f);
		float highPercent = Mathf.Clamp01(percent + 0.005f);
		if (Mathf.Abs(highPercent - lowPercent) < 0.005f)
		{
			if (lowPercent < 0.5f)
			{
				highPercent += 0.005f;
			}
			else
			{
				lowPercent -= 0.005f;
			}
		}
		return this.GetAtPercent(highPercent) - this.GetAtPercent(lowPercent);
	}
	/// <summary>
	/// Builds the spline and length table only when none is cached, so repeated queries skip the
	/// sampling.
	/// </summary>
	private void Process()
	{
		if (this.m_piecesLengths == null)
		{
			this.ProcessPath();
		}
	}
	/// <summary>
	/// With ExecuteInEditMode this also runs in the editor, so the mesh is rebuilt when the object
	/// loads there.
	/// </summary>
	private void Start()
	{
		if (this.DoGenerateMesh)
		{
			this.GenerateMesh();
		}
	}
	/// <summary>
	/// Measures each piece by summing straight distances between 20 samples. previousPoint carries
	/// over between pieces, so a piece's j = 0 sample closes the gap after the previous piece's
	/// last sample at 0.95 of its span. Piece 0 starts at j = 1 because the sample at percent 0 is
	/// already taken.
	/// </summary>
	private void ProcessPath()
	{
		this.m_processedPath = this.GetPath();
		this.m_processedPoints = iTween.PathControlPointGenerator(this.m_processedPath);
		this.m_piecesLengths = new float[this.m_processedPath.Length];
		int samplesPerPiece = 20;
		Vector3 previousPoint = iTween.Interp(this.m_processedPoints, 0f);
		for (int i = 0; i < this.m_processedPath.Length - 1; i++)
		{
			float pieceLength = 0f;
			int firstSample;
			if (i == 0)
			{
				firstSample = 1;
			}
			else
			{
				firstSample = 0;
			}
			for (int j = firstSample; j < samplesPerPiece; j++)
			{
				// Global percent of sample j in piece i; with 4 path points, i = 1 and j = 10 give
				// (1 + 0.5) / 3 = 0.5.
				float percent = (i + (float)j / samplesPerPiece) / (this.m_processedPath.Length - 1);
				Vector3 point = iTween.Interp(this.m_processedPoints, percent);
				pieceLength += Vector3.Distance(previousPoint, point);
				previousPoint = point;
			}
			// Store the piece length, then add the running total so the table stays cumulative and
			// ascending, which the binary search in DistanceToPercent relies on.
			this.m_piecesLengths[i + 1] = pieceLength;
			this.m_piecesLengths[i + 1] += this.m_piecesLengths[i];
		}
	}
	/// <summary>
	/// Maps a distance to a percent by finding the piece that contains it and interpolating
	/// linearly inside that piece. Positions at or below 0 give 0, and positions at or past Length
	/// give 1; the Length call also makes sure the table exists before the search.
	/// </summary>
	private float DistanceToPercent(float position)
	{
		if (position <= 0f)
		{
			return 0f;
		}
		if (position >= this.Length)
		{
			return 1f;
		}
		// A miss returns the complement of the first larger entry, and since position is above
		// entry 0, index is at least 1. Example: table [0, 4, 10, 12] and position 7 give index 2,
		// then (1 + 3 / 6) / 3 = 0.5. An exact hit on entry k yields k / (n - 1).
		int index = Array.BinarySearch<float>(this.m_piecesLengths, position);
		if (index < 0)
		{
			index = ~index;
		}
		return ((index - 1) + (position - this.m_piecesLengths[index - 1]) / (this.m_piecesLengths[index] - this.m_piecesLengths[index - 1])) / (this.m_piecesLengths.Length - 1);
	}
	/// <summary>
	/// Path points are this section's node positions in order, preceded by the last node of a sole
	/// previous section and followed by the first node of a sole next section; Min(1, ...) adds
	/// nothing when that neighbour has no nodes.
	/// </summary>
	private Vector3[] GetPath()
	{
		int pointCount = this.Nodes.Length;
		int previousCount = 0;
		int nextCount = 0;
		if (this.CleanPrevious.Length == 1)
		{
			previousCount = Mathf.Min(1, this.CleanPrevious[0].Nodes.Length);
			pointCount += previousCount;
		}
		if (this.CleanNext.Length == 1)
		{
			nextCount = Mathf.Min(1, this.CleanNext[0].Nodes.Length);
			pointCount += nextCount;
		}
		Vector3[] path = new Vector3[pointCount];
		Vector3 offset = Vector3.zero;
		for (int i = 0; i < previousCount; i++)
		{
			path[i] = this.CleanPrevious[0].Nodes[this.CleanPrevious[0].Nodes.Length - previousCount + i].transform.position + offset;
		}
		for (int j = 0; j < this.Nodes.Length; j++)
		{
			path[previousCount + j] = this.Nodes[j].transform.position + offset;
		}
		for (int k = 0; k < nextCount; k++)
		{
			path[previousCount + this.Nodes.Length + k] = this.CleanNext[0].Nodes[k].transform.position + offset;
		}
		return path;
	}
	/// <summary>
	/// Produces one left and one right point per path point. The sideways direction is the cross
	/// product of world up with the gradient at that point's percent i / (n - 1), so it stays
	/// horizontal. Each point is moved half the matching node's Width along it and lifted 0.2.
	/// </summary>
	private void GetBorders(out Vector3[] p_left, out Vector3[] p_right)
	{
		int previousCount = 0;
		if (this.CleanPrevious.Length == 1)
		{
			previousCount = 1;
		}
		Vector3[] path = this.GetPath();
		p_left = new Vector3[path.Length];
		p_right = new Vector3[path.Length];
		Vector3 heightOffset = 0.2f * Vector3.up;
		for (int i = 0; i < path.Length; i++)
		{
			Vector3 up = Vector3.up;
			Vector3 gradientAtPercent = this.GetGradientAtPercent((float)i / (path.Length - 1));
			Vector3 leftNormal = (-Vector3.Cross(up, gradientAtPercent)).normalized;
			Vector3 rightNormal = Vector3.Cross(up, gradientAtPercent).normalized;
			Node node;
			// Index mapping mirrors GetPath: a leading borrowed point uses the previous section's
			// last node, and points past this section's nodes use the next section's first node.
			if (i < previousCount)
			{
				node = this.CleanPrevious[0].Nodes[this.CleanPrevious[0].Nodes.Length - 1];
			}
			else
			{
				if (i - previousCount >= this.Nodes.Length)
				{
					node = this.CleanNext[0].Nodes[0];
				}
				else
				{
					node = this.Nodes[i - previousCount];
				}
			}
			p_left[i] = node.transform.position + node.Width / 2f * leftNormal + heightOffset;
			p_right[i] = node.transform.position + node.Width / 2f * rightNormal + heightOffset;
		}
	}
	/// <summary>
	/// Builds a strip mesh in this object's local space from the two border splines, reusing the
	/// existing shared mesh when there is one. Samples are taken every 0.2 / Length in percent,
	/// about every 0.2 units along the centre path. With Length 0.8 the step is 0.25, giving 5
	/// vertex pairs at percents 0 to 1 and 4 quads.
	/// </summary>
	private void GenerateMesh()
	{
		if (base.GetComponent<MeshFilter>() == null)
		{
			base.gameObject.AddComponent<MeshFilter>();
		}
		if (base.renderer == null)
		{
			base.gameObject.AddComponent<MeshRenderer>();
		}
		MeshFilter meshFilter = base.GetComponent<MeshFilter>();
		Mesh mesh = meshFilter.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		mesh.name = "_mesh for " + base.name;
		Vector3[] left;
		Vector3[] right;
		this.GetBorders(out left, out right);
		Vector3[] leftPoints = iTween.PathControlPointGenerator(left);
		Vector3[] rightPoints = iTween.PathControlPointGenerator(right);
		float step = 0.2f / this.Length;
		// Lowers the strip by 0.15, leaving it 0.05 above the nodes after the 0.2 lift applied in
		// GetBorders.
		Vector3 depthOffset = -0.15f * Vector3.up;
		int vertexCount = Mathf.CeilToInt(1f + 1f / step) * 2;
		Vector3[] vertices = new Vector3[vertexCount];
		Vector2[] uvs = new Vector2[vertexCount];
		float percent = 0f;
		for (int i = 0; i < vertexCount; i += 2)
		{
			vertices[i] = iTween.Interp(leftPoints, percent) + depthOffset;
			vertices[i + 1] = iTween.Interp(rightPoints, percent) + depthOffset;
			vertices[i] = base.transform.InverseTransformPoint(vertices[i]);
			vertices[i + 1] = base.transform.InverseTransformPoint(vertices[i + 1]);
			// UVs are local x and z, so a texture is projected from above in local units instead
			// of following the path.
			uvs[i] = new Vector2(vertices[i].x, vertices[i].z);
			uvs[i + 1] = new Vector2(vertices[i + 1].x, vertices[i + 1].z);
			percent += step;
		}
		int indexCount = Mathf.CeilToInt(1f / step) * 6;
		int[] indices = new int[indexCount];
		// Even vertices are left and odd vertices are right; each quad joins pair q to pair q + 1
		// with two triangles wound to face upward.
		for (int j = 0; j < indexCount; j += 6)
		{
			int quad = j / 6;
			indices[j] = 2 * quad + 2;
			indices[j + 1] = 2 * quad + 1;
			indices[j + 2] = 2 * quad;
			indices[j + 3] = 2 * quad + 3;
			indices[j + 4] = 2 * quad + 1;
			indices[j + 5] = 2 * quad + 2;
		}
		// Clearing the indices before assigning vertices keeps a reused mesh from holding indices
		// past the end of a shorter vertex array.
		mesh.triangles = null;
		mesh.vertices = vertices;
		mesh.uv = uvs;
		mesh.SetIndices(indices, MeshTopology.Triangles, 0);
		meshFilter.mesh = mesh;
	}
	/// <summary>
	/// Reprocesses on every gizmo draw, so moving nodes in the editor updates the cached path and
	/// lengths at once. Draws the centre path and borders in cyan and marks each border point with
	/// a red sphere.
	/// </summary>
	private void OnDrawGizmos()
	{
		this.ProcessPath();
		iTween.DrawPath(this.GetPath(), Color.cyan);
		Vector3[] left;
		Vector3[] right;
		this.GetBorders(out left, out right);
		iTween.DrawPath(left, Color.cyan);
		iTween.DrawPath(right, Color.cyan);
		foreach (Vector3 center in left)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(center, 0.05f);
		}
		foreach (Vector3 center in right)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(center, 0.05f);
		}
	}
	/// <summary>
	/// True only when both arrays are non-null, have the same length and hold the same references
	/// in order.
	/// </summary>
	private bool CompareArrays<T>(T[] p_prev, T[] p_next) where T : class
	{
		if (p_prev == null)
		{
			return false;
		}
		if (p_next == null)
		{
			return false;
		}
		if (p_prev.Length != p_next.Length)
		{
			return false;
		}
		for (int i = 0; i < p_prev.Length; i++)
		{
			if (p_prev[i] != p_next[i])
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Returns a new array with p_value inserted at p_position, shifting later items right; -1
	/// appends. Example: [a, b, c] with x at 1 gives [a, x, b, c].
	/// </summary>
	private T[] AddToArray<T>(T[] p_array, T p_value, int p_position = -1)
	{
		if (p_position == -1)
		{
			p_position = p_array.Length;
		}
		T[] result = new T[p_array.Length + 1];
		for (int i = 0; i < p_position; i++)
		{
			result[i] = p_array[i];
		}
		result[p_position] = p_value;
		for (int j = p_position + 1; j < result.Length; j++)
		{
			result[j] = p_array[j - 1];
		}
		return result;
	}
	/// <summary>
	/// Removes only the first matching item, into a new array; when there is no match the same
	/// array instance is returned.
	/// </summary>
	private T[] RemoveFromArray<T>(T[] p_array, T p_value)
	{
		int index = Array.IndexOf<T>(p_array, p_value);
		if (index == -1)
		{
			return p_array;
		}
		T[] result = new T[p_array.Length - 1];
		for (int i = 0; i < index; i++)
		{
			result[i] = p_array[i];
		}
		for (int j = index; j < p_array.Length - 1; j++)
		{
			result[j] = p_array[j + 1];
		}
		return result;
	}
	/// <summary>
	/// Drops every default (null) entry one at a time; a null input yields an empty array.
	/// </summary>
	private T[] CleanArray<T>(T[] p_array)
	{
		if (p_array == null)
		{
			return new T[0];
		}
		while (Array.IndexOf<T>(p_array, default(T)) != -1)
		{
			p_array = this.RemoveFromArray<T>(p_array, default(T));
		}
		return p_array;
	}
	/// <summary>
	/// Creates a child node at the section origin when there are no nodes. Otherwise the node is
	/// placed 3 units from the last node's local position, along forward or, with two or more
	/// nodes, along the normalised path direction at the middle of piece p_position. p_position
	/// only sets where the node sits in Nodes.
	/// </summary>
	public void AddNewNode(int p_position)
	{
		Node node = new GameObject("_node").AddComponent<Node>();
		node.transform.parent = base.transform;
		Vector3 offset = 3f * Vector3.forward;
		if (this.Nodes.Length > 1)
		{
			offset = 3f * this.GetGradientAtPercent((p_position + 0.5f) / (this.GetPath().Length - 1)).normalized;
		}
		if (this.Nodes.Length == 0)
		{
			node.transform.localPosition = Vector3.zero;
		}
		else
		{
			node.transform.localPosition = this.Nodes[this.Nodes.Length - 1].transform.localPosition + offset;
		}
		this.AddNode(node, p_position);
	}
	/// <summary>
	/// Nulling the length table forces the next query to rebuild the spline with the new node.
	/// </summary>
	public void AddNode(Node p_node, int p_position)
	{
		this.Nodes = this.AddToArray<Node>(this.Nodes, p_node, p_position);
		this.m_piecesLengths = null;
	}
	/// <summary>
	/// Serializable so Unity stores these entries and shows them in the inspector inside
	/// PathChoiceOverrides.
	/// </summary>
	[Serializable]
	public class PathChoiceOverride
	{
		public SpawnGroup Group;
		public float[] Chances;
	}
}
