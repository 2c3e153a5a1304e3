/*
 * A Windows Forms dialog that fills its boxes from the registry values held by ProductInfo, then
 * registers or unregisters through ProductManage. Each server call sets _returnExitCode, and only
 * a call that ends with code 0 changes the stored licence values and writes them back with
 * WriteRegistrys. Proxy edits change those values in memory only, so they reach the registry with
 * the next successful registration or unregistration. Whether the machine counts as registered is
 * read again after each attempt.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Belnedex.NetworkLicense;

/// <summary>
/// Registers this installation's product key with the licence server and unregisters it, through
/// 008's ProductManage, and keeps the licence and proxy values in the registry key that
/// ProductInfo names. With /u it is never shown: Program calls TryServerUnregist and takes
/// ReturnExitCode.
/// </summary>
public class MainForm : Form
{
    /// <summary>
    /// Used only to supply the licence type that a successful registration stores.
    /// </summary>
    private ConfigEntry _config;
    private ProductInfo _product;
    /// <summary>
    /// Only Regist changes behaviour: the form closes itself after a successful registration.
    /// </summary>
    private Program.ModeTypes _mode;

    // 終了コード：0＝成功、それ以外はサーバーの応答理由（ProductManage.JustCauseTypes）
    private int _returnExitCode = 0;

    private Label _userNameLabel;
    private TextBox _userNameTextBox;
    private Label _companyNameLabel;
    private TextBox _companyNameTextBox;
    private Label _productKeyLabel;
    private TextBox _productKeyTextBox;
    private Label _messageLabel;
    private Button _proxyButton;
    private Button _registButton;
    private Button _unregistButton;
    private Button _closeButton;

    internal MainForm(ConfigEntry config, Program.ModeTypes mode)
    {
        _config = config;
        _product = config.Product;
        _mode = mode;

        // InitializeComponent reads _product.LabelName for the title, so _product has to be set
        // before this call.
        InitializeComponent();

        // レジストリの登録内容を表示
        _userNameTextBox.Text = _product.UserNameReg.Value;
        _companyNameTextBox.Text = _product.CompanyNameReg.Value;
        _productKeyTextBox.Text = _product.ProductKeyReg.Value;
        ShowRegistState();
    }

    // 終了コード
    public int ReturnExitCode
    {
        get { return _returnExitCode; }
    }

    // 画面作成
    private void InitializeComponent()
    {
        _userNameLabel = new Label();
        _userNameTextBox = new TextBox();
        _companyNameLabel = new Label();
        _companyNameTextBox = new TextBox();
        _productKeyLabel = new Label();
        _productKeyTextBox = new TextBox();
        _messageLabel = new Label();
        _proxyButton = new Button();
        _registButton = new Button();
        _unregistButton = new Button();
        _closeButton = new Button();
        SuspendLayout();

        _userNameLabel.Location = new Point(12, 15);
        _userNameLabel.Size = new Size(110, 20);
        _userNameLabel.Text = "ユーザー名";
        _userNameTextBox.Location = new Point(128, 12);
        _userNameTextBox.Size = new Size(280, 20);
        _userNameTextBox.TabIndex = 0;

        _companyNameLabel.Location = new Point(12, 43);
        _companyNameLabel.Size = new Size(110, 20);
        _companyNameLabel.Text = "会社名";
        _companyNameTextBox.Location = new Point(128, 40);
        _companyNameTextBox.Size = new Size(280, 20);
        _companyNameTextBox.TabIndex = 1;

        _productKeyLabel.Location = new Point(12, 71);
        _productKeyLabel.Size = new Size(110, 20);
        _productKeyLabel.Text = "プロダクトキー";
        _productKeyTextBox.Location = new Point(128, 68);
        _productKeyTextBox.Size = new Size(280, 20);
        _productKeyTextBox.CharacterCasing = CharacterCasing.Upper;
        _productKeyTextBox.TabIndex = 2;

        _messageLabel.Location = new Point(12, 100);
        _messageLabel.Size = new Size(396, 40);

        _proxyButton.Location = new Point(12, 148);
        _proxyButton.Size = new Size(96, 26);
        _proxyButton.Text = "プロキシ設定...";
        _proxyButton.TabIndex = 3;
        _proxyButton.Click += new EventHandler(proxyButton_Click);

        _registButton.Location = new Point(114, 148);
        _registButton.Size = new Size(96, 26);
        _registButton.Text = "登録";
        _registButton.TabIndex = 4;
        _registButton.Click += new EventHandler(registButton_Click);

        _unregistButton.Location = new Point(216, 148);
        _unregistButton.Size = new Size(96, 26);
        _unregistButton.Text = "登録解除";
        _unregistButton.TabIndex = 5;
        _unregistButton.Click += new EventHandler(unregistButton_Click);

        _closeButton.Location = new Point(318, 148);
        _closeButton.Size = new Size(90, 26);
        _closeButton.Text = "閉じる";
        _closeButton.TabIndex = 6;
        _closeButton.DialogResult = DialogResult.Cancel;
        _closeButton.Click += new EventHandler(closeButton_Click);

        AcceptButton = _registButton;
        CancelButton = _closeButton;
        ClientSize = new Size(420, 186);
        Controls.AddRange(new Control[] {
            _userNameLabel, _userNameTextBox, _companyNameLabel, _companyNameTextBox,
            _productKeyLabel, _productKeyTextBox, _messageLabel,
            _proxyButton, _registButton, _unregistButton, _closeButton });
        FormBorderStyle = FormBorderStyle.FixedDialog;
        MaximizeBox = false;
        MinimizeBox = false;
        StartPosition = FormStartPosition.CenterScreen;
        Text = _product.LabelName + " ライセンス登録";
        ResumeLayout(false);
    }

    // 登録状態の表示
    private void ShowRegistState()
    {
        // The registered state is taken only from a non-empty install code in the registry, not
        // from the server.
        bool registed = !String.IsNullOrEmpty(_product.InstallCodeReg.Value);
        _messageLabel.Text = registed ? "このコンピュータは登録されています。" : "このコンピュータは登録されていません。";
        _unregistButton.Enabled = registed;
    }

    // サーバー接続パラメータ（レジストリの登録内容から作成）
    private ProductManageArgs CreateArgs(string productKey, string companyName, string userName)
    {
        // The install code comes from the registry, so an unregistration identifies the machine by
        // the code stored at registration.
        ProductManageArgs args = new ProductManageArgs(
            _product.OnlineLicenseServerDir, productKey, _product.AppNumber, _product.AppVersion,
            companyName, userName, _product.InstallCodeReg.Value);

        // The registry stores the proxy flags as numbers: any nonzero value means true.
        args.ProxyOption.ProxyUse = (_product.ProxyUseReg.Value != 0);
        args.ProxyOption.ProxyFromSystemProperty = (_product.ProxyFromSystemPropertyReg.Value != 0);
        // Null registry strings become "" before they are handed to ProductManage.
        args.ProxyOption.ProxyAddress = _product.ProxyAddressReg.Value ?? "";
        args.ProxyOption.ProxyUserID = _product.ProxyUserIDReg.Value ?? "";
        args.ProxyOption.ProxyUserPassWord = _product.ProxyUserPassWordReg.Value ?? "";

        return args;
    }

    // 登録
    public void TryServerRegist()
    {
        // The key box upper-cases typed input (CharacterCasing.Upper), so only the trimming is
        // done here.
        string productKey = _productKeyTextBox.Text.Trim();
        ProductManageArgs args = CreateArgs(productKey, _companyNameTextBox.Text.Trim(), _userNameTextBox.Text.Trim());
        // A new registration gets its install code from the server.
        args.InstallCode = "";

        ProductManage manage = new ProductManage();
        Cursor = Cursors.WaitCursor;
        manage.TryRegistration(args);
        Cursor = Cursors.Default;

        if (manage.IsRegistory)
        {
            _returnExitCode = 0;

            _product.LicenseTypeReg.Value = _config.InstallLicenseType.ToString();
            _product.UserNameReg.Value = args.PersonName;
            _product.CompanyNameReg.Value = args.DepartmentName;
            _product.ProductKeyReg.Value = productKey;
            // args.InstallCode was blanked before the call, so the value stored here is the one
            // TryRegistration put into args.
            _product.InstallCodeReg.Value = args.InstallCode;
            _product.EditionCodeReg.Value = manage.Edition.ToString();
            // This also writes any proxy values changed through the proxy button since the last
            // write.
            _product.WriteRegistrys();

            MessageBox.Show("登録しました。", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
            // On failure the registry values are left as they were.
            _returnExitCode = GetExitCode(manage);
            MessageBox.Show("登録できませんでした。" + Environment.NewLine + manage.JustCause, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    // 登録解除（/u の場合は画面を表示せずに呼ばれる）
    public void TryServerUnregist()
    {
        // These values come from the registry and not from the text boxes, so edits on the form do
        // not affect unregistration.
        ProductManageArgs args = CreateArgs(_product.ProductKeyReg.Value, _product.CompanyNameReg.Value, _product.UserNameReg.Value);

        ProductManage manage = new ProductManage();
        manage.Unregister(args);

        // Unregister reports no flag of its own: the server's answer is a success when it gives
        // no cause. The registry values are cleared only then.
        _returnExitCode = GetExitCode(manage);
        if (_returnExitCode == 0)
        {
            _product.ClearValues();
            _product.WriteRegistrys();
        }
    }

    // 終了コード：サーバーの応答理由、理由なしは成功
    private static int GetExitCode(ProductManage manage)
    {
        // No cause and no exception gives 0; no cause with an exception gives the UnknownError
        // number; any other cause gives its own number.
        if (manage.JustCauseType == ProductManage.JustCauseTypes.None && manage.Exception == null)
        {
            return 0;
        }
        // A failure without a cause number still must not read as success.
        return manage.JustCauseType == ProductManage.JustCauseTypes.None ? (int)ProductManage.JustCauseTypes.UnknownError : (int)manage.JustCauseType;
    }

    private void proxyButton_Click(object sender, EventArgs e)
    {
        // Only ProxyOption is used here, so the key, company and user name are left empty.
        ProductManageArgs args = CreateArgs("", "", "");

        // The proxy values are read back from args.ProxyOption after this call.
        new ProductManage().EditProxyOption(args.ProxyOption);

        // 次の登録時にレジストリへ書き込む
        _product.ProxyUseReg.Value = args.ProxyOption.ProxyUse ? 1 : 0;
        _product.ProxyFromSystemPropertyReg.Value = args.ProxyOption.ProxyFromSystemProperty ? 1 : 0;
        _product.ProxyAddressReg.Value = args.ProxyOption.ProxyAddress;
        _product.ProxyUserIDReg.Value = args.ProxyOption.ProxyUserID;
        _product.ProxyUserPassWordReg.Value = args.ProxyOption.ProxyUserPassWord;
    }

    private void registButton_Click(object sender, EventArgs e)
    {
        TryServerRegist();
        // The state is refreshed whether or not the registration worked.
        ShowRegistState();

        // インストーラから /r で呼ばれた場合は登録できたら閉じる
        if (_mode == Program.ModeTypes.Regist && _returnExitCode == 0)
        {
            Close();
        }
    }

    // 閉じる (Esc も): the form runs modeless, so DialogResult alone does not close it
    private void closeButton_Click(object sender, EventArgs e)
    {
        Close();
    }

    private void unregistButton_Click(object sender, EventArgs e)
    {
        // Declining leaves _returnExitCode and the registry unchanged.
        if (MessageBox.Show("このコンピュータの登録を解除しますか？", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
        {
            return;
        }

        Cursor = Cursors.WaitCursor;
        TryServerUnregist();
        Cursor = Cursors.Default;

        if (_returnExitCode == 0)
        {
            // Only the key box is cleared; the user name and company name stay on screen.
            _productKeyTextBox.Text = "";
            MessageBox.Show("登録を解除しました。", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
            // The exit code is cast back to a cause so that ProductManage can supply the message
            // for it.
            MessageBox.Show("登録を解除できませんでした。" + Environment.NewLine + ProductManage.GetErrorMessage((ProductManage.JustCauseTypes)_returnExitCode), Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        ShowRegistState();
    }
}
