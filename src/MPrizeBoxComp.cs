/*
 * Wraps a pooled prize box UI component. It caches its view and the Animator of its GameObject in
 * the constructor. ResetSelf puts the box back to the closed look, and ShowSelfEffect hides both
 * box images and plays the "directGem" animation with the reward count.
 */
using Dalmevia;
using UnityEngine;
using UnityEngine.UI;

public class MPrizeBoxComp : VPoolUIComponent
{
    private MPrizeBoxCompView MV;
    private Animator animator;
    public MPrizeBoxComp(Transform parent)
        : base("prizebox_comp", parent)
    {
        MV = GetView<MPrizeBoxCompView>();
        animator=gameobject.GetComponent<Animator>();
    }

    public MPrizeBoxCompView GetMV
    {
        get { return MV; }
    }
    public Animator GetAnim
    {
        get { return animator; }
    }

    /// <summary>
    /// Does nothing once the component is destroyed or has no view. The Animator is disabled first
    /// so the image visibility and white colours set afterwards are not overwritten by the
    /// animation.
    /// </summary>
    public void ResetSelf()
    {
        if (!isDestroyed && MV != null)
        {
            animator.enabled = false;
            MV.closebox_image.gameObject.SetActive(true);
            MV.closebox_image.color = Color.white;
            MV.openbox_image.gameObject.SetActive(false);
            MV.openbox_image.color = Color.white;

            MV.gemray_recttransform.gameObject.SetActive(false);
            MV.gemray_image.color = Color.white;
        }
    }

    /// <summary>
    /// 开启宝箱特效
    /// </summary>
    public void ShowSelfEffect(int reward)
    {
        MV.openbox_image.gameObject.SetActive(false);
        MV.closebox_image.gameObject.SetActive(false);
        animator.enabled = true;
        animator.Play("directGem");
        MV.gem_text.text = "x" + reward;
    }
}
