/*
 * Shows a data error dialog for an error code passed in at open. Open takes an ErrorCode from the
 * first argument. CheckErrorResult maps the code's range to a message and to the right button's
 * action, which is either closing the panel or quitting the application. The left button composes
 * a contact email that carries the same code.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dalmevia;

public class MDataErrorPanel : MPanel {

    public class ErrorCode {
        public int error;
        public ErrorCode(int result) {
            error = result;
        }
    }

    private MDataErrorPanelView MV;
    public MDataErrorPanel() : base("dataerror_panel", MPanelType.Middle, 100) {

    }

    ErrorCode _errorCode;
    public override void DoStart() {
        base.DoStart();
        MV = GetView<MDataErrorPanelView>();
        MV.left_button.onClick.AddListener(OnContactUs);
    }

    public override void Open(bool direct = false, params object[] args) {
        base.Open(direct, args);
        // args[0] must be an ErrorCode. With no argument this line throws; with another type
        // _errorCode becomes null and the next line throws.
        _errorCode = args[0] as ErrorCode;
        CheckErrorResult(_errorCode.error);
    }

    public override void UpdateLanguage() {
        MV.title_text.text = VTools.GetLanguageText((int)(EGameWords.dataerror_title));
        MV.left_text.text = VTools.GetLanguageText((int)(EGameWords.aboutus_left_btn));
    }

    private void OnContactUs() {
        string content = "(Please Don't Delete)DataError Commit. ErrorCode: " + _errorCode.error + " .\n\nThanks for your help!";
        MagicSDKUtil.SendEmailToUS(content);
    }

    private void OnQuiteGame() {
        Application.Quit();
    }

    private void OnClosePanel() {
        V.UIModule().ClosePanel<MDataErrorPanel>();
    }

    private void CheckErrorResult(int result) {
        bool IsQuite = false;
        string content = string.Empty;
        // Codes 1-9 mean host data couldn't be fetched and 10-19 mean data loss. Codes 20-29
        // switch the right button to quitting, so 25 shows the in-game message with a quit button.
        // Zero, negatives and 30 or more leave the content empty with a close button.
        if (result > 0 && result < 10) {
            content = VTools.GetLanguageText((int)(EGameWords.errorcode_hostdata_cant_get));
        } else if (result >= 10 && result < 20) {
            content = VTools.GetLanguageText((int)(EGameWords.errorcode_data_loss));
        } else if (result >= 20 && result < 30) {
            IsQuite = true;
            content = VTools.GetLanguageText((int)(EGameWords.errorcode_inthegameing));
        }
        // Clearing first matters because the panel can reopen with a different code, and the close
        // and quit actions would otherwise pile up on one button.
        MV.right_button.onClick.RemoveAllListeners();
        if (IsQuite) {
            MV.right_button.onClick.AddListener(OnQuiteGame);
            MV.right_text.text = VTools.GetLanguageText((int)(EGameWords.dataerror_right_btn2));
        }
        else {
            MV.right_button.onClick.AddListener(OnClosePanel);
            MV.right_text.text = VTools.GetLanguageText((int)(EGameWords.dataerror_right_btn));
        }

        MV.content_text.text = content;
    }

}
