/*
 * A pooled label parented to a block's transform that shows the block's number at creation.
 * num_text exposes the Text so other code can change it later.
 */
using UnityEngine;
using UnityEngine.UI;
using Dalmevia;

public class BlockUIComponent : VPoolUIComponent
{
    private MBlockInfoCompView MV = null;

    public BlockUIComponent(BaseBlock block) : base("block_info_component", block.transform)
    {
        MV = GetView<MBlockInfoCompView>();

        MV.num_text.text = block.number.ToString();
        MV.num_text.color = new Color(0.14901961f, 0.14901961f, 0.17254902f);
        MV.num_text.fontSize = 40;
        MV.num_text.transform.localScale = Vector3.one * 0.009024139f;
        // The label sits at the block's origin, offset by -0.5 on z.
        MV.num_text.transform.localPosition = new Vector3(0, 0, -0.5f);
    }

    public Text num_text
    {
        get
        {
            return MV.num_text;
        }
    }
}
