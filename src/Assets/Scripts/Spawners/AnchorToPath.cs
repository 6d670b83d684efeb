/*
 * Places its object on a Path built of Sections: a route is picked from a start section by
 * following links, choosing one at random at each fork with chances a section may override per
 * spawn group, and PathPosition is the distance along that route. LateUpdate turns that distance
 * into a world position each frame. Invert walks Previous links and measures each section from its
 * end.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnchorToPath : MonoBehaviour
{
	public Path Path;
	public float PathPosition;
	public SpawnGroup OriginalGroup;
	public bool Invert;
	private List<Section> m_route = new List<Section>();

	public void GenerateRandomPathChoices()
	{
		FillRoute(Path.StartSection);
		LateUpdate();
	}

	public void SetNearestToPositionMinion(Vector3 p_playerPosition, Vector3 p_position)
	{
		// Visits every section reachable through Next, sampling 101 evenly spaced points on each
		// to find the one nearest p_position.
		List<Section> sections = new List<Section> { Path.StartSection };
		Section nearest = null;
		float local = 0f;
		float best = float.PositiveInfinity;
		for (int i = 0; i < sections.Count; i++)
		{
			foreach (Section next in sections[i].Next ?? new Section[0])
			{
				if (!sections.Contains(next))
				{
					sections.Add(next);
				}
			}
			for (int j = 0; j <= 100; j++)
			{
				float position = sections[i].Length * j / 100f;
				float distance = Vector3.Distance(sections[i].GetAtPosition(position), p_position);
				if (distance < best)
				{
					best = distance;
					nearest = sections[i];
					local = position;
				}
			}
		}
		FillRoute(nearest);
		// Inverted, the distance counts from the section's end; otherwise the shared first node is
		// taken off to match LateUpdate.
		PathPosition = Invert ? nearest.Length - local : local - Skip(nearest);
		LateUpdate();
	}

	private void FillRoute(Section p_section)
	{
		m_route.Clear();
		for (Section section = p_section; section != null; section = Choose(section))
		{
			m_route.Add(section);
		}
	}

	private Section Choose(Section p_section)
	{
		Section[] next = Invert ? p_section.Previous : p_section.Next;
		if (next == null || next.Length == 0)
		{
			return null;
		}
		float[] chances = new float[next.Length];
		// Overrides apply only walking forward; when several match the group, the last one's
		// chances are used.
		if (!Invert && p_section.PathChoiceOverrides != null)
		{
			foreach (Section.PathChoiceOverride choice in p_section.PathChoiceOverrides)
			{
				if (choice.Group == OriginalGroup)
				{
					chances = choice.Chances;
				}
			}
		}
		return next[Utils.RandomIndex(chances)];
	}

	// a section's path starts with its previous section's last node, which that one's path already ends past
	private float Skip(Section p_section)
	{
		Section[] previous = p_section.Previous;
		// Only a one-to-one link skips; at forks or merges the section's whole length counts.
		bool joined = previous != null && previous.Length == 1 && previous[0].Next != null && previous[0].Next.Length == 1;
		return joined ? p_section.GetDistance(1) : 0f;
	}

	private void LateUpdate()
	{
		// Sections of length 10 and 8 with a skip of 1 on the second: PathPosition 12 uses up 10,
		// leaving 2 of 7, so the point sits at 3 on the second. Negative positions clamp to 0, and
		// past the end to the last section's end.
		float position = Mathf.Max(PathPosition, 0f);
		for (int i = 0; i < m_route.Count; i++)
		{
			Section section = m_route[i];
			float skip = Skip(section);
			float length = section.Length - skip;
			if (position <= length || i == m_route.Count - 1)
			{
				position = Mathf.Min(position, length);
				transform.position = section.GetAtPosition(Invert ? section.Length - position : skip + position);
				return;
			}
			position -= length;
		}
	}
}
