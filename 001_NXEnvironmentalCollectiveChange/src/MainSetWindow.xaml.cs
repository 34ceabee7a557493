/*
 * Provides a WPF window that lets an operator pick a web installation hosted in IIS, type a new
 * URL for it, and rewrite the stored copies of that address. Window_Loaded scans the IIS physical
 * directories and fills the site combo box along with three path lists that share its indexes.
 * Choosing a site loads the registry EntryID, the database type and server from the server
 * configuration file, and the installation rows from two tables into the list view. The commit
 * button checks the input and splits the URL into its parts. It then updates SystemConfig.xml, the
 * registry, the database rows in one transaction, the client installer zips, the portal page and
 * the server application configuration in that order, logging each step to a Shift_JIS file beside
 * the executable.
 */
using NXAuditLogsMigration.Common;
using PRIDARO.NX.Management.Tools;
using PRIDARO.NX.Management.Tools.Iis;
using PRIDARO.NX.Management.Tools.IO;
using PRIDARO.NX.Management.Tools.Registry;
using QualeVex.NX.Framework.Security;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace NXEnvironmentalCollectiveChange
{
    public partial class MainSetWindow : Window
    {
        /// <summary>
        /// Log writer created anew at the start of each commit and closed at its end or in its
        /// error handler; it stays as a field so the catch block can write the failure details.
        /// </summary>
        private StreamWriter sw;
        /// <summary>
        /// Site folders, each ending in a backslash, added in the same order as the CombSite items,
        /// so CombSite.SelectedIndex picks the matching entry here and in the two lists below.
        /// </summary>
        private List<String> physicalPath = new List<String>();
        /// <summary>
        /// Full path of SystemConfig.xml for each combo item, in the same index order as
        /// physicalPath.
        /// </summary>
        private List<String> systemConfigPaths = new List<string>();
        /// <summary>
        /// Client installer folder for each combo item, in the same index order as physicalPath; an
        /// empty string or bare site folder is stored when the installer setting is missing.
        /// </summary>
        private List<String> clientInstallerPaths = new List<string>();
        /// <summary>
        /// Database server name taken from the AC connection string when a site is selected; the
        /// commit and the install information query both connect to it.
        /// </summary>
        private string serverName = String.Empty;
        /// <summary>
        /// Database kind as an int cast from DatabaseManager.databaseFlg, set to Oracle or
        /// SQLServer when a site is selected and passed to every database call.
        /// </summary>
        private int dbKind = 0;
        /// <summary>
        /// windowNXECC_Closing reads this flag to decide whether to ask before closing; code that
        /// fills the text box itself resets it to false afterwards so its own changes do not count
        /// as edits.
        /// </summary>
        private bool isSystemConfigChange = false; // TextBox TxtbSystemConfig の値変更フラグ

        public MainSetWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// OSの管理権限判定
        /// </summary>
        /// <returns></returns>
        private bool IsAdministrator()
        {
            // Checks the current process token for the built-in Administrators role; under UAC a
            // non-elevated process reports false. The result is only written to the log and does
            // not stop the update.
            WindowsIdentity winID = WindowsIdentity.GetCurrent();
            WindowsPrincipal winPrincipal = new WindowsPrincipal(winID);
            return winPrincipal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// [登録]ボタン_Click 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSettingsCommit_Click(Object sender, RoutedEventArgs e)
        {
            // The button stays disabled while the update runs so a second click cannot start
            // another one; every validation failure below turns it back on before returning.
            buttonSettingsCommit.IsEnabled = false;
            IDbConnection conn = null;
            IDbTransaction trans = null;

            try
            {
                // 入力チェック
                // 入力値が正常な値か
                try
                {
                    // Empty input is rejected here; otherwise the Uri constructor is used only for
                    // its exception, so text that is not an absolute URI lands in the catch below
                    // with the parser's message.
                    if (string.IsNullOrEmpty(this.TxtbSystemConfig.Text))
                    {
                        MessageBox.Show(this, "「SystemConfig.xml:」が未入力です。",
                            "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                        this.TxtbSystemConfig.Focus();
                        this.buttonSettingsCommit.IsEnabled = true;
                        return;
                    }
                    else
                    {
                        Uri uri = new Uri(this.TxtbSystemConfig.Text);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, "SystemConfig.xml：の入力値に誤りがあります。\r\n詳細：" + ex.Message,
                        "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.TxtbSystemConfig.Focus();
                    this.buttonSettingsCommit.IsEnabled = true;
                    return;
                }

                // EntryIDに値があるか
                if (this.textBoxRegEntryID.Text == "")
                {
                    // The EntryID comes from the registry lookup done when the site was chosen, so
                    // an empty box means no registry key matched the site's URL.
                    MessageBox.Show(this, "「レジストリ(EntryID):」に値がありません。",
                        "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.CombSite.Focus();
                    this.buttonSettingsCommit.IsEnabled = true;
                    return;
                }

                // 選択したデータベース情報に値があるか / 不整合がないか
                if (this.LvwInfoList == null || this.LvwInfoList.SelectedItem == null)
                {
                    MessageBox.Show(this, "データベースのインストール情報に不整合があります。",
                        "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.TxtbSystemConfig.Focus();
                    this.buttonSettingsCommit.IsEnabled = true;
                    return;
                }

                // The chosen row must have a version for at least one of the five products; a row
                // with none is treated as inconsistent installation data.
                if (String.IsNullOrEmpty(((InstallInformationList)this.LvwInfoList.SelectedItem).CMVersion) &&
                    String.IsNullOrEmpty(((InstallInformationList)this.LvwInfoList.SelectedItem).ACVersion) &&
                    String.IsNullOrEmpty(((InstallInformationList)this.LvwInfoList.SelectedItem).FAVersion) &&
                    String.IsNullOrEmpty(((InstallInformationList)this.LvwInfoList.SelectedItem).HRVersion) &&
                    String.IsNullOrEmpty(((InstallInformationList)this.LvwInfoList.SelectedItem).PRVersion))
                {
                    MessageBox.Show(this, "データベースのインストール情報に不整合があります。",
                        "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.TxtbSystemConfig.Focus();
                    this.buttonSettingsCommit.IsEnabled = true;
                    return;
                }

                // # ロギング
                var logFileName = "NXEnvChange_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".log";
                // The log goes to the executable's folder and its name includes the time to the
                // second; the false argument means a run in the same second overwrites the earlier
                // file.
                var logFilePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, logFileName);
                this.sw = new StreamWriter(logFilePath, false, Encoding.GetEncoding("shift_jis"));

                sw.WriteLine("<サイト環境設定ツール実行ログ>");
                sw.WriteLine("実行日時：" + DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss"));
                // Records the URL originally shown for the site in the combo box next to the URL
                // the operator typed.
                sw.WriteLine("選択サイト：" + this.CombSite.SelectedValue.ToString());
                sw.WriteLine("入力サイト：" + this.TxtbSystemConfig.Text);

                // Queries WMI for the operating system and writes its caption and version; each
                // returned object is disposed inside the loop, then the collection and class.
                ManagementClass managementClass = new ManagementClass("Win32_OperatingSystem");
                ManagementObjectCollection managementObjectCollection = managementClass.GetInstances();
                foreach (ManagementObject managementObject in managementObjectCollection)
                {
                    sw.WriteLine("OS：" + (managementObject["Caption"] == null ? string.Empty : managementObject["Caption"].ToString()));
                    sw.WriteLine("Version：" + (managementObject["Version"] == null ? string.Empty : managementObject["Version"].ToString()));
                    managementObject.Dispose();
                }
                managementObjectCollection.Dispose();
                managementClass.Dispose();
                sw.WriteLine("管理者実行権限：" + (IsAdministrator() ? "あり" : "なし"));

                sw.WriteLine();
                sw.WriteLine("入力情報検証：");

                // URL
                string inputUrl = string.Empty;
                if (TxtbSystemConfig.Text.Substring(TxtbSystemConfig.Text.Length - 1, 1) != "/")
                {
                    inputUrl = TxtbSystemConfig.Text;
                }
                else
                {
                    inputUrl = TxtbSystemConfig.Text.Substring(0, TxtbSystemConfig.Text.Length - 1);
                }
                // Protocol is everything before the first colon, e.g. https; hostName starts after
                // the double slash and is cut at the next slash, giving srv:8080 for the example.
                string protocol = inputUrl.Substring(0, inputUrl.IndexOf(":", 0));
                string hostName = inputUrl.Substring(inputUrl.IndexOf("/", 0) + 2);
                hostName = hostName.Remove(hostName.IndexOf("/", 0));
                string virtualPath;
                if (protocol.ToLower() == "https")
                {
                    virtualPath = inputUrl.Substring(inputUrl.IndexOf("/", 8) + 1);
                }
                else
                {
                    virtualPath = inputUrl.Substring(inputUrl.IndexOf("/", 7) + 1);
                }
                string[] virtualPaths = virtualPath.Split('/');
                string virtualName = virtualPaths[virtualPaths.Length - 1];
                string virtualBasePath = string.Empty;
                string baseUrl = string.Empty;
                string databaseHostName = string.Empty;
                for (int i = 0; i < virtualPaths.Length - 1; i++)
                {
                    virtualBasePath = virtualBasePath + virtualPaths[i] + "/";
                }
                if (virtualBasePath == string.Empty)
                {
                    baseUrl = protocol + "://" + hostName + "/";
                    databaseHostName = hostName;
                }
                else
                {
                    baseUrl = protocol + "://" + hostName + "/" + virtualBasePath;
                    databaseHostName = hostName + "/" + virtualBasePath.Substring(0, virtualBasePath.Length - 1);
                }
                // Strips the port from the database host name, from the colon up to the next slash
                // or to the end; srv:8080/apps becomes srv/apps and srv:8080 becomes srv.
                if (databaseHostName.IndexOf(":", 0) > 0)
                {
                    if (databaseHostName.IndexOf("/", 0) > 0)
                    {
                        databaseHostName = databaseHostName.Remove(databaseHostName.IndexOf(":", 0), databaseHostName.IndexOf("/", 0) - databaseHostName.IndexOf(":", 0));
                    }
                    else
                    {
                        databaseHostName = databaseHostName.Remove(databaseHostName.IndexOf(":", 0));
                    }
                }
                // The host name written to the installer and server configs keeps no port, so
                // srv:8080 becomes srv.
                if (hostName.IndexOf(":", 0) > 0)
                {
                    hostName = hostName.Remove(hostName.IndexOf(":", 0));
                }

                sw.WriteLine("成功");

                // # SystemConfig.xmlファイル更新
                sw.WriteLine();
                sw.WriteLine("SystemConfig.xmlファイル更新：");
                // Picks the SystemConfig.xml path stored for the selected site by its combo index.
                var systemConfigurationPath = systemConfigPaths[this.CombSite.SelectedIndex];
                sw.WriteLine("Path：" + systemConfigurationPath);

                // The Domain attribute is always written with a trailing slash;
                // GetUrlFromSystemConfiguration drops the last character when reading, which is
                // why the combo box shows the URL without one.
                if (this.TxtbSystemConfig.Text.Substring(this.TxtbSystemConfig.Text.Length - 1, 1) != "/")
                {
                    sw.WriteLine("Domain：" + this.TxtbSystemConfig.Text + "/");
                    SetUrlToSystemConfiguration(systemConfigurationPath, this.TxtbSystemConfig.Text + "/");
                }
                else
                {
                    sw.WriteLine("Domain：" + this.TxtbSystemConfig.Text);
                    SetUrlToSystemConfiguration(systemConfigurationPath, this.TxtbSystemConfig.Text);
                }
                sw.WriteLine("成功");

                // # レジストリに保存したベースURLと環境フォルダ名に更新(ファイル修正のため)
                sw.WriteLine();
                sw.WriteLine("レジストリ更新");
                sw.WriteLine("URL：" + baseUrl);
                sw.WriteLine("VirtualDir：" + virtualName);
                // Throws when no registry key carries the EntryID from textBoxRegEntryID, which
                // sends control to the catch block after SystemConfig.xml has already been
                // rewritten.
                SetBaseUrlAndVirtualFolderNameToRegistry(baseUrl, virtualName);
                sw.WriteLine("成功");

                // # データベース更新
                sw.WriteLine();
                sw.WriteLine("データベース更新：");
                sw.WriteLine("更新前EntryID：" + ((InstallInformationList)this.LvwInfoList.SelectedItem).EntryID);
                sw.WriteLine("更新後EntryID：" + this.textBoxRegEntryID.Text);
                sw.WriteLine("更新前HostName：" + ((InstallInformationList)this.LvwInfoList.SelectedItem).HostName);
                sw.WriteLine("更新後HostName：" + databaseHostName);
                sw.WriteLine("更新前SiteName：" + ((InstallInformationList)this.LvwInfoList.SelectedItem).SiteName);
                sw.WriteLine("更新後SiteName：" + virtualName);

                var sec = new NXSecApi();
                string myUserId = sec.UserPasswordDecrypt("");
                string myUserPassword = sec.UserPasswordDecrypt("");
                // Uses the dbKind and serverName set when the site was selected. Only the database
                // updates below run inside this transaction; file and registry changes made
                // earlier are not undone if a later step fails.
                DatabaseManager.OpenConnection(ref conn, this.dbKind, this.serverName, myUserId, myUserPassword);
                DatabaseManager.BeginTransaction(conn, ref trans);
                //CMINIMST CMINHMST テーブル更新
                if (this.LvwInfoList.SelectedItem != null)
                {
                    // Renames the selected row's EntryID in both tables to the registry value, so
                    // the two sources agree after the commit.
                    string entryID = ((InstallInformationList)this.LvwInfoList.SelectedItem).EntryID;
                    CMIniMstDL.UpdateByPrimaryKey(conn, trans, this.textBoxRegEntryID.Text, entryID);
                    CMInhMstDL.UpdateByParameters(conn, trans, this.textBoxRegEntryID.Text, entryID);
                }
                // Runs after the EntryID updates and passes the new EntryID together with the host
                // name and site name derived from the URL.
                CMIniMstDL.UpdateByPrimaryKey(conn, trans, this.textBoxRegEntryID.Text, databaseHostName, virtualName);

                if (trans != null)
                {
                    DatabaseManager.CommitTransaction(trans);
                }
                if (conn != null)
                {
                    DatabaseManager.CloseConnection(conn);
                }
                sw.WriteLine("成功");

                // # クライアントインストーラ更新
                sw.WriteLine();
                sw.WriteLine("クライアントインストーラ更新：");

                // Installer folder for the selected site, taken from the list filled in
                // SetSiteListToComboBox by the same combo index.
                var clientInstallerPath = clientInstallerPaths[this.CombSite.SelectedIndex];
                sw.WriteLine("ClietInstallPath：" + clientInstallerPath);
                sw.WriteLine("Host：" + hostName);

                // The installer configs get the same slash-terminated URL that went into
                // SystemConfig.xml, plus the port-free host name.
                if (this.TxtbSystemConfig.Text.Substring(this.TxtbSystemConfig.Text.Length - 1, 1) != "/")
                {
                    sw.WriteLine("URL：" + this.TxtbSystemConfig.Text + "/");
                    this.UpdateClientInstallerConfig(clientInstallerPath, hostName, this.TxtbSystemConfig.Text + "/");
                }
                else
                {
                    sw.WriteLine("URL：" + this.TxtbSystemConfig.Text);
                    this.UpdateClientInstallerConfig(clientInstallerPath, hostName, this.TxtbSystemConfig.Text);
                }
                sw.WriteLine("成功");

                // ポータル画面更新
                sw.WriteLine();
                sw.WriteLine("ポータル画面更新：");
                // physicalPath entries end in a backslash, so joining the relative path gives the
                // portal HTML file inside the site's Client folder.
                string updatePath = System.IO.Path.Combine(this.physicalPath[this.CombSite.SelectedIndex], @"Client\QualeVexNX.html");
                sw.WriteLine("Path：" + updatePath);
                var stFileContents = System.IO.File.ReadAllText(updatePath, Encoding.UTF8);
                // Takes the text after the last backslash, i.e. the installer folder's own name;
                // for a path ending in \ClientInstaller it is ClientInstaller.
                string clientInstallerLastName = Regex.Match(clientInstallerPath, @"[^\\]+$").Value;

                // URL 置換
                // QualeVexNX.htmlファイル内のClientSetup.zip、ClientSetupAdmin.zipへのURLが置換対象となります。

                var replaceRegexUrl = Regex.Replace(stFileContents, @"http(s)?://[\w-.+:?\d/]+/ClientSetup\.zip", inputUrl + "/" + clientInstallerLastName + "/ClientSetup.zip", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                sw.WriteLine("ReplaceURL1：" + inputUrl + "/" + clientInstallerLastName + "/ClientSetup.zip");
                replaceRegexUrl = Regex.Replace(replaceRegexUrl, @"http(s)?://[\w-.+:?\d/]+/ClientSetupAdmin\.zip", inputUrl + "/" + clientInstallerLastName + "/ClientSetupAdmin.zip", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                sw.WriteLine("ReplaceURL2：" + inputUrl + "/" + clientInstallerLastName + "/ClientSetupAdmin.zip");
                // Read as UTF-8 above; WriteAllText without an encoding argument also writes
                // UTF-8, without a byte order mark.
                System.IO.File.WriteAllText(updatePath, replaceRegexUrl);
                sw.WriteLine("成功");

                // # クライアントインストーラ、サーバコントル更新用ホスト名の更新
                sw.WriteLine();
                sw.WriteLine("QualeVex.ServerApplicationConfiguration.config更新：");
                // Replaces the installer folder's name in its path with config\ plus the file
                // name, so a path ending in \ClientInstaller points to the server application
                // configuration in the site's config folder.
                string configurationFile = clientInstallerPath.Replace(Path.GetFileName(clientInstallerPath), Path.Combine("config", "QualeVex.ServerApplicationConfiguration.config"));
                sw.WriteLine("Path：" + configurationFile);
                sw.WriteLine("Host：" + hostName);
                this.UpdateServerApplicationConfig(configurationFile, hostName);
                sw.WriteLine("成功");

                sw.WriteLine();
                sw.WriteLine("正常終了");
                sw.Close();
                MessageBox.Show(this, "環境情報更新が完了しました。", "Complete", MessageBoxButton.OK, MessageBoxImage.Information);
                // Clearing and reloading the combo box makes it show the new Domain values;
                // clearing the items raises CombSite_SelectionChanged with no selection, which
                // only resets the controls and returns.
                this.TxtbSystemConfig.Text = "";
                this.textBoxRegURL.Text = "";
                this.textBoxRegEntryID.Text = "";
                this.textBlockEditEntriID.Text = "";
                this.buttonSettingsCommit.IsEnabled = false;
                this.TxtbSystemConfig.IsEnabled = false;
                this.LvwInfoList.IsEnabled = false;
                this.LvwInfoList.ItemsSource = null;
                this.CombSite.Items.Clear();
                this.SetSiteListToComboBox();
                // Reset after all the text changes made above so that closing the window does not
                // ask for confirmation.
                this.isSystemConfigChange = false;
                this.CombSite.SelectedIndex = -1;
                this.CombSite.Focus();
            }
            catch (Exception ex)
            {
                // Runs for any exception in the update, including those thrown after the commit
                // step, then writes the details to the log.
                if (trans != null)
                {
                    DatabaseManager.RollbackTransaction(trans);
                }
                if (conn != null)
                {
                    DatabaseManager.CloseConnection(conn);
                }

                // sw is null if the failure came before the log was opened, and a StreamWriter
                // left closed by an earlier run reports a null BaseStream, so the check keeps the
                // handler from writing to a closed stream.
                if (sw != null && sw.BaseStream != null)
                {
                    sw.WriteLine("失敗");
                    sw.WriteLine("詳細：" + ex.Message);
                    sw.WriteLine(ex.Source);
                    sw.WriteLine(ex.StackTrace);
                    sw.WriteLine(ex.TargetSite);
                    sw.WriteLine();
                    sw.WriteLine("更新中断");
                    sw.Close();
                }
                MessageBox.Show(this, "更新処理でエラーが発生しました。\r\n詳細：" + ex.Message,
                    "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                this.TxtbSystemConfig.Focus();
                // The button is turned back on so the operator can correct the input and try
                // again.
                this.buttonSettingsCommit.IsEnabled = true;
            }
        }

        /// <summary>
        /// ServerApplicationConfig のSERVERHOSTNAMEを更新する
        /// </summary>
        /// <param name="configPath"></param>
        /// <param name="hostname"></param>
        private void UpdateServerApplicationConfig(String configPath, String hostname)
        {
            // A missing file is skipped without error; if no add element has the key
            // SERVERHOSTNAME, the document is still saved unchanged. Every add element under
            // application must carry a key attribute, or the lookup throws.
            if (System.IO.File.Exists(configPath))
            {
                var xmlDocElement = XElement.Load(configPath);
                var applicationAdd = xmlDocElement.Elements("application")
                        .Elements("add")
                        .Where(e => e.Attribute("key").Value == "SERVERHOSTNAME")
                        .FirstOrDefault();
                if (applicationAdd != null)
                {
                    applicationAdd.Attribute("value").Value = hostname;
                }
                xmlDocElement.Save(configPath);
            }
        }

        /// <summary>
        /// ClientInstaller配下設定ファイルModule
        /// </summary>
        /// <param name="clientInstallerPath"></param>
        private void UpdateClientInstallerConfig(String clientInstallerPath, String hostname, String updateBaseUrl)
        {
            // Each zip gets its own FileUtility and temp folder: it is extracted, three config
            // files inside it are edited, the zip is rebuilt over the original path, and the temp
            // folder is deleted. The start configuration is edited without a host name argument.
            string[] clientInstallerZipFiles = { "ClientSetup.zip", "ClientSetupAdmin.zip" };

            foreach (string zipFile in clientInstallerZipFiles)
            {
                FileUtility fileUtility = new FileUtility("QualeVexTemp");
                var targetZipPath = Path.Combine(clientInstallerPath, zipFile);
                fileUtility.extructZipFile(targetZipPath, fileUtility.TempFolderPath);
                UpdateConfigFileBaseUrl(fileUtility, updateBaseUrl, "QualeVexNX.Start.exe.config");
                UpdateConfigFileBaseUrl(fileUtility, updateBaseUrl, "ClientSetup.exe.config", hostname);
                UpdateConfigFileBaseUrl(fileUtility, updateBaseUrl, "uninstall.exe.config", hostname);
                fileUtility.createZipFile(targetZipPath, fileUtility.TempFolderPath);
                fileUtility.DeleteTempDir();
            }
        }

        /// <summary>
        /// Configファイルに指定されているBASEURLの情報を指定URLに更新します
        /// </summary>
        /// <param name="updateBaseUrl"></param>
        /// <param name="targetFileName"></param>
        private void UpdateConfigFileBaseUrl(FileUtility fileUtil, String updateBaseUrl, String targetFileName, String hostname = null)
        {
            // The target config must exist in the extracted folder and contain an appSettings add
            // element with key BASE_URL; First throws when there is none, and the exception
            // reaches the commit handler's catch.
            string apppath = Path.Combine(fileUtil.TempFolderPath, targetFileName);
            var xmlDocElement = XElement.Load(apppath);
            var appSetting = xmlDocElement.Elements("appSettings")
                    .Elements("add")
                    .Where(e => e.Attribute("key").Value == "BASE_URL")
                    .First();
            appSetting.Attribute("value").Value = updateBaseUrl;

            // SERVERHOSTNAME is optional; when present its value becomes the hostname argument.
            var ssHostName = xmlDocElement.Elements("appSettings")
                    .Elements("add")
                    .Where(e => e.Attribute("key").Value == "SERVERHOSTNAME")
                    .FirstOrDefault();
            if (ssHostName != null)
            {
                ssHostName.Attribute("value").Value = hostname;
            }
            xmlDocElement.Save(apppath);
        }

        /// <summary>
        /// SystemConfigurationに保存されているURLの情報を取得します。
        /// </summary>
        /// <param name="configurationFilePath"></param>
        /// <returns></returns>
        private string GetUrlFromSystemConfiguration(string configurationFilePath)
        {
            // Returns the Domain attribute of the last services element without its final
            // character, normally the trailing slash; with no services element the result is an
            // empty string.
            string url = string.Empty;
            var xmlDocElement = XElement.Load(configurationFilePath);
            var elementSelect = from elementservices in xmlDocElement.Elements("services")
                                select new
                                {
                                    Dom = (string)elementservices.Attribute("Domain")
                                };
            foreach (var Tmp in elementSelect)
            {
                url = Tmp.Dom.Substring(0, Tmp.Dom.Length - 1);
            }
            return url;
        }

        /// <summary>
        /// SystemConfigurationに指定されているURLの情報を指定URLに更新します
        /// </summary>
        /// <param name="configurationFilePath"></param>
        /// <param name="domain"></param>
        private void SetUrlToSystemConfiguration(string configurationFilePath, string domain)
        {
            // Only the first services element is changed; the call throws if there is none or if
            // it has no Domain attribute.
            var xmlDocElement = XElement.Load(configurationFilePath);
            var elementSelect = from elementservices in xmlDocElement.Elements("services")
                                select elementservices;
            var serviceElement = elementSelect.First();
            serviceElement.Attribute("Domain").Value = domain;
            xmlDocElement.Save(configurationFilePath);
        }
        /// <summary>
        /// QualeVex-NXのEntryIDをレジストリから取得する
        /// </summary>
        private void GetEntryIDAndUrlFromRegistry()
        {

            // Scans every registry key returned by GetQualeVexKeys and compares ServerUrl plus
            // VirtualName with the text box case-insensitively; if several match, the last one
            // fills the boxes, and if none match they stay empty.
            var installSiteKeys = ServerRegistry.GetQualeVexKeys();

            for (int num = 0; num < installSiteKeys.Length; num++)
            {
                var serverRegistry = new ServerRegistry(installSiteKeys[num]);
                var tempUrl = (serverRegistry.ServerUrl + serverRegistry.VirtualName);

                if (this.TxtbSystemConfig.Text.ToUpper() == tempUrl.ToUpper())
                {
                    this.textBoxRegURL.Text = tempUrl;
                    this.textBoxRegEntryID.Text = serverRegistry.EntryID;
                }
                serverRegistry.Close();
            }
        }

        /// <summary>
        /// レジストリに保存されているベースURL及び仮想フォルダ名を更新する
        /// </summary>
        /// <param name="baseUrl"></param>
        /// <param name="virtualFolderName"></param>
        private void SetBaseUrlAndVirtualFolderNameToRegistry(string baseUrl, string virtualFolderName)
        {

            // Every key whose EntryID matches the text box is updated, not only the first; finding
            // none is reported by throwing so the commit stops.
            var installSiteKeys = ServerRegistry.GetQualeVexKeys();

            bool isRegisted = false;

            for (int num = 0; num < installSiteKeys.Length; num++)
            {
                var serverRegistry = new ServerRegistry(installSiteKeys[num]);

                if (this.textBoxRegEntryID.Text == serverRegistry.EntryID)
                {
                    serverRegistry.ServerUrl = baseUrl;
                    serverRegistry.VirtualName = virtualFolderName;
                    serverRegistry.SetRegistry();
                    isRegisted = true;
                }
                serverRegistry.Close();
            }
            if (isRegisted == false)
            {
                throw new Exception("レジストリの更新に失敗しました。");
            }
        }

        /// <summary>
        /// コンボボックスにQualeVex-NXをインストールしているサイト一覧を設定する
        /// </summary>
        private void SetSiteListToComboBox()
        {
            // For each IIS site, every physical directory whose SystemConfig.xml exists adds one
            // combo item and one entry to each of the three path lists, keeping all four aligned
            // by index.
            var SiteInfo = IisSetUtility.GetSiteInfo();
            for (int num = 0; num < SiteInfo.Count; num++)
            {
                var physicalPaths = new List<string>();
                var systemConfigurationPath = string.Empty;
                physicalPaths = IisSetUtility.GetAllPysicalDirectoryInformation(SiteInfo[num]);

                for (int pNum = 0; pNum < physicalPaths.Count; pNum++)
                {
                    systemConfigurationPath = this.GetSystemConfigPath(physicalPaths[pNum]);
                    if (File.Exists(systemConfigurationPath))
                    {
                        this.CombSite.Items.Add(GetUrlFromSystemConfiguration(systemConfigurationPath));
                        // A backslash is appended when missing because later code appends config
                        // and Client paths straight onto these entries.
                        if (physicalPaths[pNum].Substring(physicalPaths[pNum].Length - 1, 1) != @"\")
                        {
                            this.physicalPath.Add(physicalPaths[pNum] + @"\");
                        }
                        else
                        {
                            this.physicalPath.Add(physicalPaths[pNum]);
                        }
                        this.systemConfigPaths.Add(systemConfigurationPath);
                        # region クライアントインストーラパスのリスト化
                        this.clientInstallerPaths.Add(GetClientInstallerPath(physicalPaths[pNum]));
                        #endregion
                    }
                }

            }
        }

        /// <summary>
        /// SystemConfing.xml ファイルの存在チェック & 正しいパスを取得
        /// </summary>
        /// <param name="installPath"></param>
        /// <returns></returns>
        private string GetSystemConfigPath(string installPath)
        {
            // configフォルダのパス
            var syntheticPath = installPath.EndsWith(@"\") ? String.Empty : @"\";
            // The SystemConfig.xml folder is named by the downloadFolder attribute of the first
            // downloadlist element in the client information file. When that file is missing the
            // result is an empty string, which fails the File.Exists check in the caller and skips
            // the directory.
            var configPath = installPath + syntheticPath + @"config\SSNXClientInformation.xml";
            if (File.Exists(configPath))
            {
                var xmlDocElement = XElement.Load(configPath);
                var element = xmlDocElement.Elements("downloadlist")
                    .Select(x => x.Attribute("downloadFolder"))
                    .FirstOrDefault();
                return installPath + syntheticPath + element?.Value + @"\SystemConfig.xml";
            }
            return string.Empty;
        }

        /// <summary>
        /// クライアントインストーラパスの取得
        /// </summary>
        /// <param name="installPath"></param>
        /// <returns></returns>
        private string GetClientInstallerPath(string installPath)
        {
            // configフォルダのパス
            var syntheticPath = installPath.EndsWith(@"\") ? String.Empty : @"\";
            // The installer folder name comes from the CLIENTSETUPFOLDERNAME entry under
            // application; if the entry is missing, the null value adds nothing and only the site
            // folder with a trailing backslash is returned.
            var configPath = installPath + syntheticPath + @"config\QualeVex.ServerApplicationConfiguration.config";

            if (File.Exists(configPath))
            {
                var xmlDocElement = XElement.Load(configPath);
                var element = xmlDocElement.Elements("application")
                        .Elements("add")
                        .Where(e => e.Attribute("key").Value == "CLIENTSETUPFOLDERNAME")
                        .Select(x => x.Attribute("value"))
                        .FirstOrDefault();

                return installPath + syntheticPath + element?.Value;
            }
            return string.Empty;
        }

        /// <summary>
        /// 環境設定情報を一覧に表示する。
        /// </summary>
        /// <param name="table"></param>
        private void SetInstallInformationToListView(DataTable tableCMINIMST, DataTable tableCMINHMST)
        {
            // Builds one list row per CMINIMST row and matches CMINHMST rows on column 0, the
            // EntryID; the casts assume these columns are non-null strings.
            this.BookList = new ObservableCollection<InstallInformationList>();
            foreach (DataRow rowCMINIMST in tableCMINIMST.Rows)
            {
                //初期化
                string CMVersion = string.Empty;
                string ACVersion = string.Empty;
                string FAVersion = string.Empty;
                string HRVersion = string.Empty;
                string PRVersion = string.Empty;

                // CMINHMST.ProductIDをチェックしてリストのそれぞれのバージョン欄に設定する
                foreach (DataRow rowCMINHMST in tableCMINHMST.Rows)
                {
                    if ((string)rowCMINIMST[0] == (string)rowCMINHMST[0])
                    {
                        string productId = rowCMINHMST[1] as string;
                        // The version is columns 3, 4 and 5 joined with dots, e.g. 2, 1 and 0 give
                        // 2.1.0; a later row with the same product ID overwrites the earlier one,
                        // and product IDs not listed in ProductID are ignored.
                        string version = (string)rowCMINHMST[3] + "." + (string)rowCMINHMST[4] + "." + (string)rowCMINHMST[5];

                        if (productId == ProductID.CM)
                        {
                            CMVersion = version;
                        }
                        else if (productId == ProductID.AC)
                        {
                            ACVersion = version;
                        }
                        else if (productId == ProductID.FA)
                        {
                            FAVersion = version;
                        }
                        else if (productId == ProductID.HR)
                        {
                            HRVersion = version;
                        }
                        else if (productId == ProductID.PR)
                        {
                            PRVersion = version;
                        }
                    }
                }
                // Columns 0 to 2 of CMINIMST are taken as EntryID, host name and site name.
                this.BookList.Add(new InstallInformationList
                {
                    EntryID = (string)rowCMINIMST[0],
                    HostName = (string)rowCMINIMST[1],
                    SiteName = (string)rowCMINIMST[2],
                    CMVersion = CMVersion,
                    ACVersion = ACVersion,
                    FAVersion = FAVersion,
                    HRVersion = HRVersion,
                    PRVersion = PRVersion,
                });
            }
            // Selecting the first row lets the commit work without a click; with no rows nothing
            // is selected and the commit handler rejects the input.
            LvwInfoList.ItemsSource = BookList;
            LvwInfoList.SelectedIndex = 0;
        }
        /// <summary>
        /// 製品ID
        /// </summary>
        private static class ProductID
        {
            /// <summary>
            /// Codes compared with column 1 of CMINHMST rows to pick the version column each row
            /// fills.
            /// </summary>
            public const string CM = "00";
            public const string AC = "01";
            public const string FA = "02";
            public const string HR = "10";
            public const string PR = "11";
        }

        /// <summary>
        /// データベースの種別とサーバー名を取得する
        /// </summary>
        /// <param name="configurationFilePath"></param>
        /// <param name="databaseType"></param>
        /// <param name="serverName"></param>
        private void GetDatabaseTypeAndServerNameFromServerConfiguration(string configurationFilePath, out string databaseType, out string serverName)
        {
            var xmlDocElement = XElement.Load(configurationFilePath);
            // Both values come from the first add element whose connectionName is AC; every add
            // element needs a connectionName attribute, and the connection string must exist or
            // the Split below throws.
            string type = xmlDocElement.Elements("database")
                .Elements("connections")
                .Elements("add")
                .Where(x => x.Attribute("connectionName").Value == "AC")
                .Select(e => e.Attribute("dataProvider").Value)
                .FirstOrDefault();

            string stTempConnectionString = xmlDocElement.Elements("database")
                .Elements("connections")
                .Elements("add")
                .Where(x => x.Attribute("connectionName").Value == "AC")
                .Select(e => e.Attribute("connectionString").Value)
                .FirstOrDefault();

            // The server name is the text between the first equals sign and the next semicolon;
            // for Data Source=DBSRV;User Id=x it is DBSRV.
            string[] connectionArray = stTempConnectionString.Split('=');
            connectionArray = connectionArray[1].Split(';');
            stTempConnectionString = connectionArray[0];

            databaseType = type;
            serverName = stTempConnectionString;
        }

        /// <summary>
        /// QualeVex-NXの導入情報をデータベースから取得する
        /// </summary>
        private void GetInstallInformationFromDatabase()
        {
            IDbConnection conn = null;

            var sec = new NXSecApi();
            string myUserId = sec.UserPasswordDecrypt("");
            string myUserPassword = sec.UserPasswordDecrypt("");

            // The connection is opened outside the try block, so the finally only runs once a
            // connection exists.
            DatabaseManager.OpenConnection(ref conn, this.dbKind, this.serverName, myUserId, myUserPassword);
            try
            {
                // Both queries filter on the registry EntryID; if either returns no rows, both are
                // reloaded without a filter so that the operator can choose the row to rename.
                DataTable tableCMINIMST = CMIniMstDL.FillChoiceColumnsByPrimaryKey(conn, this.dbKind, this.textBoxRegEntryID.Text);
                DataTable tableCMINHMST = CMInhMstDL.FillChoiceColumnsByParameters(conn, this.dbKind, this.textBoxRegEntryID.Text);


                if (tableCMINIMST.Rows.Count <= 0 || tableCMINHMST.Rows.Count <= 0)
                {
                    // CMINIMST.EntryIDがない場合、データベース情報をすべて取得する。
                    tableCMINIMST = CMIniMstDL.FillChoiceColumns(conn, this.dbKind);
                    // CMINIMST.EntryIDがない場合、データベース情報をすべて取得する。
                    tableCMINHMST = CMInhMstDL.FillChoiceColumns(conn, this.dbKind);
                }
                SetInstallInformationToListView(tableCMINIMST, tableCMINHMST);
            }
            finally
            {
                // 取得や一覧の作成に失敗しても接続は閉じる
                DatabaseManager.CloseConnection(conn);
            }
        }

        /// <summary>
        /// [CombSite_SelectionChanged] サイト選択時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CombSite_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The controls are reset and disabled first so that an early return or an error
                // leaves nothing half-loaded; they are enabled again only at the end of the
                // method.
                this.textBlockEditEntriID.Text = "";
                this.TxtbSystemConfig.Text = "";
                this.textBoxRegURL.Text = "";
                this.textBoxRegEntryID.Text = "";
                this.LvwInfoList.ItemsSource = null;
                this.TxtbSystemConfig.IsEnabled = false;
                this.LvwInfoList.IsEnabled = false;
                this.buttonSettingsCommit.IsEnabled = false;

                // Clearing the combo items during a commit reset raises this event with no
                // selection, which stops here.
                if (this.CombSite.SelectedValue == null)
                {
                    return;
                }
                // Setting the text raises TxtbSystemConfig_TextChanged, so the flag is cleared
                // right after to show that the operator has not edited anything.
                this.TxtbSystemConfig.Text = this.CombSite.SelectedValue.ToString();
                this.isSystemConfigChange = false;

                //導入IDとURLをレジストリから取得して表示する
                this.GetEntryIDAndUrlFromRegistry();

                // 取得に失敗した場合、エラーにする
                if (String.IsNullOrEmpty(this.textBoxRegEntryID.Text))
                {
                    MessageBox.Show(this, "このサイトのレジストリにはQualeVex-NX レジストリ情報が正しく登録されていません。\r\nQualeVex-NX Webの再インストールを行ってください。", "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    this.TxtbSystemConfig.Text = "";
                    return;
                }

                // configファイルを読み込む準備
                string stDatabaseType = string.Empty;
                string stConfigurationPath = string.Empty;
                // The server configuration is read from the selected site's config folder;
                // physicalPath entries already end in a backslash.
                stConfigurationPath = physicalPath[CombSite.SelectedIndex] + @"config\QualeVex.ServerConfiguration.config";

                //データベース情報を取得して表示する
                this.GetDatabaseTypeAndServerNameFromServerConfiguration(stConfigurationPath, out stDatabaseType, out this.serverName);

                //データベース種別を判定する
                if (stDatabaseType.Contains("Oracle"))
                {
                    this.dbKind = (int)DatabaseManager.databaseFlg.Oracle;
                }
                else
                {
                    this.dbKind = (int)DatabaseManager.databaseFlg.SQLServer;
                }
                //データベースよりEntriyIDDの一致する行を取得する関数を呼び出す
                this.GetInstallInformationFromDatabase();

                // Blue text means the first list row already has the registry EntryID; red means
                // the commit would rename the selected row.
                if (this.LvwInfoList.SelectedItem != null)
                {
                    if (this.textBoxRegEntryID.Text == ((InstallInformationList)this.LvwInfoList.SelectedItem).EntryID)
                    {
                        this.textBlockEditEntriID.Text = "（現在、EntryIDはレジストリとデータベースで一致しています。）";
                        this.textBlockEditEntriID.Foreground = new SolidColorBrush(Colors.Blue);

                    }
                    else
                    {
                        this.textBlockEditEntriID.Text = "（現在、EntryIDはレジストリとデータベースで一致していません。）";
                        this.textBlockEditEntriID.Foreground = new SolidColorBrush(Colors.Red);
                    }
                }
            }
            catch (Exception ex)
            {
                // The controls stay disabled after an error, so the commit cannot run with partly
                // loaded site data.
                MessageBox.Show(this, "環境情報が正常に取得出来ませんでした。詳細：" + ex.Message,
                    "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                this.TxtbSystemConfig.Focus();
                return;
            }

            this.TxtbSystemConfig.IsEnabled = true;
            this.LvwInfoList.IsEnabled = true;
            this.buttonSettingsCommit.IsEnabled = true;
        }

        /// <summary>
        /// 起動時イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            try
            {
                // 初期設定
                this.buttonSettingsCommit.IsEnabled = false;
                this.TxtbSystemConfig.IsEnabled = false;
                this.LvwInfoList.IsEnabled = false;

                // Fills the combo box and the three path lists; an exception from the IIS or file
                // reads shows the error message instead.
                this.SetSiteListToComboBox();

                if (!(CombSite.Items.Count > 0))
                {
                    MessageBox.Show(this, "このサーバにはQualeVex-NX Webインストールが行われていません。",
                        "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            catch (Exception)
            {
                MessageBox.Show(this, "環境情報が正常に取得出来ませんでした。",
                    "ErrorMassage", MessageBoxButton.OK, MessageBoxImage.Error);
                this.TxtbSystemConfig.Focus();
                return;
            }
            // Starts with no site selected, so the operator must choose one and trigger
            // CombSite_SelectionChanged before committing.
            CombSite.SelectedIndex = -1;
        }

        /// <summary>
        /// Rows shown in LvwInfoList, rebuilt each time install information is loaded; the commit
        /// handler reads the selected item as an InstallInformationList.
        /// </summary>
        public ObservableCollection<InstallInformationList> BookList { get; set; }

        /// <summary>
        /// 終了イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnExit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// TextBox TxtbSystemConfig の値変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TxtbSystemConfig_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Programmatic changes also raise this event, which is why the code that sets the text
            // resets the flag afterwards.
            this.isSystemConfigChange = true;
        }

        /// <summary>
        /// ListView LvwInstallInformation の選択値変更イベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LvwInstallInformation_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Repeats the EntryID comparison whenever the operator picks another row, so the
            // message shows whether the commit would rename the EntryID of that row.
            if (this.LvwInfoList.SelectedItem != null)
            {
                if (this.textBoxRegEntryID.Text == ((InstallInformationList)this.LvwInfoList.SelectedItem).EntryID)
                {
                    this.textBlockEditEntriID.Text = "（現在、EntryIDはレジストリとデータベースで一致しています。）";
                }
                else
                {
                    this.textBlockEditEntriID.Text = "（現在、EntryIDはレジストリとデータベースで一致していません。）";
                }
            }
        }

        /// <summary>
        /// 画面を閉じる前
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void windowNXECC_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Asks only when the flag shows an edit; answering No cancels the close and returns
            // focus to the URL box.
            if (this.isSystemConfigChange)
            {
                if (MessageBox.Show(this, "画面を終了します。よろしいですか？", "終了確認",
                                    MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                {
                    e.Cancel = true;
                    this.TxtbSystemConfig.Focus();
                }
            }
        }
    }
}
