/*
 * A block whose death shows effect 10007 and plays the bomb sound, runs the base death and
 * scoring, then hits the 3x3 area around it.
 */
using UnityEngine;
using Dalmevia;

public class RoundBoomBlock : BaseBlock
{
    public RoundBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.RoundBoomBlock, blockMgr, scene, 10020)
    {
        uiInfo.gameobject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        VEffect effect = new VEffect(10007, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
        V.AudioModule().Play((int)SoundID.BOMB);

        base.Deal2DeadAndCalScore();

        // Covers columns column-1 to column+1, each over rows row-1 to row+1. At row 4, column 2
        // that means columns 1 to 3 and rows 3 to 5.
        _blockMgr.HitBlocksByColumn(column-1, row - 1, row + 1, 0, true);
        _blockMgr.HitBlocksByColumn(column, row - 1, row + 1, 0, true);
        _blockMgr.HitBlocksByColumn(column + 1, row - 1, row + 1, 0, true);
    }
}
