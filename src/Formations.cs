/*
 * Computes world positions for a group placed relative to a pointer transform. A circle formation
 * spreads positions evenly on a ring around the pointer. Every other type fills rows behind the
 * pointer, alternating right and left of centre and moving each new row one spacing further back.
 * The line and box types differ only in how many columns a row has. For non-circle types, one
 * extra position is appended at the end, so the list holds count + 1 entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class Formations
{
	public static List<Vector3> GetFormationPositions(FormationType formationType, int count, Transform pointer, float spacing = 1.8f, float backOffset = 0f, bool center = false)
	{
		if (formationType == FormationType.Circle)
		{
			return GetCircleFormationPositions(count, pointer, spacing);
		}
		List<Vector3> list = new List<Vector3>();
		if (count <= 0 || pointer == null)
		{
			return list;
		}
		float sideSpacing = spacing;
		float rowSpacing = spacing;
		float sideOffset = 0f;
		float backDistance = backOffset;
		int column = 0;
		int columns = count;
		if (formationType == FormationType.Box)
		{
			// Square-ish box: count 10 gives 4 columns, so the rows hold 4, 4 and 2.
			columns = Mathf.CeilToInt(Mathf.Sqrt(count));
		}
		else if (formationType == FormationType.ShortLine)
		{
			columns = 5;
		}
		else if (formationType == FormationType.LongLine)
		{
			columns = 10;
		}
		// Caps a row at ten slots, which span five spacings to the right and four to the left.
		if (columns > 10)
		{
			columns = 10;
		}
		for (int i = 0; i < count; i++)
		{
			// Column indices fill outward from the centre as 0, +s, -s, +2s, -2s and so on; with
			// spacing 1.8, column 3 sits 3.6 to the right.
			if (column == 0)
			{
				sideOffset = 0f;
			}
			else if (column == 1)
			{
				sideOffset = sideSpacing;
			}
			else if (column == 2)
			{
				sideOffset = -sideSpacing;
			}
			else if (column == 3)
			{
				sideOffset = sideSpacing * 2f;
			}
			else if (column == 4)
			{
				sideOffset = -sideSpacing * 2f;
			}
			else if (column == 5)
			{
				sideOffset = sideSpacing * 3f;
			}
			else if (column == 6)
			{
				sideOffset = -sideSpacing * 3f;
			}
			else if (column == 7)
			{
				sideOffset = sideSpacing * 4f;
			}
			else if (column == 8)
			{
				sideOffset = -sideSpacing * 4f;
			}
			else if (column == 9)
			{
				sideOffset = sideSpacing * 5f;
			}
			else if (column == 10)
			{
				sideOffset = -sideSpacing * 5f;
			}
			// Offsets use the pointer's right and forward axes, so the rows turn with the pointer
			// and extend behind it.
			Vector3 position = pointer.transform.position + (pointer.transform.right * sideOffset + pointer.transform.forward * -backDistance);
			list.Add(position);
			column++;
			if (column >= columns)
			{
				column = 0;
				backDistance += rowSpacing;
			}
		}
		// Shifts every slot by the same amount so their average lands on the pointer.
		if (center && list.Count > 0)
		{
			Vector3 sum = Vector3.zero;
			foreach (Vector3 item in list)
			{
				sum += item;
			}
			Vector3 average = sum / list.Count;
			Vector3 shift = pointer.transform.position - average;
			for (int j = 0; j < list.Count; j++)
			{
				list[j] += shift;
			}
		}
		// backDistance now holds backOffset plus one spacing for each row that was filled
		// completely.
		Vector3 lastPosition = pointer.transform.position;
		if (center)
		{
			lastPosition += pointer.transform.forward * backDistance / 2f;
		}
		list.Add(lastPosition);
		return list;
	}

	public static List<Vector3> GetCircleFormationPositions(int count, Transform pointer, float spacing = 1.8f)
	{
		List<Vector3> list = new List<Vector3>();
		if (count <= 0 || pointer == null)
		{
			return list;
		}
		// The radius makes the ring's circumference equal to count × 1.3 × spacing; 8 units at
		// spacing 1.8 give a radius of about 2.98.
		float circleRadius = count / (Mathf.PI * 2f) * (spacing * 1.3f);
		float angleStep = Mathf.PI * 2f / count;
		for (int i = 0; i < count; i++)
		{
			float angle = angleStep * i;
			float x = Mathf.Cos(angle) * circleRadius;
			float z = Mathf.Sin(angle) * circleRadius;
			// Every point takes the pointer's height, and angle 0 lies along world +x, whatever
			// the pointer's rotation.
			list.Add(new Vector3(x + pointer.position.x, pointer.position.y, z + pointer.position.z));
		}
		return list;
	}
}
