/*
 * A triangle block whose number label is shifted 0.2 left and 0.2 down from its centre.
 */
using UnityEngine;

public class TriangleBL : BaseBlock
{
    public TriangleBL(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.TriangleBL, blockMgr, scene, 10004)
    {
        uiInfo.gameobject.transform.localPosition = new Vector2(-0.2f,-0.2f);
    }
}
