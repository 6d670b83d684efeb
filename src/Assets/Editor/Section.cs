using System.Linq;
using System;
using UnityEngine;

[ExecuteInEditMode]
public class Section : MonoBehaviour
{
	public Node[] Nodes;
	public Section[] Previous;
	public Section[] Next;
	public Section.PathChoiceOverride[] PathChoiceOverrides;
	[SerializeField]
	[HideInInspector]
	private Vector3[] m_processedPath;
	[SerializeField]
	[HideInInspector]
	private Vector3[] m_processedPoints;
	[SerializeField]
	[HideInInspector]
	private float[] m_piecesLengths;
	public bool DoProcessPath = true;
	public bool DoGenerateMesh = true;
	private Section[] m_lastPrevious = new Section[0];
	private Section[] m_lastNext = new Section[0];
	private Section[] m_cleanPrevious
	{
		get
		{
			return this.CleanArray<Section>(this.Previous);
		}
	}
	private Section[] m_cleanNext
	{
		get
		{
			return this.CleanArray<Section>(this.Next);
		}
	}
	public float Length
	{
		get
		{
			this.Process();
			return this.m_piecesLengths[this.m_piecesLengths.Length - 1];
		}
	}
	public float GetDistance(int p_index)
	{
		this.Process();
		if (p_index < this.m_piecesLengths.Length)
		{
			return this.m_piecesLengths[p_index];
		}
		return 0f;
	}
	public Vector3 GetAtPercent(float percent)
	{
		this.Process();
		return iTween.Interp(this.m_processedPoints, percent);
	}
	public Vector3 GetAtPosition(float position)
	{
		return this.GetAtPercent(this.DistanceToPercent(position));
	}
	public Vector3 GetGradientAtPercent(float percent)
	{
		float num = Mathf.Clamp01(percent - 0.005f);
		float num2 = Mathf.Clamp01(percent + 0.005f);
		if (Mathf.Abs(num2 - num) < 0.005f)
		{
			if (num < 0.5f)
			{
				num2 += 0.005f;
			}
			else
			{
				num -= 0.005f;
			}
		}
		return this.GetAtPercent(num2) - this.GetAtPercent(num);
	}
	private void Process()
	{
		if (this.m_piecesLengths == null)
		{
			this.ProcessPath();
		}
	}
	private void Start()
	{
		if (this.DoGenerateMesh)
		{
			this.GenerateMesh();
		}
	}
	private void ProcessPath()
	{
		this.m_processedPath = this.GetPath();
		this.m_processedPoints = iTween.PathControlPointGenerator(this.m_processedPath);
		this.m_piecesLengths = new float[this.m_processedPath.Length];
		int num = 20;
		Vector3 vector = iTween.Interp(this.m_processedPoints, 0f);
		for (int i = 0; i < this.m_processedPath.Length - 1; i++)
		{
			float num2 = 0f;
			int num3;
			if (i == 0)
			{
				num3 = 1;
			}
			else
			{
				num3 = 0;
			}
			for (int j = num3; j < num; j++)
			{
				float num4 = ((float)i + (float)j / (float)num) / (float)(this.m_processedPath.Length - 1);
				Vector3 vector2 = iTween.Interp(this.m_processedPoints, num4);
				num2 += Vector3.Distance(vector, vector2);
				vector = vector2;
			}
			this.m_piecesLengths[i + 1] = num2;
			this.m_piecesLengths[i + 1] += this.m_piecesLengths[i];
		}
	}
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
		int num = Array.BinarySearch<float>(this.m_piecesLengths, position);
		if (num < 0)
		{
			num = ~num;
		}
		return ((float)(num - 1) + (position - this.m_piecesLengths[num - 1]) / (this.m_piecesLengths[num] - this.m_piecesLengths[num - 1])) / (float)(this.m_piecesLengths.Length - 1);
	}
	private Vector3[] GetPath()
	{
		int num = this.Nodes.Length;
		int num2 = 0;
		int num3 = 0;
		if (this.m_cleanPrevious.Length == 1)
		{
			num2 = Mathf.Min(1, this.m_cleanPrevious[0].Nodes.Length);
			num += num2;
		}
		if (this.m_cleanNext.Length == 1)
		{
			num3 = Mathf.Min(1, this.m_cleanNext[0].Nodes.Length);
			num += num3;
		}
		Vector3[] array = new Vector3[num];
		Vector3 a = Vector3.zero;
		for (int i = 0; i < num2; i++)
		{
			array[i] = this.m_cleanPrevious[0].Nodes[this.m_cleanPrevious[0].Nodes.Length - num2 + i].transform.position + a;
		}
		for (int j = 0; j < this.Nodes.Length; j++)
		{
			array[num2 + j] = this.Nodes[j].transform.position + a;
		}
		for (int k = 0; k < num3; k++)
		{
			array[num2 + this.Nodes.Length + k] = this.m_cleanNext[0].Nodes[k].transform.position + a;
		}
		return array;
	}
	private void GetBorders(out Vector3[] p_left, out Vector3[] p_right)
	{
		int num = 0;
		if (this.m_cleanPrevious.Length == 1)
		{
			num = 1;
		}
		Vector3[] path = this.GetPath();
		p_left = new Vector3[path.Length];
		p_right = new Vector3[path.Length];
		Vector3 a = 0.2f * Vector3.up;
		for (int i = 0; i < path.Length; i++)
		{
			Vector3 up = Vector3.up;
			Vector3 gradientAtPercent = this.GetGradientAtPercent((float)i / (float)(path.Length - 1));
			Vector3 normalized = (-Vector3.Cross(up, gradientAtPercent)).normalized;
			Vector3 normalized2 = Vector3.Cross(up, gradientAtPercent).normalized;
			Node node;
			if (i < num)
			{
				node = this.m_cleanPrevious[0].Nodes[this.m_cleanPrevious[0].Nodes.Length - 1];
			}
			else
			{
				if (i - num >= this.Nodes.Length)
				{
					node = this.m_cleanNext[0].Nodes[0];
				}
				else
				{
					node = this.Nodes[i - num];
				}
			}
			p_left[i] = node.transform.position + node.Width / 2f * normalized + a;
			p_right[i] = node.transform.position + node.Width / 2f * normalized2 + a;
		}
	}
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
		MeshFilter component = base.GetComponent<MeshFilter>();
		Mesh mesh = component.sharedMesh;
		if (mesh == null)
		{
			mesh = new Mesh();
		}
		mesh.name = "_mesh for " + base.name;
		Vector3[] p_left;
		Vector3[] p_right;
		this.GetBorders(out p_left, out p_right);
		Vector3[] array = iTween.PathControlPointGenerator(p_left);
		Vector3[] array2 = iTween.PathControlPointGenerator(p_right);
		float num = 0.2f / this.Length;
		Vector3 vector = -0.15f * Vector3.up;
		int num2 = Mathf.CeilToInt(1f + 1f / num) * 2;
		Vector3[] array3 = new Vector3[num2];
		Vector2[] array4 = new Vector2[num2];
		float num3 = 0f;
		for (int i = 0; i < num2; i += 2)
		{
			array3[i] = iTween.Interp(array, num3) + vector;
			array3[i + 1] = iTween.Interp(array2, num3) + vector;
			array3[i] = base.transform.InverseTransformPoint(array3[i]);
			array3[i + 1] = base.transform.InverseTransformPoint(array3[i + 1]);
			array4[i] = new Vector2(array3[i].x, array3[i].z);
			array4[i + 1] = new Vector2(array3[i + 1].x, array3[i + 1].z);
			num3 += num;
		}
		int num4 = Mathf.CeilToInt(1f / num) * 6;
		int[] array5 = new int[num4];
		for (int j = 0; j < num4; j += 6)
		{
			int num5 = j / 6;
			array5[j] = 2 * num5 + 2;
			array5[j + 1] = 2 * num5 + 1;
			array5[j + 2] = 2 * num5;
			array5[j + 3] = 2 * num5 + 3;
			array5[j + 4] = 2 * num5 + 1;
			array5[j + 5] = 2 * num5 + 2;
		}
		mesh.triangles = null;
		mesh.vertices = array3;
		mesh.uv = array4;
		mesh.SetIndices(array5, MeshTopology.Triangles, 0);
		component.mesh = mesh;
	}
	private void OnDrawGizmos()
	{
		this.ProcessPath();
		iTween.DrawPath(this.GetPath(), Color.cyan);
		Vector3[] array;
		Vector3[] array2;
		this.GetBorders(out array, out array2);
		iTween.DrawPath(array, Color.cyan);
		iTween.DrawPath(array2, Color.cyan);
		Vector3[] array3 = array;
		for (int i = 0; i < array3.Length; i++)
		{
			Vector3 center = array3[i];
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(center, 0.05f);
		}
		array3 = array2;
		for (int i = 0; i < array3.Length; i++)
		{
			Vector3 center2 = array3[i];
			Gizmos.color = Color.red;
			Gizmos.DrawSphere(center2, 0.05f);
		}
	}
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
	private T[] AddToArray<T>(T[] p_array, T p_value, int p_position = -1)
	{
		if (p_position == -1)
		{
			p_position = p_array.Length;
		}
		T[] array = new T[p_array.Length + 1];
		for (int i = 0; i < p_position; i++)
		{
			array[i] = p_array[i];
		}
		array[p_position] = p_value;
		for (int j = p_position + 1; j < array.Length; j++)
		{
			array[j] = p_array[j - 1];
		}
		return array;
	}
	private T[] RemoveFromArray<T>(T[] p_array, T p_value)
	{
		int num = Array.IndexOf<T>(p_array, p_value);
		if (num == -1)
		{
			return p_array;
		}
		T[] array = new T[p_array.Length - 1];
		for (int i = 0; i < num; i++)
		{
			array[i] = p_array[i];
		}
		for (int j = num; j < p_array.Length - 1; j++)
		{
			array[j] = p_array[j + 1];
		}
		return array;
	}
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
	public void AddNewNode(int p_position)
	{
		Node node = new GameObject("_node").AddComponent<Node>();
		node.transform.parent = base.transform;
		Vector3 vector = 3f * Vector3.forward;
		if (this.Nodes.Length > 1)
		{
			vector = 3f * this.GetGradientAtPercent((float)(p_position + 0.5f) / (float)(this.GetPath().Length - 1)).normalized;
		}
		if (this.Nodes.Length == 0)
		{
			node.transform.localPosition = Vector3.zero;
		}
		else
		{
			node.transform.localPosition = this.Nodes[this.Nodes.Length - 1].transform.localPosition + vector;
		}
		this.AddNode(node, p_position);
	}
	public void AddNode(Node p_node, int p_position)
	{
		this.Nodes = this.AddToArray<Node>(this.Nodes, p_node, p_position);
		this.m_piecesLengths = null;
	}
	[Serializable]
	public class PathChoiceOverride
	{
		public SpawnGroup Group;
		public float[] Chances;
	}
}
