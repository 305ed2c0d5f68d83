/*
 * Displays one task row: the constructor binds an MTask and fills the row through InitComp. The
 * task's state decides whether the action button claims a reward or goes to the task's action, or
 * is hidden behind the finished image. Claiming adds coins, advances the task and rebuilds the row
 * in place.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Dalmevia;

public class MTaskComp : VPoolUIComponent
{
    private MTaskCompView MV;
    private MTask _task;
    private MTaskInfo _info;
    private Image _btnImage;

    public MTaskComp(MTask task,Transform parent) : base("task_comp",parent)
    {
        _task = task;
        MV = GetView<MTaskCompView>();
        _btnImage = MV.act_button.GetComponent<Image>();
        InitComp();
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
        MV.act_button.onClick.RemoveAllListeners();
    }

    //任务跳转
    private void OnPlayGame()
    {
        _task.GoToAction();
    }
    
    //领取任务奖励
    private void OnReceiveReward()
    {
        // The reward is read before the task is advanced, so the coin tip shows the amount that
        // was actually added.
        int coin = _task.preTaskData.reward;
        int reopenTaskKey = _task.preTaskData.key;
        V.ArchiveModule<MArchiveModule>().GameCoin += coin;
        _task.PlayerGotReward();
        // InitComp adds a listener on every call, so the old one is removed first; without this,
        // one click would run both the claim and the new handler.
        MV.act_button.onClick.RemoveAllListeners();
        _task.AutoChangeTaskInfo();
        InitComp();
        
        V.UIModule().OpenPanel<MGiftTipsPanel>(true,loadArgs:new GiftTipsArgs(EGiftType.Coin,coin,VTools.GetLanguageText(110001),
            VTools.GetLanguageText(110002)));
    }

    public void InitComp()
    {
        MV.num_text.text = "+ " + _task.preTaskData.reward;
        _info = _task.GetReadOnlyTaskInfo();
        MV.content_text.text = _task.describe;
        // The float cast avoids integer division; example: preValue 3 of animValue 10 gives 0.3
        // and shows 3/10.
        MV.bar_slider.value = (float) _info.preValue / _info.animValue; 
        MV.pro_text.text = _info.preValue + "/" + _info.animValue;

        // Claimable takes precedence over all-finished; only when neither holds does the button
        // route to the task's action.
        if (_task.IsCanGetReward())        //可领取
        {
            MV.act_button.gameObject.SetActive(true);
            MV.finished_image.gameObject.SetActive(false);
            MV.act_text.text = VTools.GetLanguageText(117002);//领取
            MV.act_button.onClick.AddListener(OnReceiveReward); 
            _btnImage.color = new Color32(37,182,197,255);
        }
        else
        {
            if (_task.IsAllFinished())     //任务全部做完
            {
                MV.act_button.gameObject.SetActive(false);
                MV.finished_image.gameObject.SetActive(true);
            }
            else
            {
                MV.act_button.gameObject.SetActive(true);
                MV.finished_image.gameObject.SetActive(false);
                MV.act_button.onClick.AddListener(OnPlayGame);
                MV.act_text.text = VTools.GetLanguageText(117003); //去完成
                _btnImage.color = new Color32(28,183,131,255);

            }
        }
      
      
    }
}
