/*
 * A triangle block whose number label is shifted 0.2 right and 0.2 up from its centre.
 */
using UnityEngine;

public class TriangleTR : BaseBlock
{
    public TriangleTR(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.TriangleTR, blockMgr, scene, 10007)
    {
        uiInfo.gameobject.transform.localPosition = new Vector2(0.2f, 0.2f);
    }
}
