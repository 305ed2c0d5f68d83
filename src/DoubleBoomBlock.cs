/*
 * A block whose death shows two effects and plays the bomb sound, runs the base death and scoring,
 * and then asks the manager to hit both its row and its column.
 */
using UnityEngine;
using Dalmevia;

public class DoubleBoomBlock : BaseBlock
{
    public DoubleBoomBlock(int number, int row, int column, BaseBlockMgr blockMgr, GameScene scene) 
        : base(number, row, column, (int)EntityType.DoubleBoomBlock, blockMgr, scene, 10019)
    {
        uiInfo.gameobject.transform.localPosition = Vector3.zero;
    }

    protected override void Deal2DeadAndCalScore()
    {
        VEffect effect = new VEffect(10008, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
        effect = new VEffect(10009, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
        V.AudioModule().Play((int)SoundID.BOMB);
        
        base.Deal2DeadAndCalScore();

        // Both sweeps pass the same extra arguments that the single row and column bomb blocks
        // use.
        _blockMgr.HitBlocksByRow(row,0,true);
        _blockMgr.HitBlocksByColumn(column,0,true);
    }
}
