/*
 * Draws white quads from a dictionary of four-point shapes in place of the Image's mesh.
 * RefreshImageEffect stores the shapes and marks the Image dirty so ModifyMesh runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MGameStartPropImageEffect : BaseMeshEffect
{

    Dictionary<int, Vector2[]> Dict2BlocksVector;

    public Image selfImage;

    public void RefreshImageEffect(Dictionary<int, Vector2[]> keyValues)
    {
        Dict2BlocksVector = keyValues;
        selfImage.SetAllDirty();
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        vh.Clear();
        if (Dict2BlocksVector != null && Dict2BlocksVector.Count > 0)
        {
            int tempIndex = 0;
            for (int i = 0; i < Dict2BlocksVector.Count; i++)
            {
                // Keys must run 0 to Count-1. Entries without exactly four points add no vertices,
                // so tempIndex stays aligned with the vertices added.
                Vector2[] dt2Pos = Dict2BlocksVector[i];
                if (dt2Pos.Length == 4)
                {
                    vh.AddVert(dt2Pos[0], Color.white, new Vector2(0f, 0f));
                    vh.AddVert(dt2Pos[1], Color.white, new Vector2(0f, 1f));
                    vh.AddVert(dt2Pos[2], Color.white, new Vector2(1f, 1f));
                    vh.AddVert(dt2Pos[3], Color.white, new Vector2(1f, 0f));

                    vh.AddTriangle(tempIndex + 0, tempIndex + 1, tempIndex + 2);
                    vh.AddTriangle(tempIndex + 0, tempIndex + 2, tempIndex + 3);
                    tempIndex += 4;
                }
            }

        }
    }
}
