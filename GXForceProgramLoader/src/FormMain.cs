/*
 * Drives a firmware rewrite of the instrument's main or sub processor over a serial link. It uses
 * ASCII frames of STX, a two-character address, a two-character channel, a command code,
 * parameters, ETX, a two-hex-digit checksum and EOT. A one-second timer walks a connection state
 * machine (line check, rewrite-permission query, repeated line check while online), and
 * Comm_OnComm assembles reply frames and updates the shared fields m_State, m_NowModeType and
 * m_IsRevRes_FwUpdateCmd. The GO handler runs synchronously on the UI thread: a pre-transfer
 * sequence switches the target into update mode, a packet loop streams the S-record image in
 * fixed-size chunks, and a post-transfer sequence restores normal mode. Every wait pumps Windows
 * messages and polls those shared fields against a deadline, throwing RKException on NAK or
 * timeout.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections;
using System.Text;
using System.IO.Ports;
using System.IO;
using System.Collections.Generic;

namespace GX_Force_Program_Loader
{

    public partial class FormMain : Form
    {
        /* 品番(FormMainのソフト情報に出力) */
        private const string PNO = "06805";

        /***************************************************************/
        /* RKコマンドのパラメータの記述位置は下記参照              */
        /***************************************************************/
        private const int PC_CMD_POS = 5; /* コマンド位置      */
        /// <summary>
        /// Frame layout for sent and received frames: index 0 is STX, 1-2 the address, 3-4 the
        /// channel, 5-6 the command code, 7 a comma, 8 the sub-command letter and 9 a comma.
        /// Parameters therefore start at index 10 and the header is 10 bytes; the footer is ETX,
        /// two checksum characters and EOT, 4 bytes.
        /// </summary>
        private const int PC_SUB_CMD_POS = 8; /* サブコマンド位置  */
        private const int PC_DATA_POS = 10; /* データの先頭位置  */
        private const int CMD_HEADER_SIZE = 10; /* ヘッダサイズ      */
        private const int CMD_FOOTER_SIZE = 4; /* フッタサイズ      */
        /// <summary>
        /// A data packet's parameters begin with the eight-hex-digit write address plus a comma, 9
        /// characters, placed before the payload.
        /// </summary>
        private const int TRANSFER_DATA_PARAM_SIZE = 9; /* 転送コマンドヘッダサイズ  */
        /***************************************************************/
        /* ソケット宣言                                              */
        /***************************************************************/
        private const int m_InitTcpPort = 0;    //Tcp送信先ポート
        /// <summary>
        /// Deadline in seconds for every WaitRespons and WaitCngStatus call in the update sequence.
        /// </summary>
        private const double TIME_OUT_SEC = 7; //rev.1.16→3秒から7秒に変更
        /// <summary>
        /// Pause after the main processor is told to start updating and before the transfer-start
        /// command; messages keep being pumped meanwhile.
        /// </summary>
        private const double WAIT_START_UP_SEC = 8; //rev.1.12→6.0秒から8.0秒に変更
        private const int TIME_OUT_RCR_CNT = 2;
        private const int RETRY_CNT_MAX_RCR = 1; //rev.1.16→リトライ回数を5回から1回に変更
        /* ************************************************************ */
        /* 変数宣言                                                     */
        /* ************************************************************ */
        private RKComm m_Comm;
        /// <summary>
        /// Collects one incoming frame across OnComm events: filling starts at an STX and the frame
        /// is handled once EOT arrives, and the queue is cleared after every handled or rejected
        /// frame.
        /// </summary>
        private Queue m_RcvBuffer = Queue.Synchronized(new Queue());
        /// <summary>
        /// Shared by the timer state machine, the reply handler and the wait loops, which watch it
        /// for their target states and for enumError.
        /// </summary>
        private ProcState m_State = ProcState.enumWait;
        private IniFile m_INI;/* iniファイル */
        /// <summary>
        /// Image parser: Analyze loads the S-record range, then GetDataLength, GetChkSumValue, Read
        /// and EndOfData serve the transfer.
        /// </summary>
        private Mot2Bin.Mot2BinLibrary rom = new Mot2Bin.Mot2BinLibrary();
        /// <summary>
        /// Set by the /DE argument; turns on m_Comm.needLog when the port is opened and when GO
        /// starts.
        /// </summary>
        private bool m_option;
        /// <summary>
        /// Set by /LOG; copied into m_Comm.needLog before every data packet.
        /// </summary>
        private bool m_Sendlog;
        /// <summary>
        /// Cleared by /NOEN; when false the rewrite-permission query (EN,R) is skipped and the link
        /// goes online straight after the line check.
        /// </summary>
        private bool m_en = true;
        private string m_ApplicationStartupPath;
        /// <summary>
        /// Address field used for RC,R and the 90,S end notice whatever the Main/Sub selection; all
        /// other commands take their address from getRkCmdAddr.
        /// </summary>
        private string m_strCmdFixAddr = "00";
        private string m_strCmdCh = "00";
        private string m_strInitIpAddr = "192.168.1.1";
        /// <summary>
        /// Parameters for the WU,W and W8,W mode commands; they are the digit forms of
        /// Mode_Type.mode_Normal (0) and mode_FwUpdate (1), the same digits the mode replies carry.
        /// </summary>
        private string m_strCom_Param_NormalMode = "0";
        private string m_strCom_Param_FwUpdateMode = "1";

        /// <summary>
        /// Mode reported by the last W0,R or W8,R/W8,W reply; reset to mode_non at the start of
        /// each transfer so only a fresh reply decides whether the mode must be switched.
        /// </summary>
        private Mode_Type m_NowModeType = Mode_Type.mode_non;

        /// <summary>
        /// Set by the reply handler for the replies WaitRespons waits on; WaitRespons clears it on
        /// entry and returns as soon as it turns true.
        /// </summary>
        private bool m_IsRevRes_FwUpdateCmd; //FwUpdateに遷移が通知されるコマンド受信判定

        /// <summary>
        /// Capacity of the packet buffer m_cmdArray: header, address prefix, Main transfer size and
        /// footer, computed in FormMain_Load.
        /// </summary>
        private int TRANSFER_DATA_MAX;
        /* RK COMM COMMAND リスト */
        /* ****************************************************** */
        public enum RK_Cmd
        {
            /// <summary>
            /// Each value indexes RK_Comm_List, so the enum and the list must keep the same order
            /// and length.
            /// </summary>
            cmd_non,           /* 送受信データなし      */
            cmd_RCR,           /* 回線確立通知          */
            cmd_ENR,           /* 書換え許可問合せ      */
            cmd_WUW,           /* モード通知          */
            cmd_W0R,           /* モード問合せ          */
            cmd_90S_start,           /* メイン更新開始通知       */
            cmd_90S_end, /* メイン更新終了通知 送信      */
            cmd_91S,          /* 更新データ転送開始通知  送信 */
            cmd_92S,          /* 更新領域情報設定 送信       */
            cmd_92W,     /* 更新 メインデータ転送  送信   */
            cmd_92E,           /* 更新終了 送信       */
            cmd_92R,          /* 更新領域OS送信確認 送信       */
            cmd_WSR,          /* 切替情報読出し 送信       */
            cmd_WSW,          /* 切替情報書込み 送信       */
            cmd_W8R,          /* サブモード移行要求問合せ  送信  */
            cmd_W8W,          /* サブモード移行要求通知  送信  */
            cmd_93S,          /* サブ更新ﾃﾞｰﾀ転送開始通知 送信 */
            cmd_94S,          /* 更新領域情報設定 送信       */
            cmd_94W,     /* 更新 サブデータ転送  送信   */
            cmd_94E,           /* 更新終了 送信       */
            cmd_ROW,           /* 設定戻し   送信       */
            cmd_num      /* コマンド数           */
        };
        /// <summary>
        /// Its integer value becomes the frame address through getRkCmdAddr: Main gives "00", Sub
        /// gives "01".
        /// </summary>
        public enum RkCmdAddr
        {
            enumRkCmdAddr_Main,
            enumRkCmdAddr_Sub
        };

        public enum TransStep
        {
            enumProcMainProg,
            enumProcMainUpdateA,
            enumProcMainUpdateB,
            enumProcMainBoot,
            enumProcSubProg
        };


        /// <summary>
        /// Command code and sub-command text for each RK_Cmd, indexed by the enum value; a reply is
        /// accepted only if it contains the code of the command last sent. 90S_start and 90S_end
        /// share "90,S," and differ only in the address field that SetHeader writes.
        /// </summary>
        private string[] RK_Comm_List = new String[]{
                                          "FF,F,"              /* 送受信データなし      */
                                        , "RC,R,"              /* 回線確立通知          */
                                        , "EN,R,"              /* 書換え許可問合せ      */
                                        , "WU,W,"              /* モード通知          */
                                        , "W0,R,"              /* モード問合せ          */
                                        , "90,S,"              /* メイン更新開始通知       */
                                        , "90,S,"              /* メイン更新終了通知       */
                                        , "91,S,"              /* メイン更新データ転送開始通知 */
                                        , "92,S,"              /* 更新領域情報設定       */
                                        , "92,W,"              /* 更新 メインデータ転送   */
                                        , "92,E,"              /* 更新終了       */
                                        , "92,R,"              /* 更新領域OS送信確認       */
                                        , "WS,R,"              /* 切替情報読出し       */
                                        , "WS,W,"              /* 切替情報書込み       */
                                        , "W8,R,"              /* サブモード移行要求問合せ  */
                                        , "W8,W,"              /* サブモード移行要求通知  */
                                        , "93,S,"              /* サブ更新データ転送開始通知 */
                                        , "94,S,"              /* 更新領域情報設定       */
                                        , "94,W,"              /* 更新 サブデータ転送   */
                                        , "94,E,"              /* 更新終了       */
                                        , "RO,W,"              /* 設定戻し           */
                                        , "FF,F,"              /* コマンド数           */
                                        };

        /// <summary>
        /// Text of the last command sent by SndRkComm; the wait loops empty it once the reply
        /// arrives, and when it is already empty they zero m_cmdArray instead.
        /// </summary>
        private string m_strSndCmd = string.Empty;
        private string m_strCommType = string.Empty;
        /// <summary>
        /// Command whose reply is expected; Comm_OnComm drops any frame not containing its code,
        /// and cmd_non means no reply is pending.
        /// </summary>
        private RK_Cmd m_sndCmdType = RK_Cmd.cmd_non;
        /// <summary>
        /// Reusable data packet buffer, allocated once in FormMain_Load with TRANSFER_DATA_MAX
        /// bytes.
        /// </summary>
        private Byte[] m_cmdArray;

        /// <summary>
        /// Serial settings read by initComm and passed to RKComm in CommOpen.
        /// </summary>
        private int m_BaudRate;
        private int m_CycleTime;

        public FormMain()
        {
            // Scans the command line before the form is built; only /NOEN is handled here, the
            // other switches in FormMain_Load.
            foreach (string _arg in Environment.GetCommandLineArgs())
            {
                if (_arg.ToUpper() == "/NOEN")
                {
                    this.m_en = false;
                }
            }

            //カレントディレクトリ設定
            m_ApplicationStartupPath = Directory.GetCurrentDirectory();
            // 設定ファイル読込み
            m_INI = new IniFile(Path.Combine(m_ApplicationStartupPath, Application.ProductName + ".ini"));

            // SRXファイルパス情報不足分を補う
            if (m_INI.GetValue("COMM", "COMM_METHOD", "NA") == "NA")
            {
                // A key missing from the INI is detected by the "NA" fallback and given the
                // application setting default, so later reads of these keys find a value.
                m_INI["COMM", "COMM_METHOD"] = GX_Force_Program_Loader.Properties.Settings.Default.COMM_METHOD;
            }

            if (m_INI.GetValue("COMM", "BAUD_RATE", "NA") == "NA")
            {
                m_INI["COMM", "BAUD_RATE"] = GX_Force_Program_Loader.Properties.Settings.Default.COMM_BAUDRATE.ToString();
            }

            if (m_INI.GetValue("COMM", "CYCLE_TIME", "NA") == "NA")
            {
                m_INI["COMM", "CYCLE_TIME"] = GX_Force_Program_Loader.Properties.Settings.Default.COMM_CYCLE_TIME.ToString();
            }

            if (m_INI.GetValue("MAIN", "BASE_ADDRESS", "NA") == "NA")
            {
                m_INI["MAIN", "BASE_ADDRESS"] = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_BASE_ADDRESS;
            }

            if (m_INI.GetValue("MAIN", "TOP_ADDRESS", "NA") == "NA")
            {
                m_INI["MAIN", "TOP_ADDRESS"] = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_TOP_ADDRESS;
            }

            if (m_INI.GetValue("MAIN", "BREAK_ADDRESS", "NA") == "NA")
            {
                m_INI["MAIN", "BREAK_ADDRESS"] = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_BREAK_ADDRESS;
            }

            if (m_INI.GetValue("MAIN", "TRANSFER_DATA_SIZE", "NA") == "NA")
            {
                m_INI["MAIN", "TRANSFER_DATA_SIZE"] = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_TRANSFER_DATA_SIZE.ToString();
            }

            if (m_INI.GetValue("SUB", "TOP_ADDRESS", "NA") == "NA")
            {
                m_INI["SUB", "TOP_ADDRESS"] = GX_Force_Program_Loader.Properties.Settings.Default.SUB_TOP_ADDRESS;
            }

            if (m_INI.GetValue("SUB", "BREAK_ADDRESS", "NA") == "NA")
            {
                m_INI["SUB", "BREAK_ADDRESS"] = GX_Force_Program_Loader.Properties.Settings.Default.SUB_BREAK_ADDRESS;
            }

            // The Sub size is stored as an ASCII length because Sub data travels as hex text;
            // getTransferDataSize halves it to get a byte count.
            if (m_INI.GetValue("SUB", "TRANSFER_ASCII_SIZE", "NA") == "NA")
            {
                m_INI["SUB", "TRANSFER_ASCII_SIZE"] = GX_Force_Program_Loader.Properties.Settings.Default.SUB_TRANSFER_ASCII_SIZE.ToString();
            }

            // The designer checks rdoMain, so Main is the initial target.
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // /DE enables communication logging and /LOG per-packet logging; arguments are
            // compared case-insensitively.
            foreach (string _arg in Environment.GetCommandLineArgs())
            {
                if ("/DE" == _arg.ToUpper())
                {
                    m_option = true;
                }
                if ("/LOG" == _arg.ToUpper())
                {
                    m_Sendlog = true;
                }
            }

            // These option boxes stay hidden; only chkMain's checked state is read, by
            // btnGO_Click.
            chkBoot.Visible = false;
            chkMain.Visible = false;
            chkUpdateCurr.Visible = false;
            chkUpdateOther.Visible = false;
            int _transferDataSize;
            // An unparsable INI value falls back to the setting default, the same rule
            // getTransferDataSize applies for Main.
            if (!int.TryParse(m_INI["MAIN", "TRANSFER_DATA_SIZE"], out _transferDataSize))
            {
                _transferDataSize = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_TRANSFER_DATA_SIZE;
            }

            // The buffer size follows the Main chunk size, e.g. a size of 256 gives 10 + 9 + 256 +
            // 4 = 279 bytes.
            TRANSFER_DATA_MAX = CMD_HEADER_SIZE + TRANSFER_DATA_PARAM_SIZE + _transferDataSize + CMD_FOOTER_SIZE;
            m_cmdArray = new Byte[TRANSFER_DATA_MAX];

            this.Text = "ALTEVIO GX-Force Program Loader (Pno." + PNO + ")";

            cbxPort.Items.Clear();
            //------------------------------------
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                cbxPort.Items.Add(port);
            }

            // With no serial ports there is nothing to open, so the application exits, and return
            // keeps the rest of Load from running.
            if (cbxPort.Items.Count == 0)
            {
                MessageBox.Show("Not found available port.");
                Application.Exit();
                return;
            }

            // 最終ポート番号をSelect
            string _lastPort = m_INI["COMM", "PORT"];
            // Index 0 is the fallback; the loop moves the selection to the port saved in the INI
            // if it is still present.
            int _cnt = 0;
            cbxPort.SelectedIndex = _cnt;

            foreach (string port in ports)
            {
                if (_lastPort == port)
                {
                    cbxPort.SelectedIndex = _cnt;
                    break;
                }
                _cnt++;
            }
            // Attached only after the initial selection, so choosing the saved port at startup
            // does not run the handler.
            cbxPort.SelectedIndexChanged += new System.EventHandler(this.cbxPort_SelectedIndexChanged);
            // GO and Close stay disabled until a port is opened and, for GO, the target is online.
            this.EnableGo(false);
            this.EnableClose(false);

            // These two Click handlers are wired here rather than in the designer.
            this.btnSFile.Click += new System.EventHandler(this.btnSFile_Click);
            this.btnGO.Click += new System.EventHandler(this.btnGO_Click);
            this.tbxSFile.Text = getMotFileFullPath();
            // Loads communication method, baud rate and cycle time; the port itself is opened only
            // by btnOpen.
            this.initComm();
            this.EnablePort(true);

            // timer2 polls the system port list every second while no port is open.
            timer2.Enabled = true;


            //debug log
            string strLogDir = Path.Combine(Application.UserAppDataPath + "\\..", "Log");
            // One log file per day, named after the executable plus the date stamp.
            string strLogFileName = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + "." + DateTime.Now.ToString("yyyyMMdd");
            BaseAppLog.Open(strLogDir, strLogFileName + ".log");
        }

        private void cbxPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selection is written to the INI at once and applied to an open connection by
            // renaming its port; resetting m_sndCmdType drops any reply still expected on the old
            // port.
            string _port = cbxPort.Text;
            //最終ポート番号を保持
            m_INI["COMM", "PORT"] = _port;

            this.m_sndCmdType = RK_Cmd.cmd_non;

            if ((this.m_Comm != null) && (this.m_Comm.PortName != _port))
            {
                this.m_Comm.PortName = _port;
            }
        }

        private void btnSFile_Click(object sender, EventArgs e)
        {
            // Starts in the folder of the path currently shown, or in the startup directory when
            // the box is empty.
            string _initialDirectory = this.m_ApplicationStartupPath;
            string _fileName = "";
            if (this.tbxSFile.Text != "")
            {
                _initialDirectory = Path.GetDirectoryName(this.tbxSFile.Text);
                _fileName = Path.GetFileName(this.tbxSFile.Text);
            }
            OpenFileDialog _openFileDialog1 = new OpenFileDialog()
            {
                FileName = _fileName
                ,
                InitialDirectory = _initialDirectory
                ,
                AddExtension = true
                ,
                CheckFileExists = true
                ,
                CheckPathExists = true
                ,
                DefaultExt = ".mot"
                ,
                Filter = "S format(*.mot)|*.mot"
                ,
                FilterIndex = 1
                ,
                Multiselect = false
                ,
                ReadOnlyChecked = true
                ,
                ShowReadOnly = false
                ,
                RestoreDirectory = true
            };
            // Only an accepted dialog replaces the path, which is saved under the MAIN or SUB
            // ROM_FILE key according to the radio selection.
            if (_openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                this.tbxSFile.Text = _openFileDialog1.FileName;
                this.setMotFileFullPath(this.tbxSFile.Text);
            }
        }

        private void btnGO_Click(object sender, EventArgs e)
        {
            bool boolComp = false;
            // Waits, pumping messages, until any reply to a command sent by the timer has been
            // handled and m_sndCmdType is back to cmd_non; Comm_OnComm's line-check branch, the
            // wait loops, a port change and btnClose_Click reset it. After TIME_OUT_SEC the
            // sequence goes on, and a target that no longer replies ends in its timeout.
            if (this.m_sndCmdType != RK_Cmd.cmd_non)
            {
                DateTime _limitTime = DateTime.Now.AddSeconds(TIME_OUT_SEC);
                do
                {
                    Application.DoEvents();
                } while ((this.m_sndCmdType != RK_Cmd.cmd_non) && (_limitTime >= DateTime.Now));
            }


            // File controls, GO and the port choice are locked for the whole sequence;
            // btnClose_Click at the end unlocks them.
            btnSFile.Enabled = tbxSFile.Enabled = tbxAutoFile.Enabled = false;
            this.EnableGo(false);
            this.EnablePort(false);
            pbarTranse.Value = 0;

            UInt64 _topAddress, _breakAddress, _basicAddress;
            try
            {
                // Rejects an empty or missing path before anything is sent.
                if ((this.tbxSFile.Text.Trim() == "") || (!File.Exists(this.tbxSFile.Text.Trim())))
                {
                    throw new RKException("S file is not specified or does not exist in the folder");
                }

                //rev.1.16→コマンド送信の前にパラメータを保持しなければならないので、送信コマンドの前に保持するように変更した
                this.setMotFileFullPath(this.tbxSFile.Text.Trim());

                // With /DE the connection logs the whole sequence.
                if (m_option)
                {
                    this.m_Comm.needLog = true;
                }

                // Switches the target into update mode and announces the transfer; it throws
                // unless the link is online.
                this.ActBeforeTransfer_FwUpdateData();

                // Main sends the image only when chkMain is checked, using the INI top, break and
                // base addresses; Sub always sends and passes the top address in the last
                // position.
                if (rdoMain.Checked)
                {
                    _topAddress = this.getTopAddress();
                    _breakAddress = this.getBreakAddress();
                    _basicAddress = this.getBaseAddress();

                    if (chkMain.Checked)
                    {
                        this.Transfer_FwUpdateData(this.tbxSFile.Text.Trim(), _topAddress, _breakAddress, _basicAddress);
                    }
                }
                else
                {
                    _topAddress = this.getTopAddress();
                    _breakAddress = this.getBreakAddress();
                    _basicAddress = this.getTopAddress(); /* osは先頭アドレスから送信する */
                    this.Transfer_FwUpdateData(this.tbxSFile.Text.Trim(), _topAddress, _breakAddress, _basicAddress);
                }

                if (m_option)
                {
                    this.m_Comm.needLog = true;
                }

                // Restores normal mode on the target; reached only if the transfer did not throw.
                this.ActAfterTransfer_FwUpdateData();
                boolComp = true;
            }
            catch (RKException Ex)
            {
                // RKException carries protocol failures such as NAK or timeout; other exceptions,
                // e.g. a malformed hex address in the INI, are shown under the generic title.
                MessageBox.Show(Ex.Message, "Transmit error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch (System.Exception Ex)
            {
                MessageBox.Show(Ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The port is closed and the UI reset whether or not the update succeeded, so the next
            // run starts from the connection sequence again.
            this.btnClose_Click(sender, e);
            if (boolComp)
            {
                MessageBox.Show("Transfer Completed", "Success", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Announces the area to be written: the parameter text is top address, data length and
        /// image checksum as 8, 8 and 4 uppercase hex digits, e.g. "00010000,00008000,1234". It is
        /// sent as 92,S for Main or 94,S for Sub, then the reply is awaited. The rom values come
        /// from Analyze, which must have run first.
        /// </summary>
        private void Transfer_FwUpdateStart(UInt64 top_address, UInt64 break_address)
        {
            string _cmdParam;

            ulong _dataLen = rom.GetDataLength(top_address, break_address);

            ushort _checkSum = rom.GetChkSumValue();

            _cmdParam = string.Format("{0,8:X8}", top_address);
            _cmdParam += ',';
            _cmdParam += string.Format("{0,8:X8}", _dataLen);
            _cmdParam += ',';
            _cmdParam += string.Format("{0,4:X4}", _checkSum);

            if (rdoMain.Checked)
            {
                // Main系
                this.SndRkComm(RK_Cmd.cmd_92S, _cmdParam);
            }
            else
            {
                // Sub系
                this.SndRkComm(RK_Cmd.cmd_94S, _cmdParam);
            }
            this.WaitRespons(TIME_OUT_SEC);
        }

        /// <summary>
        /// Streams the image: analyzes the S-record between the top and break addresses, announces
        /// it, sends one packet per chunk and waits for each reply before the next, then sends the
        /// end command. Any timeout throws out of the loop to btnGO_Click.
        /// </summary>
        private void Transfer_FwUpdateData(string motfile, UInt64 top_address, UInt64 break_address, UInt64 base_address)
        {
            string _txt = "";
            string _headerTxt = string.Empty;

            int _transferDataSize;
            _transferDataSize = this.getTransferDataSize();

            // Loads the image range with the chunk size; every later rom call here relies on this
            // having run.
            rom.Analyze(motfile, top_address, break_address, _transferDataSize, true);

            // 転送コマンド送信
            this.Transfer_FwUpdateStart(top_address, break_address);

            /* 該当データの length計算 */
            ulong _dataLen = rom.GetDataLength(top_address, break_address);
            // End address is exclusive: top plus data length.
            ulong _endAddr = top_address + _dataLen;


            // The progress bar counts bytes: its maximum is the data length and each packet steps
            // by the chunk size, e.g. 0x400 bytes in 0x100 chunks fill it in four steps.
            pbarTranse.Maximum = (int)(_endAddr - top_address);
            pbarTranse.Value = 0;
            pbarTranse.Step = _transferDataSize;

            // The header is built once; only the address and payload change from packet to packet.
            if (rdoMain.Checked)
            {
                this.SetHeader(RK_Cmd.cmd_92W, ref _headerTxt);
            }
            else
            {
                this.SetHeader(RK_Cmd.cmd_94W, ref _headerTxt);
            }

            int packetSize;
            Byte[] _getBytes;

            while (!rom.EndOfData())
            {
                // Keeps the UI and the reply handling running, since the loop runs on the UI
                // thread.
                Application.DoEvents();


                lblWriteAddr.Text = top_address.ToString("X");
                lblWriteAddr.Refresh();
                pbarTranse.PerformStep();
                // Address prefix, e.g. "00010100," for a packet at 0x10100.
                _txt = string.Format("{0,8:X8}", top_address);
                _txt += ',';

                // Packet layout: the 10-byte header from index 0, the 9-character address prefix
                // from PC_DATA_POS, then the payload.
                _getBytes = rom.Read(_transferDataSize);
                Array.Copy(Encoding.ASCII.GetBytes(_headerTxt), m_cmdArray, _headerTxt.Length);
                Array.Copy(Encoding.ASCII.GetBytes(_txt), 0, this.m_cmdArray, PC_DATA_POS, _txt.Length);

                // Main sends raw bytes; Sub sends each byte as two uppercase hex characters, so
                // its payload is twice the byte count, e.g. 128 bytes become 256 characters.
                if (rdoMain.Checked)
                {
                    Array.Copy(_getBytes, 0, this.m_cmdArray, PC_DATA_POS + _txt.Length, _getBytes.Length);
                    // データサイズ
                    packetSize = CMD_HEADER_SIZE + TRANSFER_DATA_PARAM_SIZE + _getBytes.Length;
                }
                else
                {
                    Array.Copy(Encoding.ASCII.GetBytes(ByteAry2Hex(_getBytes, _getBytes.Length)), 0, this.m_cmdArray, PC_DATA_POS + _txt.Length, _getBytes.Length * 2);
                    // データサイズ
                    packetSize = CMD_HEADER_SIZE + TRANSFER_DATA_PARAM_SIZE + _getBytes.Length * 2;
                }

                // The footer follows the payload: ETX, two checksum characters over every byte
                // from STX through ETX, then EOT. With a 256-byte Main payload ETX sits at index
                // 275, the checksum at 276-277 and EOT at 278.
                int _footerIndex = packetSize;
                this.m_cmdArray[_footerIndex++] = BaseComm.bETX;
                // Passing the index after ETX as the count makes the sum cover index 0 through the
                // ETX, and that same index is where the checksum text is written.
                CalculateSum(ref m_cmdArray, _footerIndex, _footerIndex);
                _footerIndex += 2;
                this.m_cmdArray[_footerIndex] = BaseComm.bEOT;

                // Data packets are logged only with /LOG; this replaces any flag set by /DE until
                // it is set again after the transfer.
                m_Comm.needLog = this.m_Sendlog;
                this.m_Comm.Send(this.m_cmdArray);

                // Set directly because data packets bypass SndRkComm, and the reply handler needs
                // it to accept the 92,W or 94,W reply. m_strSndCmd stays empty, so WaitRespons
                // zeroes m_cmdArray after each reply.
                if (rdoMain.Checked)
                {
                    this.m_sndCmdType = RK_Cmd.cmd_92W;
                }
                else
                {
                    this.m_sndCmdType = RK_Cmd.cmd_94W;
                }

                // A NAK reply sets enumError without setting the reply flag, so WaitRespons ends
                // in its timeout exception.
                this.WaitRespons(TIME_OUT_SEC);
                Application.DoEvents();
                // Advances by the chunk size, and the loop stops once the address reaches the data
                // end or the break address. E.g. top 0x10000, length 0x400, chunk 0x100 sends
                // packets at 0x10000, 0x10100, 0x10200 and 0x10300.
                top_address += (ulong)_transferDataSize;


                if ((_endAddr <= top_address) || (break_address <= top_address))
                {
                    break;
                }
            }
            lblWriteAddr.Text = "";

            // End-of-update command, 92,E or 94,E, with no parameters.
            if (rdoMain.Checked)
            {
                this.SndRkComm(RK_Cmd.cmd_92E, string.Empty);
            }
            else
            {
                this.SndRkComm(RK_Cmd.cmd_94E, string.Empty);
            }
            this.WaitRespons(TIME_OUT_SEC);
        }

        /// <summary>
        /// Uppercase two-digit hex for each of the first len bytes, e.g. {0x0A, 0xFF} gives "0AFF".
        /// </summary>
        private string ByteAry2Hex(byte[] code, int len)
        {
            string retStr = "";
            for (int i = 0; i < len; i++)
            {
                retStr += code[i].ToString("X2");
            }

            return retStr;
        }

        /// <summary>
        /// Two's-complement checksum of the first len bytes, so the bytes plus the result sum to
        /// zero modulo 256; e.g. 0x10 and 0x20 sum to 0x30 and give 0xD0.
        /// </summary>
        private byte CheckSum(byte[] code, int len)
        {
            byte sum = 0;

            for (int i = 0; i < len; i++)
            {
                sum += code[i];
            }

            sum = (byte)((~sum) + 1);

            return sum;
        }

        /// <summary>
        /// Checksum for text commands: sums the character codes, negates the sum and keeps its last
        /// two hex digits. A negative int formats as eight-digit two's complement, e.g. a sum of
        /// 0x1A3 gives FFFFFE5D and the result "5D", and 0x1A3 + 0x5D = 0x200 ends in 00.
        /// </summary>
        public string CalculateSum(string calStr)
        {
            int _sum = 0;
            foreach (char _c in calStr)
            {
                _sum += _c;
            }
            string _cs = string.Format("{0,4:X}", (-_sum));
            _cs = _cs.Substring(_cs.Length - 2, 2).PadLeft(2, '0');
            return _cs;
        }

        /// <summary>
        /// Byte-array form of the same checksum for data packets, which hold raw binary: sums
        /// calArray[0..dataSize-1], keeps the low byte of the negated sum, and writes it as two
        /// uppercase hex ASCII characters at sumStartIdx.
        /// </summary>
        public void CalculateSum(ref Byte[] calArray, int dataSize, int sumStartIdx)
        {
            int sum = 0;
            int cnt;
            for (cnt = 0; cnt < dataSize; cnt++)
            {
                sum += calArray[cnt];
            }

            Byte checksum = (Byte)((-sum) & 0xFF);
            string _cs = checksum.ToString("X2");

            // Copy to command
            Array.Copy((Encoding.ASCII.GetBytes(_cs)), 0, calArray, sumStartIdx, _cs.Length);

        }

        /// <summary>
        /// Connection events are ignored in the four transfer states so a reconnect does not pull
        /// m_State out of the update sequence; otherwise the timer sends the line check next.
        /// </summary>
        private void Comm_OnConnect(object sender, CommEventArgs e)
        {

            switch (this.m_State)
            {
                case ProcState.enumTransferContact:
                case ProcState.enumTransferPreparing:
                case ProcState.enumTransferReady:
                case ProcState.enumTransfering:
                    // 送信中はスルー
                    break;
                default:
                    this.m_State = ProcState.enumConnect;
                    break;
            }
        }

        private void Comm_OnCannotConnect(object sender, CommEventArgs e)
        {
        }

        /// <summary>
        /// Outside the transfer states a disconnect returns to enumWait, from which the timer
        /// starts connecting again.
        /// </summary>
        private void Comm_OnDisconnect(object sender, CommEventArgs e)
        {

            switch (this.m_State)
            {
                case ProcState.enumTransferContact:
                case ProcState.enumTransferPreparing:
                case ProcState.enumTransferReady:
                case ProcState.enumTransfering:
                    // 送信中はスルー
                    break;
                default:
                    this.m_State = ProcState.enumWait;
                    break;
            }
        }

        /// <summary>
        /// Parses one reply frame and moves the shared state. The branch is chosen by the command
        /// code the reply contains, tested in this order, and by the status byte at PC_DATA_POS,
        /// where NAK (0x15) marks a refusal.
        /// </summary>
        private void Comm_OnComm(object sender, CommEventArgs e)
        {
            #region Receive Frame
            // Bytes after the first EOT belong to the next frame, so the event is handled in two
            // parts: up to that EOT, then the rest.
            int _eot = e.ReceiveData.IndexOf(BaseComm.bEOT);
            if ((_eot >= 0) && (_eot < e.ReceiveData.Count - 1))
            {
                this.Comm_OnComm(sender, new CommEventArgs(e.ReceiveData.GetRange(0, _eot + 1)));
                this.Comm_OnComm(sender, new CommEventArgs(e.ReceiveData.GetRange(_eot + 1, e.ReceiveData.Count - _eot - 1)));
                return;
            }
            bool isCompleted = false;
            foreach (byte _receive in e.ReceiveArray)
            {
                {
                    // Bytes before an STX are discarded while no frame is in progress.
                    if (this.m_RcvBuffer.Count == 0)
                    {
                        if (_receive == BaseComm.bSTX)
                        {
                            this.m_RcvBuffer.Enqueue(_receive);
                        }
                    }
                    else
                    {
                        m_RcvBuffer.Enqueue(_receive);

                        // EOT ends the frame; any bytes after it were split off above.
                        if (_receive == BaseComm.bEOT)
                        {
                            isCompleted = true;
                            break;
                        }
                    }
                }

            }

            // round中のため
            if (!isCompleted)
            {
                // An incomplete frame stays queued and is continued by the next event.
                return;
            }
            #endregion

            Byte[] _captureCmd = new Byte[m_RcvBuffer.Count];
            this.m_RcvBuffer.CopyTo(_captureCmd, 0);

            // Text starts after the STX; byte offsets in _captureCmd keep the STX at index 0, so
            // the status byte stays at PC_DATA_POS.
            string _rcvData = Encoding.ASCII.GetString(_captureCmd, 1, m_RcvBuffer.Count - 1);

            // Only replies containing the code of the command last sent are handled; others are
            // dropped, and with nothing pending only "FF,F," would match.
            if (!_rcvData.Contains(RK_Comm_List[(int)m_sndCmdType]))
            {
                m_RcvBuffer.Clear();
                return;
            }

            // Line-check reply; it must carry the model name from settings. The first success goes
            // to enumConnected so the timer asks for rewrite permission; with /NOEN, or when
            // already online, it goes to enumOnLine.
            if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_RCR]))
            {
                if (_rcvData.Contains(GX_Force_Program_Loader.Properties.Settings.Default.MODEL_NAME))
                {
                    if ((this.m_State != ProcState.enumOnLine) && (this.m_en))
                    {
                        this.m_State = ProcState.enumConnected;
                    }
                    else
                    {
                        this.m_State = ProcState.enumOnLine;
                    }

                    this.m_sndCmdType = RK_Cmd.cmd_non;
                }
                else
                {
                    // Over TCP/IP a reply without the model name but with NAK status still ends in
                    // enumConnected and clears the pending command.
                    if (CommType.TcpIp == m_Comm.CommuType && _captureCmd[PC_DATA_POS] == BaseComm.bNAK)
                    {
                        if ((this.m_State != ProcState.enumOnLine) && (this.m_en))
                        {
                            this.m_State = ProcState.enumConnected;
                        }
                        else
                        {
                            this.m_State = ProcState.enumOnLine;
                        }
                        this.m_State = ProcState.enumConnected;
                        this.m_sndCmdType = RK_Cmd.cmd_non;
                        this.m_strSndCmd = string.Empty;
                    }
                }
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_ENR]))
            {
                // Permission reply: any of these three status bytes puts the link online and
                // enables GO; any other value stops at enumENStop, where GO stays disabled.
                if ((_captureCmd[PC_DATA_POS] == 0x0C) || (_captureCmd[PC_DATA_POS] == BaseComm.bNAK) || (_captureCmd[PC_DATA_POS] == 0x30))
                {
                    this.m_State = ProcState.enumOnLine;
                    this.m_sndCmdType = RK_Cmd.cmd_non;
                    this.EnableGo(true);
                }
                else
                {
                    this.m_State = ProcState.enumENStop;
                }
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_W0R]))
            {
                if (_captureCmd[PC_DATA_POS] != BaseComm.bNAK)
                {
                    // The status byte is an ASCII digit; subtracting '0' gives the Mode_Type
                    // value, so '0' is normal and '1' update mode, and any other digit is an
                    // error.
                    int _nMode = _captureCmd[PC_DATA_POS] - 0x30;

                    switch (_nMode)
                    {
                        case (int)(Mode_Type.mode_Normal):
                        case (int)(Mode_Type.mode_FwUpdate):
                            this.m_NowModeType = (Mode_Type)_nMode;
                            this.m_State = ProcState.enumTransferPreparing;
                            break;
                        default:
                            this.m_State = ProcState.enumError;
                            break;
                    }
                }
                else
                {
                    this.m_State = ProcState.enumError;
                }
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_W8R])
                || _rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_W8W]))
            {
                // Sub mode query or set reply: the same digit decoding as W0,R, and it also
                // releases WaitRespons, which the Sub sequence uses after W8,W and its re-check.
                if (_captureCmd[PC_DATA_POS] != BaseComm.bNAK)
                {
                    int _nMode = _captureCmd[PC_DATA_POS] - 0x30;

                    switch (_nMode)
                    {
                        case (int)(Mode_Type.mode_Normal):
                        case (int)(Mode_Type.mode_FwUpdate):
                            this.m_NowModeType = (Mode_Type)_nMode;
                            this.m_State = ProcState.enumTransferPreparing;
                            break;
                        default:
                            this.m_State = ProcState.enumError;
                            break;
                    }

                    this.m_IsRevRes_FwUpdateCmd = true;
                }
                else
                {
                    this.m_State = ProcState.enumError;
                }
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_91S])
                || _rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_93S]))
            {
                // Transfer-start reply for Main or Sub: any status but NAK reaches
                // enumTransfering, which ActBeforeTransfer_FwUpdateData waits for.
                if (_captureCmd[PC_DATA_POS] == BaseComm.bNAK)
                {
                    this.m_State = ProcState.enumError;
                }
                else
                {
                    this.m_State = ProcState.enumTransfering;
                }
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_92R]))
            {
                //rev.1.14 更新--ここから
                if (_rcvData.Contains(GX_Force_Program_Loader.Properties.Settings.Default.MAIN_BREAK_ADDRESS))
                {
                    this.m_State = ProcState.enumTransfering;
                }
                else/* rev1.19→送られてきたアドレスが対象でない場合[AR13 2967行]　*/
                {
                    this.m_State = ProcState.enumError;
                }

                // The updater area reply counts only if it contains the Main break address text
                // from settings; the flag is set either way, so the waiter returns and m_State
                // tells the outcome.
                this.m_IsRevRes_FwUpdateCmd = true;
                //rev.1.14 更新--ここまで
            }
            else if (_rcvData.Contains(RK_Comm_List[(int)RK_Cmd.cmd_WSW]))
            {
                // Switch-info write reply: NAK is an error, anything else enumTransfering, and the
                // reply flag is set in both cases.
                if (_captureCmd[PC_DATA_POS] == BaseComm.bNAK)
                {
                    this.m_State = ProcState.enumError;
                }
                else
                {
                    this.m_State = ProcState.enumTransfering;
                }

                this.m_IsRevRes_FwUpdateCmd = true;
            }
            else if (_captureCmd[PC_DATA_POS] == BaseComm.bNAK)
            {
                // Any other accepted reply with NAK status only sets enumError, leaving
                // WaitRespons to time out.
                this.m_State = ProcState.enumError;
            }
            else
            {
                // Remaining accepted replies, such as those to WU,W, 90,S, 92,S, 92,W and the end
                // commands, release WaitRespons.
                this.m_IsRevRes_FwUpdateCmd = true;
            }

            // Clears the queue so the next frame starts fresh at its STX.
            m_RcvBuffer.Clear();
        }

        private delegate void EnableGoCallback(bool state);
        /// <summary>
        /// These four helpers set a control's Enabled state, re-invoking themselves on the UI
        /// thread when called from another thread, since Comm_OnComm calls EnableGo; the comparison
        /// skips redundant assignments.
        /// </summary>
        private void EnableGo(bool state)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableGoCallback(EnableGo), new object[] { state });
            }
            else
            {
                if (this.btnGO.Enabled != state)
                {
                    this.btnGO.Enabled = state;
                }
            }
        }
        private delegate void EnablePortCallback(bool state);
        private void EnablePort(bool state)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnablePortCallback(EnablePort), new object[] { state });
            }
            else
            {
                if (this.cbxPort.Enabled != state)
                {
                    this.cbxPort.Enabled = state;
                }
            }
        }

        private delegate void EnableOpenCallback(bool state);
        private void EnableOpen(bool state)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableOpenCallback(EnableOpen), new object[] { state });
            }
            else
            {
                if (this.btnOpen.Enabled != state)
                {
                    this.btnOpen.Enabled = state;
                }
            }
        }

        private delegate void EnableCloseCallback(bool state);
        private void EnableClose(bool state)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EnableCloseCallback(EnableClose), new object[] { state });
            }
            else
            {
                if (this.btnClose.Enabled != state)
                {
                    this.btnClose.Enabled = state;
                }
            }
        }

        /// <summary>
        /// Connection state machine, run each second while a port is open. Each state shows its
        /// status text and sends at most one command, whose reply moves m_State on in Comm_OnComm.
        /// The transfer states only update the label, because btnGO_Click drives the link itself.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            switch (this.m_State)
            {
                case ProcState.enumWait:
                    tsslState.Text = " Ready...";
                    // For the port name "IrDA" a device search runs and the first device found is
                    // connected to; other ports move to enumConnecting, which Comm_OnConnect turns
                    // into enumConnect.
                    if (this.m_Comm.PortName == "IrDA")
                    {
                        /* ***************************************************** */
                        /* RKIrDA接続サーチ                                      */
                        /* ***************************************************** */
                        IrDAComm.RkIrDAComm _irdaComm = new IrDAComm.RkIrDAComm(TRANSFER_DATA_MAX);
                        List<IrDAComm.IrDADeviceInfo> _devList;
                        _devList = _irdaComm.GetForDeviceList(null);
                        if (_devList.Count != 0)
                        {
                            this.m_State = ProcState.enumConnecting;
                            this.m_Comm.Connect(_devList[0].DeviceAddress);
                        }
                    }
                    else
                    {
                        this.m_State = ProcState.enumConnecting;
                    }

                    this.EnableGo(false);
                    this.updateEnabledPort();
                    // checkCOM closes the connection if the system port list has changed.
                    this.checkCOM(sender, e);
                    break;

                case ProcState.enumConnecting:
                    tsslState.Text = " Connecting...";
                    this.EnableGo(false);
                    this.updateEnabledPort();
                    this.checkCOM(sender, e);
                    break;
                case ProcState.enumConnect:
                    tsslState.Text = " Connect...";
                    // The line check is re-sent every tick until a reply containing the model name
                    // arrives.
                    this.SndRkComm(RK_Cmd.cmd_RCR, string.Empty);
                    this.EnableGo(false);
                    this.updateEnabledPort();
                    this.checkCOM(sender, e);
                    break;

                case ProcState.enumConnected:
                    tsslState.Text = " Connect...";
                    // With /NOEN the permission query is skipped and the link goes online at once.
                    if (this.m_en)
                    {
                        this.SndRkComm(RK_Cmd.cmd_ENR, string.Empty);
                    }
                    else
                    {
                        this.m_State = ProcState.enumOnLine;
                        this.EnableGo(true);
                        this.updateEnabledPort();
                        this.checkCOM(sender, e);
                    }
                    break;

                case ProcState.enumOnLine:
                    this.EnableGo(true);
                    this.updateEnabledPort();
                    // While online the line check is re-sent every tick, and each accepted reply
                    // keeps the state at enumOnLine.
                    this.SndRkComm(RK_Cmd.cmd_RCR, string.Empty);
                    lblWriteAddr.Text = "";
                    tsslState.Text = " ON Line...";
                    this.checkCOM(sender, e);
                    break;
                case ProcState.enumTransferContact:
                    tsslState.Text = " Transfer Contact.";
                    break;

                case ProcState.enumTransferPreparing:
                    tsslState.Text = " Transfer Preparing.";
                    break;

                case ProcState.enumTransferReady:
                    tsslState.Text = " Transfer Ready.";
                    break;

                case ProcState.enumTransfering:
                    tsslState.Text = " Transfer...";
                    break;

                case ProcState.enumTargetFail:
                    tsslState.Text = " Target Fail !!!";
                    break;

                case ProcState.enumError:
                    tsslState.Text = " Communication Error !!!";
                    this.checkCOM(sender, e);
                    break;

                case ProcState.enumErrorUpdaterAddress:
                    tsslState.Text = " Updater Address Error !!!";
                    break;

                // Rewriting was refused; GO stays disabled until the port is closed and reopened.
                case ProcState.enumENStop:
                    tsslState.Text = " Rewriting prohibited !!!";
                    this.EnableGo(false);
                    this.checkCOM(sender, e);
                    break;
            }
            // Keeps timer1 running after every tick unless btnClose_Click, which hands over to
            // timer2's port polling, stopped it, e.g. through checkCOM.
            this.timer1.Enabled = !this.timer2.Enabled;
        }

        /// <summary>
        /// Waits the given seconds while pumping messages, so the UI and the reply handler keep
        /// running.
        /// </summary>
        private void WaitForSpecifiedTime(double value)
        {
            DateTime _limitTime = DateTime.Now.AddSeconds(value);
            while (true)
            {
                if (_limitTime >= DateTime.Now)
                {
                    Application.DoEvents();
                }
                else
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Drops an online link back to enumWait so the timer reconnects; other states are left as
        /// they are.
        /// </summary>
        public void DisconnectTimerCallBack()
        {
            switch (this.m_State)
            {
                case ProcState.enumOnLine:
                    this.m_State = ProcState.enumWait;
                    break;
                default:
                    break;
            }
        }
        /* ****************************************************** */
        /* コマンドにヘッダセット　　　　　　　　　　             */
        /* ****************************************************** */
        public void SetHeader(RK_Cmd cmdType, ref string strCmdData)
        {
            // Header is STX, a two-character address, the channel "00" and the command code, e.g.
            // STX "00" "00" "92,W," for Main or STX "01" "00" "94,W," for Sub, 10 characters in
            // all; lblSndData shows the code of every header built.
            strCmdData = BaseComm.cSTX.ToString();
            switch (cmdType)
            {
                case RK_Cmd.cmd_RCR:
                case RK_Cmd.cmd_90S_end: /* rev1.18　更新終了通知はRC,Rが使われる / AR800☆ */
                    strCmdData += this.m_strCmdFixAddr;
                    break;
                default:
                    strCmdData += this.getRkCmdAddr();
                    break;
            }
            strCmdData += this.m_strCmdCh;
            strCmdData += this.RK_Comm_List[(int)cmdType];

            lblSndData.Text = this.RK_Comm_List[(int)cmdType];
            Application.DoEvents();
        }
        /* ****************************************************** */
        /* コマンドにフッタセット　　　　　　　　　　             */
        /* ****************************************************** */
        public void SetFooter(ref string strCmdData)
        {
            // The checksum covers everything from STX through this ETX.
            strCmdData += BaseComm.cETX.ToString();
            strCmdData += this.CalculateSum(strCmdData);
            strCmdData += BaseComm.cEOT.ToString();
        }

        /* ****************************************************** */
        /* RKコマンド送信                                         */
        /*  引数：書込みコマンド種別、送信パラメータ              */
        /* ****************************************************** */
        public void SndRkComm(RK_Cmd cmdType, string strParam)
        {
            // Builds and sends a text command. The pending text and type are recorded only after
            // Send returns, and any exception is logged and swallowed, so the caller's following
            // wait times out.
            try
            {
                string strCmdData = string.Empty;
                this.SetHeader(cmdType, ref strCmdData);

                if (!string.IsNullOrEmpty(strParam))
                {
                    strCmdData += strParam;
                }
                this.SetFooter(ref strCmdData);

                m_Comm.Send(strCmdData);
                this.m_strSndCmd = strCmdData;
                this.m_sndCmdType = cmdType;
            }
            catch (Exception Ex)
            {
                if (this.m_Comm != null)
                {
                    BaseAppLog.Write("{0} \n m_Comm != null \n", new object[] { Ex.StackTrace });
                }
                else
                {
                    BaseAppLog.Write("{0} \n m_Comm == null \n", new object[] { Ex.StackTrace });
                }
            }
        }
        /* ****************************************************** */
        /* 指定された状態に変化するまで待つ関数　※マウスとか触れます　　　　　 */
        /* ****************************************************** */
        public void WaitCngStatus(double waitTime, ref List<ProcState> stopWaitStatus, string strErr, string strTimeOut)
        {//引数 待ち時間秒代文字列、✕になったら帰る関数、帰り値が帰らなかった時の文字列、帰り値が帰るまで回し続けた時の文字列
            // Polls m_State until it equals one of stopWaitStatus, pumping messages between
            // checks. A target state is tested before enumError; enumError throws strErr and the
            // deadline throws strTimeOut. On success the pending command is cleared and
            // m_sndCmdType reset, so later replies to it are dropped.
            bool isBreak;
            DateTime _limitTime;
            #region NOTE
            //マウスとか触れます
            #endregion
            _limitTime = DateTime.Now.AddSeconds(waitTime);

            isBreak = false;
            do
            {

                stopWaitStatus.ForEach((ProcState status) =>
                {

                    if (this.m_State == status)
                    {

                        isBreak = true;

                    }
                });

                if (isBreak)
                {
                    // When no text command is pending, the data packet buffer is zeroed instead.
                    if (string.IsNullOrEmpty(this.m_strSndCmd))
                    {
                        Array.Clear(m_cmdArray, 0, TRANSFER_DATA_MAX);
                    }
                    else
                    {
                        this.m_strSndCmd = string.Empty;
                    }

                    this.m_sndCmdType = RK_Cmd.cmd_non;
                    return;
                }
                else if (this.m_State == ProcState.enumError)
                {
                    throw new RKException(strErr);
                }
                Application.DoEvents();//Threadを待機するのでマウスとか触れる
            } while (!(_limitTime < DateTime.Now));
            throw new RKException(strTimeOut);
        }
        /* ****************************************************** */
        /* RKCOMM 回線応答待ち                                    */
        /* ****************************************************** */
        private void WaitRespons(double waitTime)
        {
            // The flag is cleared on entry, so only a reply handled after this point counts.
            this.m_IsRevRes_FwUpdateCmd = false;
            DateTime _limitTime;

            Application.DoEvents();

            _limitTime = DateTime.Now.AddSeconds(waitTime);

            do
            {
                if (this.m_IsRevRes_FwUpdateCmd)
                {
                    if (string.IsNullOrEmpty(this.m_strSndCmd))
                    {
                        Array.Clear(m_cmdArray, 0, TRANSFER_DATA_MAX);
                    }
                    else
                    {
                        this.m_strSndCmd = string.Empty;
                    }

                    this.m_sndCmdType = RK_Cmd.cmd_non;
                    Thread.Sleep(0);
                    return;
                }

                Application.DoEvents();

            } while (_limitTime >= DateTime.Now);

            // Timeouts are logged with the time of day before the exception reaches btnGO_Click.
            BaseAppLog.Write("{0} No response (Timeout)\n", new object[] { DateTime.Now.ToString("HH:mm:ss.fff") });
            throw new RKException("No response (Timeout)");
        }
        /* ****************************************************** */
        /* 書込み事前処理                                         */
        /* ****************************************************** */
        private void ActBeforeTransfer_FwUpdateData()
        {
            // Pre-transfer sequence; every step waits for its reply before the next is sent.
            List<ProcState> _waitCngProc = new List<ProcState>();

            // Only an online link may start; any other state throws before anything is sent.
            if (this.m_State != ProcState.enumOnLine)
            {
                throw new RKException("PC Appli Status Error");
            }

            // アプリ情報更新
            this.m_State = ProcState.enumTransferContact;
            // Cleared so that only a fresh mode reply decides whether to switch modes.
            this.m_NowModeType = Mode_Type.mode_non;

            // rev1.15 ↑早い段階でセットしておかないと、外から再起動がかかった時に接続できなくなるので
            /* 動作モードを判定 */
            _waitCngProc.Clear();
            // The W0,R reply moves to enumTransferPreparing and records the current mode; NAK or
            // an unknown mode throws.
            _waitCngProc.Add(ProcState.enumTransferPreparing);
            if (this.rdoMain.Checked)
            {
                this.SndRkComm(RK_Cmd.cmd_W0R, string.Empty);
                this.WaitCngStatus(TIME_OUT_SEC, ref _waitCngProc, "The transfer destination is not ready. [NAK] received", "No response (Timeout)");

                /* 通常モードなら、マイコンの書き換えモードを設定する */
                if (this.m_NowModeType == Mode_Type.mode_Normal)
                {
                    // From normal mode: request update mode, announce the main update start, then
                    // wait WAIT_START_UP_SEC seconds for the target; a target already in update
                    // mode skips all three.
                    this.SndRkComm(RK_Cmd.cmd_WUW, this.m_strCom_Param_FwUpdateMode);
                    this.WaitRespons(TIME_OUT_SEC);

                    this.SndRkComm(RK_Cmd.cmd_90S_start, string.Empty);
                    this.WaitRespons(TIME_OUT_SEC);
                    this.WaitTargetTime(WAIT_START_UP_SEC);
                }

                // アプリ情報更新
                this.m_State = ProcState.enumTransferReady;
                _waitCngProc.Clear();
                _waitCngProc.Add(ProcState.enumTransfering);

                this.SndRkComm(RK_Cmd.cmd_91S, string.Empty);
                this.WaitCngStatus(TIME_OUT_SEC, ref _waitCngProc, "The transfer destination is not ready. [NAK] received", "No response (Timeout)");
            }
            else
            {
                // Sub path: the mode query is W8,R, whose reply sets enumTransferPreparing the
                // same way as W0,R.
                this.SndRkComm(RK_Cmd.cmd_W8R, string.Empty);
                this.WaitCngStatus(TIME_OUT_SEC, ref _waitCngProc, "The transfer destination is not ready. [NAK] received", "No response (Timeout)");
                /* --------------------------- */
                /* 通常モードなら、マイコンの書き換えモードを設定する */
                /* --------------------------- */
                if (this.m_NowModeType == Mode_Type.mode_Normal)
                {
                    // The Sub switch has no start notice or start-up pause; the mode is queried
                    // again after W8,W.
                    this.SndRkComm(RK_Cmd.cmd_W8W, this.m_strCom_Param_FwUpdateMode);
                    this.WaitRespons(TIME_OUT_SEC);
 
                    //再確認
                    this.SndRkComm(RK_Cmd.cmd_W8R, string.Empty);
                    this.WaitRespons(TIME_OUT_SEC);
                }

                // アプリ情報更新
                this.m_State = ProcState.enumTransferReady;
                _waitCngProc.Clear();
                _waitCngProc.Add(ProcState.enumTransfering);

                // 93,S announces the Sub transfer, and its reply must bring enumTransfering.
                this.SndRkComm(RK_Cmd.cmd_93S, string.Empty);
                this.WaitCngStatus(TIME_OUT_SEC, ref _waitCngProc, "The transfer destination is not ready. [NAK] received", "No response (Timeout)");
            }
        }

        /// <summary>
        /// Sends 92,R and waits; the reply handler checks the reported area against the Main break
        /// address setting.
        /// </summary>
        private void getCurrent_FwUpdaterAddress()
        {
            this.SndRkComm(RK_Cmd.cmd_92R, string.Empty);
            this.WaitRespons(TIME_OUT_SEC);
        }

        /* ****************************************************** */
        /* 書込み事後処理                                         */
        /* ****************************************************** */
        private void ActAfterTransfer_FwUpdateData()
        {
            // Post-transfer: Main returns to normal mode with WU,W "0" then sends the 90,S end
            // notice with the fixed address; Sub uses W8,W "0" then RO,W. Each step must be
            // answered within TIME_OUT_SEC.
            if (this.rdoMain.Checked)
            {
                this.SndRkComm(RK_Cmd.cmd_WUW, this.m_strCom_Param_NormalMode);
                this.WaitRespons(TIME_OUT_SEC);

                this.SndRkComm(RK_Cmd.cmd_90S_end, string.Empty);
                this.WaitRespons(TIME_OUT_SEC);
            }
            else
            {
                this.SndRkComm(RK_Cmd.cmd_W8W, this.m_strCom_Param_NormalMode);
                this.WaitRespons(TIME_OUT_SEC);

                this.SndRkComm(RK_Cmd.cmd_ROW, string.Empty);
                this.WaitRespons(TIME_OUT_SEC);
            }
            this.m_strSndCmd = string.Empty;
        }

        /// <summary>
        /// Same message-pumping pause as WaitForSpecifiedTime; used for the start-up wait after
        /// 90,S.
        /// </summary>
        private void WaitTargetTime(double waitTime)
        {
            DateTime _limitTime;
            _limitTime = DateTime.Now.AddSeconds(waitTime);

            do
            {
                Application.DoEvents();
            } while (_limitTime >= DateTime.Now);
        }

        /// <summary>
        /// Writes the comm type text for CommType.Serial back to the INI on every call.
        /// </summary>
        private void updateEnabledPort()
        {
            this.m_strCommType = this.m_Comm.getStrCommType(CommType.Serial);
            this.m_INI["COMM", "COMM_METHOD"] = this.m_strCommType;
        }

        /// <summary>
        /// Falls back to setting defaults for an empty method or unparsable numbers; nothing is
        /// opened here.
        /// </summary>
        private void initComm()
        {
            this.m_strCommType = this.m_INI["COMM", "COMM_METHOD"];
            if (string.IsNullOrEmpty(this.m_strCommType))
            {
                this.m_strCommType = GX_Force_Program_Loader.Properties.Settings.Default.COMM_METHOD;
            }

            if (!int.TryParse(this.m_INI["COMM", "BAUD_RATE"], out this.m_BaudRate))
            {
                this.m_BaudRate = GX_Force_Program_Loader.Properties.Settings.Default.COMM_BAUDRATE;
            }

            if (!int.TryParse(this.m_INI["COMM", "CYCLE_TIME"], out this.m_CycleTime))
            {
                this.m_CycleTime = GX_Force_Program_Loader.Properties.Settings.Default.COMM_CYCLE_TIME;
            }
        }

        /// <summary>
        /// Main and Sub keep separate file paths under ROM_FILE in their own INI sections, chosen
        /// by the radio button at call time.
        /// </summary>
        private string getMotFileFullPath()
        {
            string _motFileFullPath;
            if (this.rdoMain.Checked)
            {
                _motFileFullPath = this.m_INI["MAIN", "ROM_FILE"];
            }
            else
            {
                _motFileFullPath = this.m_INI["SUB", "ROM_FILE"];
            }
            return _motFileFullPath;
        }
        private void setMotFileFullPath(string strFullPath)
        {
            if (this.rdoMain.Checked)
            {
                this.m_INI["MAIN", "ROM_FILE"] = strFullPath;
            }
            else
            {
                this.m_INI["SUB", "ROM_FILE"] = strFullPath;
            }
            return;
        }

        /// <summary>
        /// INI addresses are parsed as hexadecimal, e.g. "10000" reads as 0x10000; invalid text
        /// throws FormatException, which btnGO_Click reports as a generic error.
        /// </summary>
        private UInt64 getTopAddress()
        {
            UInt64 _address;
            if (this.rdoMain.Checked)
            {
                _address = Convert.ToUInt64(this.m_INI["MAIN", "TOP_ADDRESS"], 16);
            }
            else
            {
                _address = Convert.ToUInt64(this.m_INI["SUB", "TOP_ADDRESS"], 16);
            }
            return _address;
        }
        private UInt64 getBreakAddress()
        {
            UInt64 _address;
            if (this.rdoMain.Checked)
            {
                _address = Convert.ToUInt64(this.m_INI["MAIN", "BREAK_ADDRESS"], 16);
            }
            else
            {
                _address = Convert.ToUInt64(this.m_INI["SUB", "BREAK_ADDRESS"], 16);
            }
            return _address;
        }

        /// <summary>
        /// A base address exists only for Main.
        /// </summary>
        private UInt64 getBaseAddress()
        {
            return Convert.ToUInt64(this.m_INI["MAIN", "BASE_ADDRESS"], 16);
        }

        private string getRkCmdAddr()
        {
            int _cmdAddr;
            if (this.rdoMain.Checked)
            {
                _cmdAddr = (int)RkCmdAddr.enumRkCmdAddr_Main;
            }
            else
            {
                _cmdAddr = (int)RkCmdAddr.enumRkCmdAddr_Sub;
            }
            // E.g. Sub gives 1, so the field is "01".
            return "0" + _cmdAddr.ToString();
        }

        /// <summary>
        /// Bytes per packet for the selected target. Sub takes half its ASCII size (the INI's, or
        /// the setting's) because each byte is sent as two hex characters, e.g. 256 characters
        /// give 128 bytes.
        /// </summary>
        private int getTransferDataSize()
        {
            int _transferDataSize;
            if (this.rdoMain.Checked)
            {
                if (!int.TryParse(this.m_INI["MAIN", "TRANSFER_DATA_SIZE"], out _transferDataSize))
                {
                    _transferDataSize = GX_Force_Program_Loader.Properties.Settings.Default.MAIN_TRANSFER_DATA_SIZE;
                }
            }
            else
            {
                if (!int.TryParse(this.m_INI["SUB", "TRANSFER_ASCII_SIZE"], out _transferDataSize))
                {
                    // rev1.21 ↑文字列転送なので、Main用定義を流用しない
                    _transferDataSize = GX_Force_Program_Loader.Properties.Settings.Default.SUB_TRANSFER_ASCII_SIZE;
                }
                _transferDataSize /= 2;
            }

            return _transferDataSize;
        }

        /* ****************************************************** */
        /* IrDA/TCP/RS関わらず引数選択可能なシリアル用にジャンパ    */
        /*  引数：オープンポート             　                    */
        /* ****************************************************** */
        private void CommOpen(string strPortName)
        {
            // Any previous connection is closed first; the state returns to enumWait unless a
            // transfer is running, so the timer starts the connection sequence.
            if (this.m_Comm != null)
            {
                this.m_Comm.Close();
            }

            if ((this.m_State != ProcState.enumTransferContact)
              && (this.m_State != ProcState.enumTransferPreparing)
              && (this.m_State != ProcState.enumTransferReady)
              && (this.m_State != ProcState.enumTransfering))
            {
                this.m_State = ProcState.enumWait;
            }
            // The packet buffer size is passed along with port, baud rate, cycle time and the
            // default IP address and TCP port; the handlers are attached before Open so its events
            // reach them.
            this.m_Comm = new RKComm(this.m_strCommType, TRANSFER_DATA_MAX
              , strPortName, m_BaudRate, m_CycleTime, m_strInitIpAddr, m_InitTcpPort);

            this.m_Comm.OnConnect += new EventHandler<CommEventArgs>(this.Comm_OnConnect);
            this.m_Comm.OnCannotConnect += new EventHandler<CommEventArgs>(this.Comm_OnCannotConnect);
            this.m_Comm.OnDisconnect += new EventHandler<CommEventArgs>(this.Comm_OnDisconnect);
            this.m_Comm.OnComm += new EventHandler<CommEventArgs>(this.Comm_OnComm);
            this.m_Comm.Open();
            // Stores the connection's own comm type text in the INI.
            this.m_INI["COMM", "COMM_METHOD"] = this.m_Comm.getStrCommType();

        }

        /// <summary>
        /// Closes the link, drops the receive queue and parser, and zeroes the packet buffer when
        /// the form closes.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.m_Comm != null)
            {
                this.m_Comm.Close();
                this.m_Comm = null;
            }

            if (this.m_RcvBuffer != null)
            {
                this.m_RcvBuffer.Clear();
                this.m_RcvBuffer = null;
            }

            if (this.rom != null)
            {
                this.rom = null;
            }

            Array.Clear(m_cmdArray, 0, m_cmdArray.Length);
        }

        /// <summary>
        /// Switching to Main reloads Main's file path and checks and enables the option boxes;
        /// chkMain must be checked for btnGO_Click to send the Main image.
        /// </summary>
        private void rdoMain_CheckedChanged(object sender, EventArgs e)
        {
            tbxSFile.Text = getMotFileFullPath();
            this.setMotFileFullPath(this.tbxSFile.Text);
            chkMain.Checked = true;
            chkMain.Enabled = true;
            chkUpdateOther.Checked = true;
            chkUpdateOther.Enabled = true;
            chkUpdateCurr.Checked = true;
            chkUpdateCurr.Enabled = true;
            chkBoot.Checked = true;
            chkBoot.Enabled = true;
        }

        /// <summary>
        /// Switching to Sub reloads Sub's path and clears and disables the option boxes, which the
        /// Sub path does not read.
        /// </summary>
        private void rdoSub_CheckedChanged(object sender, EventArgs e)
        {
            tbxSFile.Text = getMotFileFullPath();
            this.setMotFileFullPath(this.tbxSFile.Text);
            chkMain.Checked = false;
            chkMain.Enabled = false;
            chkBoot.Checked = false;
            chkBoot.Enabled = false;
            chkUpdateOther.Checked = false;
            chkUpdateOther.Enabled = false;
            chkUpdateCurr.Checked = false;
            chkUpdateCurr.Enabled = false;
        }

        /// <summary>
        /// Port polling by timer2 stops while a port is open, and timer1 starts the connection
        /// state machine.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (cbxPort.Text != "")
            {
                this.timer2.Enabled = false;

                this.CommOpen(cbxPort.Text);
                this.timer1.Enabled = true;

                this.EnablePort(false);
                this.EnableOpen(false);
                this.EnableClose(true);

                if (m_option)
                {
                    this.m_Comm.needLog = true;
                }
            }
        }

        /// <summary>
        /// Stops the state machine, forgets any pending reply, closes the link and resets state and
        /// UI to enumWait, then resumes port polling; GO stays disabled until the next connection
        /// reaches online.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            this.timer1.Enabled = false;

            this.m_sndCmdType = RK_Cmd.cmd_non;
            if ((this.m_Comm != null))
            {
                this.m_Comm.Close();

                this.updateEnabledPort();
            }

            this.EnablePort(true);
            this.EnableOpen(true);
            this.EnableClose(false);

            btnSFile.Enabled = tbxSFile.Enabled = tbxAutoFile.Enabled = true;

            this.m_State = ProcState.enumWait;
            pbarTranse.Value = 0;
            lblSndData.Text = lblWriteAddr.Text = "";
            tsslState.Text = " Ready...";
            EnableGo(false);

            this.timer2.Enabled = true;
        }

        /// <summary>
        /// Compares the system port list with the combo box; if the selected port is present and
        /// the counts match, nothing happens. Otherwise the list is rebuilt, any connection closed
        /// through btnClose_Click, and the last enumerated port selected, e.g. ports COM1 and COM3
        /// select COM3. The selection change then saves that port to the INI through
        /// cbxPort_SelectedIndexChanged.
        /// </summary>
        private void checkCOM(object sender, EventArgs e)
        {
            bool _changed = false;

            string _selectedPort = this.cbxPort.Text;

            // get all ports
            string[] ports = SerialPort.GetPortNames();
            foreach (string port in ports)
            {
                if (port == _selectedPort)
                {
                    if (this.cbxPort.Items.Count == ports.Length)
                    {
                        // port is selected yet, nothing changed
                        return;
                    }
                    else
                    {
                        _changed = true;
                        break;
                    }
                }
            }

            // port may be plugged or be unplugged , update port drop down
            this.cbxPort.Items.Clear();
            foreach (string port in ports)
            {
                this.cbxPort.Items.Add(port);
                _selectedPort = port;
            }
            btnClose_Click(sender, e);

            if (_changed)
            {
                // select a port other then selected.
                this.cbxPort.Text = _selectedPort;
            }
            else
            {
                // keep com port
                this.cbxPort.Text = _selectedPort;
            }
        }

        /// <summary>
        /// Runs every second while no port is open.
        /// </summary>
        private void timer2_Tick(object sender, EventArgs e)
        {
            checkCOM(sender, e);
        }
        /* ****************************************************** */
        /* enm列挙体                                              */
        /* ****************************************************** */
        public enum ProcState
        {
            /// <summary>
            /// Connection progress runs Wait, Connecting, Connect, Connected, OnLine; the Transfer
            /// states are set during GO and are ignored by connect and disconnect events.
            /// </summary>
            enumNop,
            enumWait,
            enumConnecting,
            enumConnect,
            enumConnected,
            enumOnLine,
            enumTransferContact,
            enumTransferPreparing,
            enumTransferReady,
            enumTransfering,
            enumTargetFail,
            enumError,
            enumErrorUpdaterAddress,
            enumENStop
        };

        /// <summary>
        /// Values 0 and 1 match the ASCII digit in mode replies and the WU,W and W8,W parameters.
        /// </summary>
        public enum Mode_Type
        {
            mode_Normal,
            mode_FwUpdate,
            mode_non
        };

        /// <summary>
        /// Thrown for protocol failures such as NAK, timeout or a wrong state; btnGO_Click shows
        /// these under their own title.
        /// </summary>
        public class RKException : Exception
        {
            public RKException()
                : base()
            {
            }

            public RKException(string Message)
                : base(Message)
            {
            }

            public RKException(string Message, Exception Ex)
                : base(Message, Ex)
            {
            }
        }
    }
}
