/*
 * A block whose death shows effect 10009 and plays the bomb sound, runs the base death and
 * scoring, and then asks the manager to hit its row.
 */
using UnityEngine;
using Dalmevia;

public class RowBoomBlock : BaseBlock
{
    public RowBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.RowBoomBlock, blockMgr, scene, 10018)
    {
        // The label is centred on the block.
        uiInfo.gameobject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        VEffect effect = new VEffect(10009, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
        V.AudioModule().Play((int)SoundID.BOMB);
        
        base.Deal2DeadAndCalScore();

        _blockMgr.HitBlocksByRow(row,0,true);
    }
}
