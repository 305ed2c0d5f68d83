/*
 * A prop that reacts to any contact not on the edge layer. It marks itself touched, replays its
 * animation child from the start, asks the manager to hit its column with 1, plays its hit sound
 * and starts a size pulse. An edge contact destroys it at once.
 */
using UnityEngine;
using Dalmevia;

public class RaycastPropC : BaseProp
{
    private Animator _animator;

    public RaycastPropC(int row, int column, BaseBlockMgr baseBlockMgr, GamingScene scene) : base(10011, row, column, (int)EntityType.RaycastPropC, baseBlockMgr, scene)
    {

    }

    protected override void InitGameObject()
    {
        base.InitGameObject();

        if (asyncGameObject != null)
        {
            // Searches the whole hierarchy, inactive objects included, for the first child with
            // that name and keeps it hidden until a hit.
            Transform[] childTrans = asyncGameObject.transform.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < childTrans.Length; i++)
            {
                if(childTrans[i].gameObject.name == "shexian")
                {
                    _animator = childTrans[i].GetComponent<Animator>();
                    if(_animator != null)
                    {
                        _animator.gameObject.SetActive(false);
                    }
                    break;
                }
            }
        }
    }

    protected override void OnTriggerEnter2D(Collider2D obj)
    {
        base.OnTriggerEnter2D(obj);

        if (obj.gameObject.layer != (int)VLayer.Edge)
        {
            _isTouch = true;
            if (_animator != null)
            {
                if(!_animator.gameObject.activeSelf)
                {
                    _animator.gameObject.SetActive(true);
                }
                _animator.Play("shexian", 0, 0f);
            }
            _blockMgr.HitBlocksByColumn(this.column, 1);
            V.AudioModule().Play(_rowData.hitaudio);

            // A pulse starts only if none is running, so repeated hits do not extend it.
            if(_scaleCount < 0)
            {
                _scaleCount = 3;
            }
        }
        else
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        if (_animator != null)
        {
            _animator.gameObject.SetActive(false);
        }

        base.DoDestroy();
    }

    public override void UpdateRowState()
    {
        // Counting down before the base check means a prop with deadLine 1 goes on its first row
        // update. A touched prop lasts until the next row update, so it can be hit several times
        // meanwhile.
        _propExist-- ;
        base.UpdateRowState();
    }
}
