/*
 * Shows a two-button confirm dialog. Open fills the title, body and button labels from an
 * MConfirmArgs passed as the first argument. Either button runs its optional action and then
 * closes the panel. DoStart must run before Open, because it fetches the view that Open writes to.
 */
using System;
using UnityEngine;
using Dalmevia;

public class MConfirmPanel : MPanel
{

    MConfirmPanelView MV;
	private MConfirmArgs _args;

    public MConfirmPanel() : base("confirm_panel")
    {
    }

    public override void DoStart()
    {
        base.DoStart();
        MV = GetView<MConfirmPanelView>();

        MV.left_button.onClick.AddListener(OnLeftAction);
		MV.right_button.onClick.AddListener(OnRightAction);
    }

    public override void Open(bool direct = false, params object[] args)
    {
        base.Open(direct, args);
		
		// args[0] must be an MConfirmArgs; any other value gives null here, and the next line then
		// throws.
		_args = args[0] as MConfirmArgs;
		
        MV.title_text.text = _args.titleStr;
		MV.content_text.text = _args.contentStr;
		MV.left_text.text = _args.leftStr;
		MV.right_text.text = _args.rightStr;
    }

    void OnLeftAction()
    {
		// A null action is skipped, and a set action runs before the panel closes.
		if (_args.leftAct != null)
		{
			_args.leftAct();
		}
		
		V.UIModule().ClosePanel<MConfirmPanel>();
    }

    void OnRightAction()
    {
		if (_args.rightAct != null)
		{
			_args.rightAct();
		}
		
        V.UIModule().ClosePanel<MConfirmPanel>();
    }

}

public class MConfirmArgs
{
	public readonly Action leftAct;
	public readonly Action rightAct;
	public readonly string titleStr;
	public readonly string contentStr;
	public readonly string leftStr;
	public readonly string rightStr;
	
	public MConfirmArgs(Action leftAct, Action rightAct, string titleStr, string contentStr, string leftStr, string rightStr)
	{
		this.leftAct = leftAct;
		this.rightAct = rightAct;
		this.titleStr = titleStr;
		this.contentStr = contentStr;
		this.leftStr = leftStr;
		this.rightStr = rightStr;
	}
}
