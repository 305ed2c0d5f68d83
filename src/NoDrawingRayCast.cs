/*
 * A UI Graphic that draws nothing, since its mesh is empty and dirty marks are ignored, yet it can
 * still receive raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class NoDrawingRayCast : Graphic
{
    public override void SetMaterialDirty()
    {
    }

    public override void SetVerticesDirty()
    {
    }

    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
