/*
 * A triangle block whose number label is shifted 0.2 right and 0.2 down from its centre.
 */
using UnityEngine;

public class TriangleBR : BaseBlock
{
    public TriangleBR(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.TriangleBR, blockMgr, scene, 10005)
    {
        uiInfo.gameobject.transform.localPosition = new Vector2(0.2f, -0.2f);
    }
}
