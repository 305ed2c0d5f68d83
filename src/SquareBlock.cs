/*
 * A plain square block whose number label sits at its centre.
 */
using UnityEngine;

public class SquareBlock : BaseBlock
{
    public SquareBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.Square, blockMgr, scene, 10001)
    {
        uiInfo.gameobject.transform.localPosition = Vector3.zero;
    }
}
