/*
 * Appends a textured quad as two triangles to mesh lists supplied by the caller. The call order is
 * SetLists, then SetVec four times for the corners in order, then SetUVs and Generate; Clear drops
 * the lists and resets the corner counter for the next quad. Vertices are not shared: each quad
 * adds six positions, six sequential indices and six UVs.
 */
using UnityEngine;
using System.Collections.Generic;

namespace MeshUtils
{
	public class SquareGenerator
	{
		private Vector3[] positions;
		private Rect uvs;
		private int vectorCounter;
		private List<Vector3> posList;
		private List<int> indList;
		private List<Vector2> uvsList;

		public SquareGenerator()
		{
			Clear();
		}

		public SquareGenerator SetVec(Vector3 vec)
		{
			// A fifth call without Clear runs past the four-slot array.
			this.positions[vectorCounter++] = vec;
			return this;
		}

		public SquareGenerator SetUVs(float left, float right, float top, float bottom)
		{
			uvs = Rect.MinMaxRect(left, bottom, right, top);
			return this;
		}

		public SquareGenerator SetLists(List<Vector3> positions, List<int> indices, List<Vector2> uvs)
		{
			posList = positions;
			indList = indices;
			uvsList = uvs;
			return this;
		}

		public SquareGenerator Generate()
		{

			// Triangles 0-1-2 and 0-2-3. The UVs below follow the same order, so corner 0 gets
			// bottom-left, 1 top-left, 2 top-right and 3 bottom-right.
			posList.Add(positions[0]);
			posList.Add(positions[1]);
			posList.Add(positions[2]);
			posList.Add(positions[0]);
			posList.Add(positions[2]);
			posList.Add(positions[3]);

			// Indices continue from the current index count; with 12 already present, this quad
			// adds 12 to 17.
			int indCount = indList.Count;
			for (int i = 0; i < 6; i++)
				indList.Add(indCount++);

			uvsList.Add(new Vector2(uvs.xMin, uvs.yMin));
			uvsList.Add(new Vector2(uvs.xMin, uvs.yMax));
			uvsList.Add(new Vector2(uvs.xMax, uvs.yMax));
			uvsList.Add(new Vector2(uvs.xMin, uvs.yMin));
			uvsList.Add(new Vector2(uvs.xMax, uvs.yMax));
			uvsList.Add(new Vector2(uvs.xMax, uvs.yMin));

			return this;
		}

		public SquareGenerator Clear()
		{
			posList = null;
			indList = null;
			uvsList = null;
			positions = new Vector3[4];
			vectorCounter = 0;
			return this;
		}
	}
}
