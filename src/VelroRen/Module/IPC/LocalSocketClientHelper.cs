/*
 * Keeps one client link to a controller on the loopback address and exchanges framed binary
 * messages with it. Every frame in either direction starts with a header and an Int32 command,
 * followed by that command's fields as BinaryWriter writes them. Connect starts a reader thread
 * that opens the socket, sends a hello and then loops, handing each incoming command to casting,
 * file-transfer, lock-state and ability handlers, several of them on the WPF UI thread. The Send
 * methods write through the same writer from whatever thread calls them, and most do nothing until
 * the reader thread has created it. The process kills itself when the controller asks it to
 * disconnect or when the socket drops.
 */
using CommonLib.Constant;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Media.Effects;
using ObreRen.Constant;
using ObreRen.Module.TCCP.Models;
using ObreRen.Utils;
using VelroRen.Module.TCCP.FileTransfer;

namespace VelroRen.Module.IPC
{
    /// <summary>
    /// Lazy singleton. The socket, stream, reader and writer are set once by the reader thread in
    /// LocalSocketClientRun, so a Send call made before that thread has connected finds _writer
    /// null and sends nothing.
    /// </summary>
    class LocalSocketClientHelper
    {


        private TcpClient _tcpClient;
        private NetworkStream _networkStream;
        private BinaryReader _reader;
        private BinaryWriter _writer;
        /// <summary>
        /// Runs LocalSocketClientRun; Disconnect aborts it.
        /// </summary>
        private Thread _clientRunThread;

        /// <summary>
        /// Created on first access under the lock; the second null check stops two threads that
        /// both saw null from each building an instance.
        /// </summary>
        public static LocalSocketClientHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (obj)
                    {
                        if (_instance == null)
                        {
                            _instance = new LocalSocketClientHelper();
                        }
                    }
                }

                return _instance;
            }
        }
        /// <summary>
        /// Returns at once: connecting, the hello and all reading happen on the new thread, so a
        /// refused connection is raised on that thread and not to the caller.
        /// </summary>
        public void Connect(int port)
        {
            // The ip string is only logged; the socket itself connects to IPAddress.Loopback.
            string ip = "127.0.0.1";
            ObreRen.Utils.Log.DTccp("Connect ip:{0}, port:{1}", ip, port);
            _clientRunThread = new Thread(LocalSocketClientRun);
            // The port is boxed as object for the parameterized thread start and unboxed again in
            // LocalSocketClientRun.
            _clientRunThread.Start(port);
        }

        /// <summary>
        /// Stops the reader thread first so it no longer reads, then closes the client, which also
        /// closes the stream that the reader and writer wrap.
        /// </summary>
        public void Disconnect()
        {
            ObreRen.Utils.Log.DTccp("Disconnect");
            _clientRunThread?.Abort();
            _tcpClient?.Close();

        }
        /// <summary>
        /// Reads frames until a disconnect command clears bLoop, the controller closes the socket or
        /// the client reports disconnected; an exception inside one frame is logged and the loop
        /// goes on to read the next header.
        /// </summary>
        private void LocalSocketClientRun(object obj)
        {
            int port = (int)obj;
            _tcpClient = new TcpClient();
            _tcpClient.Connect(IPAddress.Loopback, port);
            _networkStream = _tcpClient.GetStream();
            _writer = new BinaryWriter(_networkStream);
            // Reader and writer share one NetworkStream: this loop reads from it while Send
            // methods on other threads write to it.
            _reader = new BinaryReader(_networkStream);

            bool bLoop = true;
            // The hello is the first frame sent, before any command is read.
            SendHello();
            while (bLoop && _tcpClient?.Connected == true)
            {
                try
                {
                    // Each frame begins with four bytes compared against the ASCII text CAST; on a
                    // mismatch no body is read and the next four bytes are treated as a header.
                    // Fewer than four bytes means the controller has closed the socket.
                    byte[] header = _reader.ReadBytes(4);
                    if (header.Length < 4)
                    {
                        break;
                    }
                    string strHeader = Encoding.UTF8.GetString(header);
                    if ("CAST".Equals(strHeader))
                    {
                        // The command is an Int32 in BinaryReader's little-endian order; the
                        // fields after it depend on the command, and an unknown command reads
                        // nothing more.
                        int cmd = _reader.ReadInt32();
                        switch (cmd)
                        {
                            // Order matters here: casting is torn down and IS_CASTING is reported
                            // false before the ack is written, then a 300 ms pause follows before
                            // the process is killed on the UI thread.
                            case LocalSocketConstant.CMD_S2C_DISCONNECT:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_DISCONNECT");
                                bLoop = false;
                                TccpLibHelper.Instance.TearDown();
                                SendIsCasting(false);
                                SendDisconnectAck();
                                Thread.Sleep(300);
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    ObreRen.Utils.Log.D("Kill cast process");
                                    // Kill ends the process while Dispatcher.Invoke is still
                                    // waiting, so on this path the code after the loop is never
                                    // reached.
                                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                                });
                                break;
                            // Dispatcher.Invoke blocks this reader thread until the callback
                            // returns, so the SDK port and the two IP strings read inside it are
                            // still consumed before the next header, also when the cast is skipped.
                            case LocalSocketConstant.CMD_S2C_CAST:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_CAST");
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    int sdkPort = _reader.ReadInt32();
                                    string remoteIp = _reader.ReadString();
                                    string localIp = _reader.ReadString();
                                    // IS_CASTING is set by SendIsCasting(true), which runs before
                                    // TccpLibConnect, so a second cast command that arrives later
                                    // takes this branch.
                                    if (App.IS_CASTING)
                                    {
                                        ObreRen.Utils.Log.D("already cast, skip");
                                        return;
                                    }
                                    App.SDK_PORT = sdkPort;
                                    App.P2P_REMOTE_IP = remoteIp;
                                    App.P2P_LOCAL_IP = localIp;
                                    Log.D("SDK端口:" + App.SDK_PORT + "  手机P2P IP:" + App.P2P_REMOTE_IP + "  本地P2P IP端口:" + App.P2P_LOCAL_IP);
                                    SendIsCasting(true);
                                    PhoneWindowUtils.Instance.TccpLibConnect(App.SDK_PORT);
                                });
                                break;
                            // Reopens the main screen with the port and addresses kept from the
                            // earlier CAST; this command carries no payload.
                            case LocalSocketConstant.CMD_S2C_RECAST:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_RECAST");
                                App.Current.Dispatcher.Invoke(() =>
                                {
                                    if (App.IS_CASTING)
                                    {
                                        ObreRen.Utils.Log.D("already cast, skip");
                                        return;
                                    }                                   
                                    SendIsCasting(true);
                                    PhoneWindowUtils.Instance.OpenMainScreen();
                                });
                                break;
                            case LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_IN:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_IN");
                                FileTransferInHelper.Instance.CancelFileTransfer();
                                break;
                            case LocalSocketConstant.CMD_S2C_CANCEL_FILE_TRANSFER_OUT:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_OUT");
                                FileTransferOutHelper.Instance.CancelFileTransfer();
                                break;
                            // Handled the same way as an outgoing-transfer cancel.
                            case LocalSocketConstant.CMD_S2C_CANCEL_U_DISK:
                                Log.D("LocalSocketClientHelper receive CMD_S2C_CANCEL_FILE_TRANSFER_OUT");
                                FileTransferOutHelper.Instance.CancelFileTransfer();
                                break;
                            // The payload is a length-prefixed string followed by a one-byte
                            // boolean; a true display-lock flag stores 0 and false stores 1, the
                            // same 0/1 value that CMD_60001 reads directly.
                            case LocalSocketConstant.CMD_S2C_LOCAL_NAME:
                                {
                                    App.UserName = _reader.ReadString();
                                    Log.D("用户名" + App.UserName);

                                    bool isDisplayLock = _reader.ReadBoolean();
                                    Log.D("isDisplayLock{0}", isDisplayLock.ToString());
                                    if (isDisplayLock)
                                    {
                                        App.isDisplayLock = 0;
                                    }
                                    else
                                    {
                                        App.isDisplayLock = 1;
                                    }
                                    break;
                                }
                            // Stores the value and forwards it; SetScreenState turns 0 into a
                            // paused display and any other value into a resumed one, e.g. 0 gives
                            // pause true and 1 gives pause false.
                            case LocalSocketConstant.CMD_60001_DISPLAY_LOCK:
                                {
                                    Log.D("DISPLAY_LOCK");
                                    App.isDisplayLock = _reader.ReadInt32();
                                    SocketOperations.Instance.SetScreenState(App.isDisplayLock);
                                    break;
                                }
                            // Forwarded without being stored; the same 0/1 mapping applies, but
                            // with the power reason.
                            case LocalSocketConstant.CMD_60002_SECURE_LOCK:
                                {
                                    int secureLockState = _reader.ReadInt32();
                                    SocketOperations.Instance.SetSecureState(secureLockState);
                                    break;
                                }
                            // Replaces the whole ability model each time this arrives; GetAbility
                            // reads it, so before the first arrival every ability query returns
                            // false.
                            case LocalSocketConstant.CMD_60003_LIST_STRING:
                                {
                                    string exAbilityList = _reader.ReadString();
                                    exAbilityModel = JsonUtil.Deserialize<TccpExAbilityModel>(exAbilityList);

                                    break;
                                }
                            // Stored globally and also raised to the subscribers of
                            // onOpenApResultCallbackEvent.
                            case LocalSocketConstant.CMD_60004_OPEN_AP_RESULT:
                                {
                                    bool isOpenAp = _reader.ReadBoolean();
                                    App.isOpenAp = isOpenAp;
                                    SocketOperations.Instance.SetOpenApResult(isOpenAp);
                                    break;
                                }
                            case LocalSocketConstant.CMD_60005_CASTPADID:
                                {
                                    App.connectType = _reader.ReadInt32();
                                    Log.D("ConnectType {0}", App.connectType);
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only the stack trace is logged, and the loop keeps reading while the client
                    // still reports connected.
                    Log.D("LocalSocketClientRun exception {0}", e.StackTrace);
                }
            }
            // Reached when the socket has dropped or the controller has closed it; a disconnect
            // command never gets here, because it has already killed the process.
            if (bLoop || _tcpClient?.Connected != true)
            {
                App.Current.Dispatcher.Invoke(() =>
                {
                    ObreRen.Utils.Log.D("Kill cast process");
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                });
            }

        }

        private static LocalSocketClientHelper _instance = null;
        private static readonly Object obj = new Object();
        /// <summary>
        /// Written by the reader thread on CMD_60003 and read by GetAbility; null until that
        /// command arrives.
        /// </summary>
        private TccpExAbilityModel exAbilityModel;

        /// <summary>
        /// True only when the received list has an entry whose servicename matches and the name is
        /// neither MOUSE_BUTTON nor NETWORK_SHARING; those two return false even when listed.
        /// Example: with a list holding com.meldaria.screen_control, that name gives true, while
        /// with no list yet it gives false.
        /// </summary>
        public bool GetAbility(string ability)
        {
            if (exAbilityModel != null && exAbilityModel.contents.Exists(t => t.servicename == ability))
            {
                if (ability.Equals(TccpExAbilityModel.MOUSE_BUTTON))
                {
                    return false;
                }
                else if (ability.Equals(TccpExAbilityModel.NETWORK_SHARING))
                {
                    return false;
                }
                else
                {
                    return true;
                }

            }
            else
            {
                return false;
            }
            
        }
        /// <summary>
        /// Uses null-conditional writes, so if it is called before the writer exists neither the
        /// header nor the command goes out.
        /// </summary>
        public void SendHello()
        {
            Log.D("LocalSocketClientHelper send CMD_C2S_HELLO");
            _writer?.Write(LocalSocketConstant.HEADER);
            _writer?.Write(LocalSocketConstant.CMD_C2S_HELLO);
        }
        /// <summary>
        /// 发送容量信息
        /// </summary>
        public void SendStorage(long usedSize, long totalSize)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_STOREAGE");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_STOREAGE);
                _writer.Write(usedSize);
                _writer.Write(totalSize);
            }
        }
        /// <summary>
        /// Sent in reply to CMD_S2C_DISCONNECT, after IS_CASTING has already been reported false.
        /// </summary>
        public void SendDisconnectAck()
        {
            Log.D("LocalSocketClientHelper send CMD_C2S_DISCONNECT_ACK");
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_DISCONNECT_ACK);
            }
        }
        /// <summary>
        /// Only sends the request; this method neither closes the socket nor stops the reader
        /// thread.
        /// </summary>
        public void SendDisconnect()
        {
            Log.D("LocalSocketClientHelper send CMD_C2S_DISCONNECT");
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_DISCONNECT);
            }
        }
        /// <summary>
        /// The total count follows as one Int32.
        /// </summary>
        public void SendFileTransferOutStart(int totalCount)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_START");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_START);
                _writer.Write(totalCount);
            }
        }
        /// <summary>
        /// This method, SendFileTransferInFinish and SendIsCasting catch failed writes; the other
        /// Send methods let a write failure reach their caller.
        /// </summary>
        public void SendFileTransferOutFinish()
        {
            try
            {
                if (_writer != null)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_FINISH");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_FINISH);
                }
            }
            catch (Exception e)
            {
                Log.E("SendFileTransferOutFinish exception: {0}", e.StackTrace);
            }

        }
        public void SendFileTransferOutNewRound()
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_NEW_ROUND);
            }
        }
        /// <summary>
        /// The progress goes as one Int32 after the command, exactly as the caller passes it.
        /// </summary>
        public void SendFileTransferOutProgress(int progress)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_PROGRESS");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_PROGRESS);
                _writer.Write(progress);
            }
        }
        public void SendFileTransferOutAddNewTask(int totalCount)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_OUT_ADD_NEW_TASK);
                _writer.Write(totalCount);
            }
        }
        /// <summary>
        /// Mirrors SendFileTransferOutStart with the incoming-direction command.
        /// </summary>
        public void SendFileTransferInStart(int totalCount)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_START");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_START);
                _writer.Write(totalCount);
            }
        }
        public void SendFileTransferInFinish()
        {
            try
            {
                if (_writer != null)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_FINISH");
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_FINISH);
                }

            }
            catch (Exception e)
            {
                Log.E("SendFileTransferInFinish exception: {0}", e.StackTrace);
            }
        }
        public void SendFileTransferInNewRound()
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_NEW_ROUND);
            }
        }
        public void SendFileTransferInProgress(int progress)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_PROGRESS");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_PROGRESS);
                _writer.Write(progress);
            }
        }
        public void SendFileTransferInAddNewTask(int totalCount)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_IN_ADD_NEW_TASK);
                _writer.Write(totalCount);
            }
        }
        /// <summary>
        /// Both strings are written length-prefixed in BinaryWriter's UTF-8 encoding, SSID first,
        /// then password.
        /// </summary>
        public void SendApSSID(string ssid, string pwd)
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_AP_SSID");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_AP_SSID);
                _writer.Write(ssid);
                _writer.Write(pwd);
            }
        }
        public void SendUnSupportedFileType()
        {
            if (_writer != null)
            {
                Log.D("LocalSocketClientHelper send CMD_C2S_FILE_TRANSFER_UNSUPPORTED");
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_C2S_FILE_TRANSFER_UNSUPPORTED);
            }
        }
        /// <summary>
        /// The header is written once, followed by exactly one of the two commands.
        /// </summary>
        public void SendApOpenOrClose(bool isOpen)
        {
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                if (isOpen)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_AP_OPEN");
                    _writer.Write(LocalSocketConstant.CMD_C2S_AP_OPEN);
                }
                else
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_AP_CLOSE");
                    _writer.Write(LocalSocketConstant.CMD_C2S_AP_CLOSE);
                }
            }
        }

        /// <summary>
        /// IS_CASTING is updated before any write, even when the writer is null or the write fails;
        /// the CAST and RECAST handlers read this flag to skip a repeat.
        /// </summary>
        public void SendIsCasting(bool isCasting)
        {
            App.IS_CASTING = isCasting;
            try
            {
                if (_writer != null)
                {
                    Log.D("LocalSocketClientHelper send CMD_C2S_NOTIFY_IS_CASTING:{0}", isCasting);
                    _writer.Write(LocalSocketConstant.HEADER);
                    _writer.Write(LocalSocketConstant.CMD_C2S_NOTIFY_IS_CASTING);
                    _writer.Write(isCasting);
                }
            }
            catch (Exception e)
            {
                Log.E("SendIsCasting exception: {0}", e.StackTrace);
            }
        }

        /// <summary>
        /// Uses the 60006 command id; title and content go as length-prefixed strings, then the
        /// sound flag as one byte.
        /// </summary>
        public void SendNotificationMessage(string title, string content,bool sound)
        {
            if (_writer != null)
            {
                _writer.Write(LocalSocketConstant.HEADER);
                _writer.Write(LocalSocketConstant.CMD_60006_NOTIFICATION_MESSAGE);
                _writer.Write(title);
                _writer.Write(content);
                _writer.Write(sound);
            }
        }
    }
}
