using System;
using System.Windows.Forms;
using Microsoft.VisualBasic;

namespace Belnedex.NetworkLicense
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class ProxyOptionDialog : global::System.Windows.Forms.Form
    {
        private global::System.ComponentModel.IContainer components;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_ok")]
        private global::System.Windows.Forms.Button __ok;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_cancel")]
        private global::System.Windows.Forms.Button __cancel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_hasProxy")]
        private global::System.Windows.Forms.RadioButton __hasProxy;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_standard")]
        private global::System.Windows.Forms.RadioButton __standard;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_test")]
        private global::System.Windows.Forms.Button __test;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyPanel")]
        private global::System.Windows.Forms.Panel __proxyPanel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_setupMyself")]
        private global::System.Windows.Forms.RadioButton __setupMyself;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_setupFromIE")]
        private global::System.Windows.Forms.RadioButton __setupFromIE;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_guideLabel")]
        private global::System.Windows.Forms.Label __guideLabel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxySetupPanel")]
        private global::System.Windows.Forms.Panel __proxySetupPanel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("Label1")]
        private global::System.Windows.Forms.Label _Label1;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyPort")]
        private global::System.Windows.Forms.TextBox __proxyPort;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyAddressLabel")]
        private global::System.Windows.Forms.Label __proxyAddressLabel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyAddress")]
        private global::System.Windows.Forms.TextBox __proxyAddress;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_needCertificateCheckBox")]
        private global::System.Windows.Forms.CheckBox __needCertificateCheckBox;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyUserIDLabel")]
        private global::System.Windows.Forms.Label __proxyUserIDLabel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyAddressGuide")]
        private global::System.Windows.Forms.Label __proxyAddressGuide;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyUserID")]
        private global::System.Windows.Forms.TextBox __proxyUserID;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyUserPass")]
        private global::System.Windows.Forms.TextBox __proxyUserPass;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyUserPassLabel")]
        private global::System.Windows.Forms.Label __proxyUserPassLabel;
        [global::System.Runtime.CompilerServices.AccessedThroughProperty("_proxyPortGuide")]
        private global::System.Windows.Forms.Label __proxyPortGuide;

        private ProductManageArgs.ProxyOptionAgrs _ProxyOption;


        //Form は Dispose をオーバーライドしてコンポーネント一覧をクリーンアップします。
        [global::System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        //この呼び出しは作業用です。
        [global::System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            _ok = new global::System.Windows.Forms.Button();
            _cancel = new global::System.Windows.Forms.Button();
            _hasProxy = new global::System.Windows.Forms.RadioButton();
            _standard = new global::System.Windows.Forms.RadioButton();
            _test = new global::System.Windows.Forms.Button();
            _proxyPanel = new global::System.Windows.Forms.Panel();
            _setupMyself = new global::System.Windows.Forms.RadioButton();
            _setupFromIE = new global::System.Windows.Forms.RadioButton();
            _guideLabel = new global::System.Windows.Forms.Label();
            _proxySetupPanel = new global::System.Windows.Forms.Panel();
            _proxyPortGuide = new global::System.Windows.Forms.Label();
            Label1 = new global::System.Windows.Forms.Label();
            _proxyPort = new global::System.Windows.Forms.TextBox();
            _proxyAddressLabel = new global::System.Windows.Forms.Label();
            _proxyAddress = new global::System.Windows.Forms.TextBox();
            _needCertificateCheckBox = new global::System.Windows.Forms.CheckBox();
            _proxyUserIDLabel = new global::System.Windows.Forms.Label();
            _proxyAddressGuide = new global::System.Windows.Forms.Label();
            _proxyUserID = new global::System.Windows.Forms.TextBox();
            _proxyUserPass = new global::System.Windows.Forms.TextBox();
            _proxyUserPassLabel = new global::System.Windows.Forms.Label();
            _proxyPanel.SuspendLayout();
            _proxySetupPanel.SuspendLayout();
            SuspendLayout();
            // 
            // _ok
            // 
            _ok.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
            _ok.Location = new global::System.Drawing.Point(373, 492);
            _ok.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _ok.Name = "_ok";
            _ok.Size = new global::System.Drawing.Size(125, 38);
            _ok.TabIndex = 31;
            _ok.Tag = "";
            _ok.Text = "OK";
            _ok.UseVisualStyleBackColor = true;
            // 
            // _cancel
            // 
            _cancel.Anchor = (global::System.Windows.Forms.AnchorStyles)(global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right);
            _cancel.Location = new global::System.Drawing.Point(505, 492);
            _cancel.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _cancel.Name = "_cancel";
            _cancel.Size = new global::System.Drawing.Size(125, 38);
            _cancel.TabIndex = 30;
            _cancel.Tag = "";
            _cancel.Text = "キャンセル";
            _cancel.UseVisualStyleBackColor = true;
            // 
            // _hasProxy
            // 
            _hasProxy.AutoSize = true;
            _hasProxy.Location = new global::System.Drawing.Point(21, 57);
            _hasProxy.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _hasProxy.Name = "_hasProxy";
            _hasProxy.Size = new global::System.Drawing.Size(153, 16);
            _hasProxy.TabIndex = 29;
            _hasProxy.TabStop = true;
            _hasProxy.Tag = "";
            _hasProxy.Text = "プロキシサーバーを経由する";
            _hasProxy.UseVisualStyleBackColor = true;
            // 
            // _standard
            // 
            _standard.AutoSize = true;
            _standard.Checked = true;
            _standard.Location = new global::System.Drawing.Point(21, 20);
            _standard.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _standard.Name = "_standard";
            _standard.Size = new global::System.Drawing.Size(163, 16);
            _standard.TabIndex = 28;
            _standard.TabStop = true;
            _standard.Tag = "";
            _standard.Text = "プロキシサーバーを経由しない";
            _standard.UseVisualStyleBackColor = true;
            // 
            // _test
            // 
            _test.Location = new global::System.Drawing.Point(485, 11);
            _test.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _test.Name = "_test";
            _test.Size = new global::System.Drawing.Size(145, 79);
            _test.TabIndex = 27;
            _test.Tag = "";
            _test.Text = "接続をテストする";
            _test.UseVisualStyleBackColor = true;
            // 
            // _proxyPanel
            // 
            _proxyPanel.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            _proxyPanel.Controls.Add(_setupMyself);
            _proxyPanel.Controls.Add(_setupFromIE);
            _proxyPanel.Controls.Add(_guideLabel);
            _proxyPanel.Controls.Add(_proxySetupPanel);
            _proxyPanel.Enabled = false;
            _proxyPanel.Location = new global::System.Drawing.Point(21, 118);
            _proxyPanel.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxyPanel.Name = "_proxyPanel";
            _proxyPanel.Size = new global::System.Drawing.Size(609, 362);
            _proxyPanel.TabIndex = 26;
            // 
            // _setupMyself
            // 
            _setupMyself.AutoSize = true;
            _setupMyself.Location = new global::System.Drawing.Point(25, 101);
            _setupMyself.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _setupMyself.Name = "_setupMyself";
            _setupMyself.Size = new global::System.Drawing.Size(100, 16);
            _setupMyself.TabIndex = 14;
            _setupMyself.Tag = "";
            _setupMyself.Text = "手動で設定する";
            _setupMyself.UseVisualStyleBackColor = true;
            // 
            // _setupFromIE
            // 
            _setupFromIE.AutoSize = true;
            _setupFromIE.Location = new global::System.Drawing.Point(25, 60);
            _setupFromIE.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _setupFromIE.Name = "_setupFromIE";
            _setupFromIE.Size = new global::System.Drawing.Size(213, 16);
            _setupFromIE.TabIndex = 13;
            _setupFromIE.Tag = "";
            _setupFromIE.Text = "インターネットオプションの設定を使用する";
            _setupFromIE.UseVisualStyleBackColor = true;
            // 
            // _guideLabel
            // 
            _guideLabel.AutoSize = true;
            _guideLabel.Font = new global::System.Drawing.Font("MS UI Gothic", 9.0f, global::System.Drawing.FontStyle.Bold, global::System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            _guideLabel.ForeColor = global::System.Drawing.Color.Red;
            _guideLabel.Location = new global::System.Drawing.Point(23, 14);
            _guideLabel.Name = "_guideLabel";
            _guideLabel.Size = new global::System.Drawing.Size(447, 24);
            _guideLabel.TabIndex = 21;
            _guideLabel.Tag = "";
            _guideLabel.Text = "※プロキシサーバーの設定にて、www.license-vendor.exampleへのキャッシュを" + "\r\n" + "OFFにしてください";
            // 
            // _proxySetupPanel
            // 
            _proxySetupPanel.BorderStyle = global::System.Windows.Forms.BorderStyle.FixedSingle;
            _proxySetupPanel.Controls.Add(_proxyPortGuide);
            _proxySetupPanel.Controls.Add(Label1);
            _proxySetupPanel.Controls.Add(_proxyPort);
            _proxySetupPanel.Controls.Add(_proxyAddressLabel);
            _proxySetupPanel.Controls.Add(_proxyAddress);
            _proxySetupPanel.Controls.Add(_needCertificateCheckBox);
            _proxySetupPanel.Controls.Add(_proxyUserIDLabel);
            _proxySetupPanel.Controls.Add(_proxyAddressGuide);
            _proxySetupPanel.Controls.Add(_proxyUserID);
            _proxySetupPanel.Controls.Add(_proxyUserPass);
            _proxySetupPanel.Controls.Add(_proxyUserPassLabel);
            _proxySetupPanel.Enabled = false;
            _proxySetupPanel.Location = new global::System.Drawing.Point(48, 128);
            _proxySetupPanel.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxySetupPanel.Name = "_proxySetupPanel";
            _proxySetupPanel.Size = new global::System.Drawing.Size(529, 217);
            _proxySetupPanel.TabIndex = 12;
            // 
            // _proxyPortGuide
            // 
            _proxyPortGuide.AutoSize = true;
            _proxyPortGuide.Font = new global::System.Drawing.Font("MS UI Gothic", 9.0f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            _proxyPortGuide.ForeColor = global::System.Drawing.Color.Blue;
            _proxyPortGuide.Location = new global::System.Drawing.Point(15, 84);
            _proxyPortGuide.Name = "_proxyPortGuide";
            _proxyPortGuide.Size = new global::System.Drawing.Size(351, 12);
            _proxyPortGuide.TabIndex = 12;
            _proxyPortGuide.Tag = "";
            _proxyPortGuide.Text = "ご利用環境のプロキシサーバーの外部接続用のポート番号を設定します。";
            // 
            // Label1
            // 
            Label1.AutoSize = true;
            Label1.Location = new global::System.Drawing.Point(15, 65);
            Label1.Name = "Label1";
            Label1.Size = new global::System.Drawing.Size(39, 12);
            Label1.TabIndex = 11;
            Label1.Tag = "";
            Label1.Text = "ポート：";
            // 
            // _proxyPort
            // 
            _proxyPort.Location = new global::System.Drawing.Point(132, 61);
            _proxyPort.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxyPort.Name = "_proxyPort";
            _proxyPort.Size = new global::System.Drawing.Size(75, 19);
            _proxyPort.TabIndex = 4;
            _proxyPort.Text = "8080";
            // 
            // _proxyAddressLabel
            // 
            _proxyAddressLabel.AutoSize = true;
            _proxyAddressLabel.Location = new global::System.Drawing.Point(15, 18);
            _proxyAddressLabel.Name = "_proxyAddressLabel";
            _proxyAddressLabel.Size = new global::System.Drawing.Size(47, 12);
            _proxyAddressLabel.TabIndex = 1;
            _proxyAddressLabel.Tag = "";
            _proxyAddressLabel.Text = "アドレス：";
            // 
            // _proxyAddress
            // 
            _proxyAddress.Location = new global::System.Drawing.Point(132, 14);
            _proxyAddress.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxyAddress.Name = "_proxyAddress";
            _proxyAddress.Size = new global::System.Drawing.Size(257, 19);
            _proxyAddress.TabIndex = 2;
            _proxyAddress.Text = "localhost";
            // 
            // _needCertificateCheckBox
            // 
            _needCertificateCheckBox.AutoSize = true;
            _needCertificateCheckBox.Enabled = false;
            _needCertificateCheckBox.Location = new global::System.Drawing.Point(14, 115);
            _needCertificateCheckBox.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _needCertificateCheckBox.Name = "_needCertificateCheckBox";
            _needCertificateCheckBox.Size = new global::System.Drawing.Size(122, 16);
            _needCertificateCheckBox.TabIndex = 5;
            _needCertificateCheckBox.Tag = "";
            _needCertificateCheckBox.Text = "ユーザー認証の設定";
            _needCertificateCheckBox.UseVisualStyleBackColor = true;
            // 
            // _proxyUserIDLabel
            // 
            _proxyUserIDLabel.AutoSize = true;
            _proxyUserIDLabel.Location = new global::System.Drawing.Point(51, 150);
            _proxyUserIDLabel.Name = "_proxyUserIDLabel";
            _proxyUserIDLabel.Size = new global::System.Drawing.Size(62, 12);
            _proxyUserIDLabel.TabIndex = 6;
            _proxyUserIDLabel.Tag = "";
            _proxyUserIDLabel.Text = "ユーザーID：";
            // 
            // _proxyAddressGuide
            // 
            _proxyAddressGuide.AutoSize = true;
            _proxyAddressGuide.Font = new global::System.Drawing.Font("MS UI Gothic", 9.0f, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            _proxyAddressGuide.ForeColor = global::System.Drawing.Color.Blue;
            _proxyAddressGuide.Location = new global::System.Drawing.Point(15, 37);
            _proxyAddressGuide.Name = "_proxyAddressGuide";
            _proxyAddressGuide.Size = new global::System.Drawing.Size(422, 12);
            _proxyAddressGuide.TabIndex = 10;
            _proxyAddressGuide.Tag = "";
            _proxyAddressGuide.Text = "ご利用環境のプロキシサーバーのアドレス（IPアドレスまたはドメインアドレス）を設定します。";
            // 
            // _proxyUserID
            // 
            _proxyUserID.Enabled = false;
            _proxyUserID.Location = new global::System.Drawing.Point(131, 150);
            _proxyUserID.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxyUserID.Name = "_proxyUserID";
            _proxyUserID.Size = new global::System.Drawing.Size(258, 19);
            _proxyUserID.TabIndex = 7;
            // 
            // _proxyUserPass
            // 
            _proxyUserPass.Enabled = false;
            _proxyUserPass.Location = new global::System.Drawing.Point(131, 180);
            _proxyUserPass.Margin = new global::System.Windows.Forms.Padding(3, 4, 3, 4);
            _proxyUserPass.Name = "_proxyUserPass";
            _proxyUserPass.Size = new global::System.Drawing.Size(258, 19);
            _proxyUserPass.TabIndex = 9;
            // 
            // _proxyUserPassLabel
            // 
            _proxyUserPassLabel.AutoSize = true;
            _proxyUserPassLabel.Location = new global::System.Drawing.Point(51, 180);
            _proxyUserPassLabel.Name = "_proxyUserPassLabel";
            _proxyUserPassLabel.Size = new global::System.Drawing.Size(58, 12);
            _proxyUserPassLabel.TabIndex = 8;
            _proxyUserPassLabel.Tag = "";
            _proxyUserPassLabel.Text = "パスワード：";
            // 
            // ProxyOptionDialog
            // 
            AutoScaleDimensions = new global::System.Drawing.SizeF(6.0f, 12.0f);
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new global::System.Drawing.Size(651, 541);
            Controls.Add(_ok);
            Controls.Add(_cancel);
            Controls.Add(_hasProxy);
            Controls.Add(_standard);
            Controls.Add(_test);
            Controls.Add(_proxyPanel);
            FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "ProxyOptionDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "プロキシサーバー経由でのアクセスの設定";
            _proxyPanel.ResumeLayout(false);
            _proxyPanel.PerformLayout();
            _proxySetupPanel.ResumeLayout(false);
            _proxySetupPanel.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        internal virtual global::System.Windows.Forms.Button _ok
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __ok;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_Click = new global::System.EventHandler(_okButton_Click);
                if (__ok != null)
                {
                    __ok.Click -= value_Click;
                }

                __ok = value;
                if (__ok != null)
                {
                    __ok.Click += value_Click;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Button _cancel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __cancel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_Click = new global::System.EventHandler(_cancel_Click);
                if (__cancel != null)
                {
                    __cancel.Click -= value_Click;
                }

                __cancel = value;
                if (__cancel != null)
                {
                    __cancel.Click += value_Click;
                }
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton _hasProxy
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __hasProxy;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_CheckedChanged = new global::System.EventHandler(ProxySwithing);
                if (__hasProxy != null)
                {
                    __hasProxy.CheckedChanged -= value_CheckedChanged;
                }

                __hasProxy = value;
                if (__hasProxy != null)
                {
                    __hasProxy.CheckedChanged += value_CheckedChanged;
                }
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton _standard
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __standard;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_CheckedChanged = new global::System.EventHandler(ProxySwithing);
                if (__standard != null)
                {
                    __standard.CheckedChanged -= value_CheckedChanged;
                }

                __standard = value;
                if (__standard != null)
                {
                    __standard.CheckedChanged += value_CheckedChanged;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Button _test
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __test;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_Click = new global::System.EventHandler(_test_Click);
                if (__test != null)
                {
                    __test.Click -= value_Click;
                }

                __test = value;
                if (__test != null)
                {
                    __test.Click += value_Click;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Panel _proxyPanel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyPanel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyPanel = value;
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton _setupMyself
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __setupMyself;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_CheckedChanged = new global::System.EventHandler(SetupSwitching);
                if (__setupMyself != null)
                {
                    __setupMyself.CheckedChanged -= value_CheckedChanged;
                }

                __setupMyself = value;
                if (__setupMyself != null)
                {
                    __setupMyself.CheckedChanged += value_CheckedChanged;
                }
            }
        }

        internal virtual global::System.Windows.Forms.RadioButton _setupFromIE
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __setupFromIE;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_CheckedChanged = new global::System.EventHandler(SetupSwitching);
                if (__setupFromIE != null)
                {
                    __setupFromIE.CheckedChanged -= value_CheckedChanged;
                }

                __setupFromIE = value;
                if (__setupFromIE != null)
                {
                    __setupFromIE.CheckedChanged += value_CheckedChanged;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label _guideLabel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __guideLabel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __guideLabel = value;
            }
        }

        internal virtual global::System.Windows.Forms.Panel _proxySetupPanel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxySetupPanel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxySetupPanel = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label Label1
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox _proxyPort
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyPort;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyPort = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label _proxyAddressLabel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyAddressLabel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyAddressLabel = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox _proxyAddress
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyAddress;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyAddress = value;
            }
        }

        internal virtual global::System.Windows.Forms.CheckBox _needCertificateCheckBox
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __needCertificateCheckBox;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                global::System.EventHandler value_CheckedChanged = new global::System.EventHandler(_needCertificateCheckBox_CheckedChanged);
                if (__needCertificateCheckBox != null)
                {
                    __needCertificateCheckBox.CheckedChanged -= value_CheckedChanged;
                }

                __needCertificateCheckBox = value;
                if (__needCertificateCheckBox != null)
                {
                    __needCertificateCheckBox.CheckedChanged += value_CheckedChanged;
                }
            }
        }

        internal virtual global::System.Windows.Forms.Label _proxyUserIDLabel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyUserIDLabel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyUserIDLabel = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label _proxyAddressGuide
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyAddressGuide;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyAddressGuide = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox _proxyUserID
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyUserID;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyUserID = value;
            }
        }

        internal virtual global::System.Windows.Forms.TextBox _proxyUserPass
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyUserPass;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyUserPass = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label _proxyUserPassLabel
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyUserPassLabel;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyUserPassLabel = value;
            }
        }

        internal virtual global::System.Windows.Forms.Label _proxyPortGuide
        {
            [global::System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return __proxyPortGuide;
            }

            [global::System.Diagnostics.DebuggerNonUserCode()]
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                __proxyPortGuide = value;
            }
        }

        /// <summary>
        /// プロキシーオプション形式作成
        /// </summary>
        /// <param name="proxyOption">現在保持しているプロキシーオプション</param>
        public ProxyOptionDialog(ProductManageArgs.ProxyOptionAgrs proxyOption)
        {
            Load += new global::System.EventHandler(OptionDialog_Load);

            ProxyOption = null;
            //下記、InitializeComponent()の表記が無いと、VB.NET上でフォームを開くと下記表記が消える。
            InitializeComponent();
            ProxyOption = proxyOption;
        }

        /// <summary>
        /// プロキシ設定
        /// </summary>
        public ProductManageArgs.ProxyOptionAgrs ProxyOption
        {
            get
            {
                return _ProxyOption;
            }
            set
            {
                _ProxyOption = value;
            }
        }

        private void OptionDialog_Load(object sender, EventArgs e)
        {
            if (ProxyOption.ProxyUse)
            {
                _hasProxy.Checked = true;
            }
            else
            {
                _standard.Checked = true;
            }

            if (ProxyOption.ProxyFromSystemProperty)
            {
                _setupFromIE.Checked = true;
            }
            else
            {
                _setupMyself.Checked = true;
            }

            var prxa = ProxyOption.ProxyAddress;

            if (prxa.Length > 0 && 0 <= Strings.InStr(prxa, "http://"))
            {
                prxa = Strings.Replace(prxa, "http://", "");
                _proxyAddress.Text = Strings.Split(prxa, ":")[0];
                if (0 < Strings.InStr(prxa, ":"))
                {
                    _proxyPort.Text = Strings.Split(prxa, ":")[1];
                }
            }

            _needCertificateCheckBox.Checked = (ProxyOption.ProxyUserID.Length > 0 && ProxyOption.ProxyUserPassWord.Length > 0);
            _proxyUserID.Text = ProxyOption.ProxyUserID;
            _proxyUserPass.Text = ProxyOption.ProxyUserPassWord;
        }

        private void ProxySwithing(object sender, EventArgs e)
        {
            _proxyPanel.Enabled = _hasProxy.Checked;
        }

        private void SetupSwitching(object sender, EventArgs e)
        {
            _proxySetupPanel.Enabled = _setupMyself.Checked;
            _needCertificateCheckBox.Enabled = _setupMyself.Checked;
            if (_setupMyself.Checked == false)
            {
                _needCertificateCheckBox.Checked = false;
            }
        }

        private void _needCertificateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            _proxyUserID.Enabled = _needCertificateCheckBox.Checked;
            _proxyUserPass.Enabled = _needCertificateCheckBox.Checked;
            if (_needCertificateCheckBox.Checked == false)
            {
                _proxyUserID.Text = "";
                _proxyUserPass.Text = "";
            }
        }

        private void _okButton_Click(object sender, EventArgs e)
        {
            //プロキシ設定
            ProxyOption.ProxyUse = _hasProxy.Checked;
            ProxyOption.ProxyFromSystemProperty = _setupFromIE.Checked;

            if (ProxyOption.ProxyFromSystemProperty == false)
            {
                string prxa;
                prxa = "http://";
                prxa += _proxyAddress.Text;
                prxa += ":";
                prxa += _proxyPort.Text;
                ProxyOption.ProxyAddress = prxa;
                ProxyOption.ProxyUserID = _proxyUserID.Text;
                ProxyOption.ProxyUserPassWord = _proxyUserPass.Text;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        private void _cancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void _test_Click(object sender, EventArgs e)
        {
            ProductManage productManage = new ProductManage();

            var savedProxyUse = ProxyOption.ProxyUse;
            var savedProxyFromSystemProperty = ProxyOption.ProxyFromSystemProperty;
            var savedProxyAddress = ProxyOption.ProxyAddress;
            var savedProxyUserID = ProxyOption.ProxyUserID;
            var savedProxyUserPassWord = ProxyOption.ProxyUserPassWord;

            //プロキシ設定
            ProxyOption.ProxyUse = _hasProxy.Checked;
            ProxyOption.ProxyFromSystemProperty = _setupFromIE.Checked;

            if (ProxyOption.ProxyFromSystemProperty == false)
            {
                string prxa;
                prxa = "http://";
                prxa += _proxyAddress.Text;
                prxa += ":";
                prxa += _proxyPort.Text;
                ProxyOption.ProxyAddress = prxa;
                ProxyOption.ProxyUserID = _proxyUserID.Text;
                ProxyOption.ProxyUserPassWord = _proxyUserPass.Text;
            }

            Cursor = Cursors.WaitCursor;

            ProductManageArgs ProductManageArgs = new ProductManageArgs("", "", 0, new Version(0, 0), "", "", "", "");
            ProductManageArgs.ProxyOption = ProxyOption;

            var Success = productManage.ConnectTest(ProductManageArgs);

            ProxyOption.ProxyUse = savedProxyUse;
            ProxyOption.ProxyFromSystemProperty = savedProxyFromSystemProperty;
            ProxyOption.ProxyAddress = savedProxyAddress;
            ProxyOption.ProxyUserID = savedProxyUserID;
            ProxyOption.ProxyUserPassWord = savedProxyUserPassWord;

            Cursor = Cursors.Default;

            if (Success == true)
            {
                Interaction.MsgBox("接続成功！", MsgBoxStyle.Information, "接続テスト");
            }
            else
            {
                Interaction.MsgBox("接続に失敗しました！" + "\r" + productManage.JustCause + (productManage.JustCause.Length > 0 ? "。" : ""), MsgBoxStyle.Critical, "接続テスト");

            }

            productManage = null;
        }
    }
}
