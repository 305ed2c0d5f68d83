/*
 * A grid prop that destroys itself with its dead effect on any trigger contact. A contact from
 * anything not on the edge layer first adds a new ball at the contacting object's position and
 * plays the configured hit sound, if that audio row exists.
 */
using UnityEngine;
using Dalmevia;

public class AddBallProp : BaseProp
{
    public AddBallProp(int row, int column, BaseBlockMgr baseBlockMgr, GamingScene scene) : base(10002, row,column, (int)EntityType.AddBallProp, baseBlockMgr, scene)
    {
    }

    protected override void OnTriggerEnter2D(Collider2D obj)
    {
        if (obj.gameObject.layer != (int)VLayer.Edge)
        {
            (this.ownerScene as GamingScene).ballMgr.AddNewBall(obj.gameObject.transform.position,true);

            AudioRowData soundData = V.Pool<VSheetDataPool>().GetSheet<AudioSheetData>().GetRowData(_rowData.hitaudio);
            if (soundData != null)
            {
                V.AudioModule().Play(soundData.key);
            }
        }
        ShowNormalDeadEffect();
        DoDestroy();
    }

    public override void ShowNormalDeadEffect()
    {
        base.ShowNormalDeadEffect();
        // The hit effect named by the sheet row is placed at the prop's position and handed to the
        // scene.
        VEffect effect = new VEffect(rowData.hiteffect, true);
        effect.transform.position = this.transform.position;
        (ownerScene as GamingScene).AddEffect(effect);
    }
}
