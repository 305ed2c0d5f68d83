/*
 * A triangle block whose number label is shifted 0.2 left and 0.2 up from its centre.
 */
using UnityEngine;

public class TriangleTL : BaseBlock
{
    public TriangleTL(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.TriangleTL, blockMgr, scene, 10006)
    {
        uiInfo.gameobject.transform.localPosition = new Vector2(-0.2f, 0.2f);
    }
}
