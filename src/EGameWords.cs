/// <summary>
/// Text sheet keys, grouped by panel like the literal keys elsewhere: 102xxx shop and tips, 103xxx
/// pause, 105xxx revive, 110xxx gift tips, 112xxx store errors, 121xxx about us, 122xxx data error.
/// </summary>
public enum EGameWords
{
    network_word = 102009,
    remopadsBtn = 102005,
    superAiming_title = 102019,
    pause_words = 103001,
    revive_over_title = 105001,
    revive_over_content = 105002,
    revive_currency_btn = 105003,
    reward_title = 110001,
    reward_content = 110002,
    network_shop = 112005,
    abountUS_title = 121001,
    abountUS_version = 121002,
    abountUS_phone = 121003,
    abountUS_email = 121004,
    abountUS_qq = 121005,
    abountUS_wechat = 121006,
    account_WCname = 121007,
    aboutus_left_btn = 121008,
    dataerror_title = 122001,
    dataerror_right_btn = 122002,
    dataerror_right_btn2 = 122003,
    errorcode_hostdata_cant_get = 122004,
    errorcode_data_loss = 122005,
    errorcode_inthegameing = 122006,
}
