/*
 * Keeps the local save tied to one account (a platform name and an id stored as two ES3 keys) and
 * moves save files to and from a cloud server. Uploads and downloads are only queued by the public
 * calls; DoUpdate, which must run every frame, drives them one request at a time. Upload callbacks
 * live in one queue served head first. Pending downloads live in three index-aligned lists, and
 * one finished request answers every queued entry for the same account. ApplyCloudArchive swaps a
 * downloaded file in as the save and restarts through VLaunchManager, setting cloudArchiveApplied
 * first.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.Networking;

namespace Dalmevia
{
    public class VArchiveModule : VModule
    {
        //存档服务器域名
        const string cloud_url = "https://saves.example";
        //上传存档完整的接口
        const string upload_full_url = cloud_url + "/upload_data_file.php";

        /// <summary>
        /// The single upload in flight, or null when idle. DoUpdate starts the next upload only
        /// after this one is disposed and cleared.
        /// </summary>
        UnityWebRequest _uploadRequest;
        /// <summary>
        /// Pending upload callbacks, oldest first. Each entry stands for one upload of the current
        /// save, and an entry is null when the caller passed no callback.
        /// </summary>
        List<System.Action<bool>> _archiveUploadCallBackList = new List<System.Action<bool>>();
        /// <summary>
        /// The single download in flight. It always serves the account at index 0 of the waiting
        /// lists.
        /// </summary>
        UnityWebRequest _currentDownloadRequest;
        /// <summary>
        /// The platform, id and callback of each waiting download sit at the same index in these
        /// three lists, so every add and every remove must touch all three together.
        /// </summary>
        List<string> _watingPlatformList = new List<string>();
        List<string> _watingIDList = new List<string>();
        List<System.Action<string, string, bool, string>> _waitingLoadCallBackList = new List<System.Action<string, string, bool, string>>();

        /// <summary>
        /// Set when a cloud archive has replaced the save and the core restarts on it, so the new
        /// entry checks the save with the restart check instead of the open check.
        /// </summary>
        public static bool cloudArchiveApplied;

        public VArchiveModule() { }

        /// <summary>
        /// 绑定账号平台名
        /// </summary>
        public string bind_platform_name
        {
            // Reads the key from the default ES3 file on every access and returns an empty string
            // when the key has never been saved.
            get
            {

                if (ES3.KeyExists(EPlayerPrefs.Archive_bind_platform.ToString()))
                {
                    return ES3.Load<string>(EPlayerPrefs.Archive_bind_platform.ToString());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 绑定账号ID
        /// </summary>
        public string bind_platform_id
        {
            get
            {

                // Same lookup as bind_platform_name, for the id key.
                if (ES3.KeyExists(EPlayerPrefs.Archive_bind_id.ToString()))
                {
                    return ES3.Load<string>(EPlayerPrefs.Archive_bind_id.ToString());
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// 为存档绑定账号信息
        /// 注意:如果和已有账号不一致,则不能绑定
        /// </summary>
        /// <param name="platform">身份验证平台名,比如facenook</param>
        /// <param name="id">身份验证ID</param>
        public bool BindAccountInfo(string platform, string id)
        {
            // Both values must be non-empty; otherwise the call logs and returns false without
            // touching storage.
            if (!string.IsNullOrEmpty(platform) && !string.IsNullOrEmpty(id))
            {
                //已经绑定了
                if (bind_platform_name == platform && bind_platform_id == id)
                {
                    // Binding the account that is already bound succeeds with no writes and no
                    // upload queued.
                    return true;
                }
                else
                {
                    //原本是空 现在绑定新账号
                    if (string.IsNullOrEmpty(bind_platform_name) && string.IsNullOrEmpty(bind_platform_id))
                    {
                        // Both keys are written before the upload is queued, because DoUpLoad
                        // refuses to upload while either key is empty.
                        ES3.Save(EPlayerPrefs.Archive_bind_platform.ToString(), platform);
                        ES3.Save(EPlayerPrefs.Archive_bind_id.ToString(), id);

                        if (V.logEnable)
                        {
                            Debug.Log("存档成功认领,平台 " + platform + " id " + id);
                        }

                        //当前本地存储临时文件，显然是之前从云端下载下来的，可以删除掉
                        ES3.DeleteFile(VTools.CalculateMD5Hash(platform + id) + ES3.temporaryFileSuffix);

                        // Queues an upload with no callback, so the newly bound save reaches the
                        // server on a later DoUpdate. Just before this, the temporary download
                        // file for this account is deleted; its name is derived from the same
                        // platform and id.
                        UploadArchive2Cloud();

                        return true;
                    }
                    else
                    {
                        // Reached when a different account is already bound. The binding is left
                        // as it is and the method falls through to return false.
                        Debug.LogError("需要切换存放,请调用别的接口……");
                    }
                }
            }
            else
            {
                Debug.LogError("参数无效……");
            }

            return false;
        }

        public override void DoUpdate()
        {
            base.DoUpdate();

            //执行存档上传的工作流
            //这里采用对回调加队列，是为了避免没及时处理回调
            if (_uploadRequest != null)
            {
                if (_uploadRequest.isDone)
                {
                    // Success means neither a network error nor an HTTP error. The server's reply
                    // text is only logged.
                    bool respone = !_uploadRequest.isNetworkError && !_uploadRequest.isHttpError;

                    if (respone)
                    {
                        if (V.logEnable)
                        {
                            Debug.Log("存档上传成功,result " + _uploadRequest.downloadHandler.text);
                        }

                    }
                    else
                    {
                        Debug.LogError("存档上传错误 error " + _uploadRequest.error);
                    }

                    // The request is disposed and cleared before the callback runs, so the next
                    // queued entry can start on a later frame.
                    _uploadRequest.Dispose();
                    _uploadRequest = null;

                    // The head callback belongs to this request: a request is only started for the
                    // head entry, and that entry is removed only when the request finishes.
                    if (_archiveUploadCallBackList[0] != null)
                    {
                        _archiveUploadCallBackList[0](respone);
                    }

                    _archiveUploadCallBackList.RemoveAt(0);
                }
            }
            else
            {
                if (_archiveUploadCallBackList.Count > 0)
                {
                    // With no request in flight, the head entry gets a new upload. If DoUpLoad
                    // refuses (no bound account or an empty save), that entry is answered false
                    // and dropped at once. Example: three uploads queued with no account bound
                    // fail one per frame over three frames.
                    if (DoUpLoad() == false)
                    {
                        if (_archiveUploadCallBackList[0] != null)
                        {
                            _archiveUploadCallBackList[0](false);
                        }

                        _archiveUploadCallBackList.RemoveAt(0);
                    }
                }
            }

            //对指定存档内容的处理
            //这里采用对回调加队列，是为了避免没及时处理回调
            if (_currentDownloadRequest != null)
            {
                if (_currentDownloadRequest.isDone)
                {
                    // The finished request was started for index 0, so its account is read from
                    // there before any entry is removed.
                    var tempPlatrom = _watingPlatformList[0];
                    var tempId = _watingIDList[0];
                    var fileName = VTools.CalculateMD5Hash(tempPlatrom + tempId) + ES3.temporaryFileSuffix;

                    // The flag is false only for a network error. An HTTP error such as a missing
                    // file still reports true but deletes any earlier temporary file for that
                    // account. The file named in the callback therefore exists only when a
                    // response body was saved.
                    bool respone = !_currentDownloadRequest.isNetworkError;
                    if (_currentDownloadRequest.isNetworkError)
                    {
                        Debug.LogError(_currentDownloadRequest.error);
                    }
                    else if (_currentDownloadRequest.isHttpError)
                    {
                        //服务器没有到存档文件，404错误
                        //如果原本载下来的失败存档中转文件，则要删除掉,否则在应用该账户，游戏会赋值下载回来的错误文件
                        if (ES3.FileExists(fileName))
                        {
                            ES3.DeleteFile(fileName);
                        }
                    }
                    else
                    {
                        // The body is written unencrypted under the temporary-file name derived
                        // from platform and id. BindAccountInfo deletes this same name, and
                        // ApplyCloudArchive looks for it.
                        ES3.SaveRaw(_currentDownloadRequest.downloadHandler.data, fileName, new ES3Settings(ES3.EncryptionType.None, string.Empty));
                    }

                    _currentDownloadRequest.Dispose();
                    _currentDownloadRequest = null;

                    //删除后回退索引，免得删除前后索引变换带来的异常
                    for (int i = 0, len = _watingPlatformList.Count; i < len; i++)
                    {
                        // This one download answers every waiting entry for the same account, and
                        // each answered entry is removed. Stepping i and len back after each
                        // removal keeps the scan on the next entry. Example: entries [A, B, A]
                        // with A finished call both A callbacks and leave [B].
                        if (_watingPlatformList[i] == tempPlatrom && _watingIDList[i] == tempId)
                        {
                            if (_waitingLoadCallBackList[i] != null)
                            {
                                _waitingLoadCallBackList[i](tempPlatrom, tempId, respone, fileName);
                            }

                            _watingPlatformList.RemoveAt(i);
                            _watingIDList.RemoveAt(i);
                            _waitingLoadCallBackList.RemoveAt(i);
                            i--;
                            len--;
                        }
                    }

                }
            }
            else
            {
                // Starts the download for the head entry. The URL joins the server root, the
                // product name, the platform and the derived file name with a .es3 suffix by
                // single slashes, whether or not the root ends in one, and is then escaped.
                if (_watingPlatformList.Count > 0)
                {
                    if (cloud_url.EndsWith("/"))
                    {
                        _currentDownloadRequest = UnityWebRequest.Get(Uri.EscapeUriString(cloud_url + Application.productName + "/" + _watingPlatformList[0] + "/" + VTools.CalculateMD5Hash(_watingPlatformList[0] + _watingIDList[0]) + ".es3"));
                    }
                    else
                    {
                        _currentDownloadRequest = UnityWebRequest.Get(Uri.EscapeUriString(cloud_url + "/" + Application.productName + "/" + _watingPlatformList[0] + "/" + VTools.CalculateMD5Hash(_watingPlatformList[0] + _watingIDList[0]) + ".es3"));
                    }

                    _currentDownloadRequest.SendWebRequest();
                    if (V.logEnable)
                    {
                        Debug.Log("开始下载存档URL:" + _currentDownloadRequest.url);
                    }

                }
            }
        }

        /// <summary>
        /// 上传本地存档到云端
        /// </summary>
        public void UploadArchive2Cloud(Action<bool> callback = null)
        {
            // This only queues the callback. The upload is built from the save as it is when
            // DoUpdate reaches this entry, not as it is now.
            _archiveUploadCallBackList.Add(callback);
        }

        /// <summary>
        /// 执行存档上传
        /// </summary>
        /// <returns></returns>
        bool DoUpLoad()
        {
            //没绑定账号就还不能上传
            if (string.IsNullOrEmpty(bind_platform_name) || string.IsNullOrEmpty(bind_platform_id))
            {
                return false;
            }

            if (_uploadRequest == null)
            {

                //加载本地文件
                var rawData = ES3.LoadRawBytes(new ES3Settings(ES3.EncryptionType.None, string.Empty));
                // The whole default save is read as raw bytes, with encryption turned off in the
                // settings passed. An empty result counts as nothing to upload and fails the
                // entry.
                if (rawData.Length == 0)
                {
                    if (V.logEnable)
                    {
                        Debug.LogWarning("当前存档文件内容为空");
                    }

                    return false;
                }
                else
                {
                    WWWForm form = new WWWForm();
                    //游戏名称
                    form.AddField("gameName", Application.productName);
                    //账号平台名
                    form.AddField("accountPlatform", bind_platform_name);
                    // The id is not sent as a field. It reaches the server only inside the
                    // uploaded file name, which is derived from platform and id and matches the
                    // name the download URL asks for.
                    form.AddBinaryData("archive", rawData, VTools.CalculateMD5Hash(bind_platform_name + bind_platform_id) + ".es3", "application/octet-stream");
                    _uploadRequest = UnityWebRequest.Post(upload_full_url, form);
                    _uploadRequest.SendWebRequest();
                    if (V.logEnable)
                    {
                        Debug.Log("开始上传存档," + VTools.CalculateMD5Hash(bind_platform_name + bind_platform_id) + ".es3");
                    }

                    return true;

                }

            }

            return false;
        }

        /// <summary>
        /// 应用云端存档。更换使用的存档
        /// （必须是另外的平台和ID）
        /// 
        /// </summary>
        /// <param name="platform"></param>
        /// <param name="id"></param>
        public void ApplyCloudArchive(string platform, string id)
        {

            //云端下载下来的存档文件名
            var cloudArchiveFileName = VTools.CalculateMD5Hash(platform + id) + ES3.temporaryFileSuffix;
            // Nothing happens for an empty platform or id, or when the requested account is
            // already the bound one.
            if (!string.IsNullOrEmpty(platform) && !string.IsNullOrEmpty(id))
            {
                //绑定的账号和玩家想要切换的账号不同时
                if (bind_platform_name != platform || bind_platform_id != id)
                {
                    //如果设置了存档中转流程。那就设置
                    if (VLaunchManager.instance != null)
                    {

                        //删除原本的存档文件
                        ES3.DeleteFile();
                        //将云端文件替换原本的存档文件
                        if (ES3.FileExists(cloudArchiveFileName))
                        {
                            // The default save is deleted first and then replaced by the
                            // downloaded file when one exists. Without a download, a new save
                            // starts that holds only the two binding keys of the requested
                            // account.
                            ES3.RenameFile(cloudArchiveFileName, new ES3Settings().path);
                            ES3.DeleteFile(cloudArchiveFileName);
                        }
                        else
                        {
                            ES3.Save(EPlayerPrefs.Archive_bind_platform.ToString(), platform);
                            ES3.Save(EPlayerPrefs.Archive_bind_id.ToString(), id);
                        }
                        // The flag is set before ReStart so that the restarted entry can see the
                        // save was replaced.
                        cloudArchiveApplied = true;
                        VLaunchManager.instance.ReStart();
                    }
                    else
                    {
                        // Without a VLaunchManager nothing is deleted or changed, and the current
                        // save stays in place.
                        Debug.LogError("无法重启游戏，不能更换存档……");
                    }
                }
            }

        }

        /// <summary>
        /// 下载指定平台Id的云端存档
        /// </summary>
        /// <param name="platform"></param>
        /// <param name="id"></param>
        public void DownloadSpecifyArchive(string platform, string id, Action<string, string, bool, string> callBack)
        {
            // Invalid input is logged and not queued, so its callback is never called.
            if (string.IsNullOrEmpty(platform) == false && string.IsNullOrEmpty(id) == false)
            {
                _watingPlatformList.Add(platform);
                _watingIDList.Add(id);
                _waitingLoadCallBackList.Add(callBack);
            }
            else
            {
                Debug.LogError("参数无效");
            }
        }
    }
}
