/*
 * A pooled floating score label. It shows "+score" in yellow at the given position, then each
 * frame moves 10% of the remaining way to a point 1 unit above, and destroys itself once within
 * 0.05.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class BlockScoreComponent : VPoolUIComponent
{
    private Vector3 _aimPos = Vector3.zero;
    private MScoreCompView MV = null;

    public BlockScoreComponent(Transform parent, Vector3 position, int score) : base("score_component", parent)
    {
        MV = GetView<MScoreCompView>();

        MV.score_text.text = "+" + score;
        MV.score_text.fontSize = 40;
        MV.score_text.color = Color.yellow;
        MV.score_text.transform.localScale = Vector3.one * 0.009024139f;
        MV.score_text.transform.position = position + new Vector3(0.0f, 0.0f, -0.5f);
        _aimPos = MV.score_text.transform.position + new Vector3(0.0f, 1.0f,0.0f);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if(MV.score_text.transform!= null)
        {
            MV.score_text.transform.position = Vector3.Lerp(MV.score_text.transform.position, _aimPos, 0.1f);
        }

        // The gap shrinks by a factor of 0.9 each frame, so from 1 unit it falls below 0.05 after
        // 29 frames.
        if (Vector3.Distance(MV.score_text.transform.position, _aimPos) < 0.05f)
        {
            DoDestroy();    
        }
    }

    public override void DoDestroy()
    {
        // Alpha is set back to 1 before the component is handed back to the pool.
        Color color = MV.score_text.color;
        color.a = 1.0f;
        MV.score_text.color = color;
        base.DoDestroy();
    }
}
