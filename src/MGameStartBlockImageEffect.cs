/*
 * Replaces the Image's mesh with flat quads and triangles in one tint. RefreshImageEffect stores
 * the shapes and marks the Image dirty, so UI rebuilds the mesh and calls ModifyMesh with the new
 * data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MGameStartBlockImageEffect : BaseMeshEffect {

    Dictionary<int, Vector2[]> Dict2BlocksVector;

    public Image selfImage;

    public Color32 color32;

    public void RefreshImageEffect(Dictionary<int, Vector2[]> keyValues)
    {
        Dict2BlocksVector = keyValues;
        selfImage.SetAllDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        vh.Clear();
        // Clearing first drops the Image's own sprite quad. A null or empty dictionary leaves
        // nothing drawn.
        if (Dict2BlocksVector != null && Dict2BlocksVector.Count > 0)
        {
            int tempIndex = 0;
            // Entries are read by loop index, so keys must be 0 to Count-1. A missing key throws
            // KeyNotFoundException.
            for (int i = 0; i < Dict2BlocksVector.Count; i++)
            {
                Vector2[] dt2Pos = Dict2BlocksVector[i];
                // Four points become triangles 0-1-2 and 0-2-3, so the points must go around the
                // quad in order. Three points make one triangle, and other lengths are skipped.
                // tempIndex is the first vertex of the current shape.
                if (dt2Pos.Length == 4)
                {
                    vh.AddVert(dt2Pos[0], color32, new Vector2(0f, 0f));
                    vh.AddVert(dt2Pos[1], color32, new Vector2(0f, 1f));
                    vh.AddVert(dt2Pos[2], color32, new Vector2(1f, 1f));
                    vh.AddVert(dt2Pos[3], color32, new Vector2(1f, 0f));

                    vh.AddTriangle(tempIndex + 0, tempIndex + 1, tempIndex + 2);
                    vh.AddTriangle(tempIndex + 0, tempIndex + 2, tempIndex + 3);
                    tempIndex += 4;
                }
                else if (dt2Pos.Length == 3)
                {
                    vh.AddVert(dt2Pos[0], color32, new Vector2(0f, 0f));
                    vh.AddVert(dt2Pos[1], color32, new Vector2(0f, 1f));
                    vh.AddVert(dt2Pos[2], color32, new Vector2(1f, 1f));
                    vh.AddTriangle(tempIndex + 0, tempIndex + 1, tempIndex + 2);
                    tempIndex += 3;
                }
            }

        }
    }
}
