/*
 * A block whose death shows effect 10008 and plays the bomb sound, then runs the base death and
 * scoring, and then asks the manager to hit its column.
 */
using UnityEngine;
using Dalmevia;

public class ColumnBoomBlock : BaseBlock
{
    public ColumnBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.ColumnBoomBlock, blockMgr, scene, 10017)
    {
        // The number label sits at the block's centre.
        uiInfo.gameobject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        VEffect effect = new VEffect(10008, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
        V.AudioModule().Play((int)SoundID.BOMB);
        
        base.Deal2DeadAndCalScore();

        _blockMgr.HitBlocksByColumn(column,0,true);
    }
}
