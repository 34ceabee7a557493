/*
 * Manages IIS on the local machine: creates and deletes sites, applications and pools, and edits
 * applicationHost.config sections for default documents, directory browsing, SSL flags, request
 * size and MIME maps. It also reads back sites, bindings and paths, starts and stops W3SVC and
 * pools, and makes configuration backups with appcmd. Each configuration method opens its own
 * ServerManager, commits any edits and disposes it, so calls share no state. Pool operations
 * resolve the pool through GetApplicationPoolName, and VirtualNameCheck builds on
 * GetVirtualDirInfo and GetVirtualDirPathInfo. ServiceUtility looks up, starts and stops any
 * Windows service and registers or removes services with installutil.
 */
using Microsoft.Web.Administration;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.ServiceProcess;

namespace PRIDARO.NX.Management.Tools.Iis
{
    /// <summary>
    /// Every member is static. Most methods take an application path without its leading slash and
    /// prepend "/" themselves, so "docs" becomes "/docs".
    /// </summary>
    public class IisSetUtility
    {
        // constants.
        private const string STATIC_CONTENT = "system.webServer/staticContent";
        /// <summary>
        /// Element and attribute names of one entry in a staticContent mime map collection, as
        /// AddMimeType reads and writes them.
        /// </summary>
        private const string MIME_MAP_NAME = "mimeMap";
        private const string FILE_EXTENSION = "fileExtension";
        private const string MIME_TYPE_NAME = "mimeType";

        /// <summary>
        /// Section path of the default document list, its "files" collection, and the "add" element
        /// that each page entry uses.
        /// </summary>
        private const string DEFAULT_DOCUMENT = "system.webServer/defaultDocument";
        private const string DOCUMENT_NAME = "files";
        private const string ELEMENT_TYPE = "add";

        /// <summary>
        /// Section path that SetDirectoryBrowser and CheckDirectoryBrowser read and write at a
        /// site/folder location.
        /// </summary>
        private const string DEFAULT_DIRBROWSER = "system.webServer/directoryBrowse";

        /// <summary>
        /// Section path and attribute that hold the SSL flag bits for a location.
        /// </summary>
        private const string SECURITY_ACCESS = "system.webServer/security/access";
        private const string SECURITY_SSLFLAGS = "sslFlags";
        /// <summary>
        /// The bit with value 8 in sslFlags is the IIS flag that requires SSL. CheckSSL tests only
        /// this bit, and SetSSL sets or clears only this bit.
        /// </summary>
        private const int SSLFLAGS_SSL = 8;           //SSL必須
        private const int SSLFLAGS_NONE = 0;          //SSLなし

        /// <summary>
        /// Adds a site whose root maps to applicationPath (a physical folder here) and that listens
        /// on the given port. The site is marked to start automatically with IIS, and it exists
        /// only after CommitChanges writes it.
        /// </summary>
        public static void CreateSite(string siteName, string applicationPath, int port)
        {
            using (ServerManager mgr = new ServerManager())
            {
                Site newsite = mgr.Sites.Add(siteName, applicationPath, port);
                newsite.ServerAutoStart = true;

                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Creates the virtual directory.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        /// <param name="virtualDirectoryPath">The virtual directory path.</param>
        /// <param name="physicalPath">The physical path.</param>
        public static void CreateVirtualDirectory(string siteName, string applicationPath, string virtualDirectoryPath, string physicalPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // Adds an application, not a bare virtual directory, at "/" + applicationPath
                // under the site, with its root mapped to physicalPath; "tools" becomes "/tools".
                mgr.Sites[siteName].Applications.Add("/" + applicationPath, physicalPath);
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Creates the application pool.
        /// </summary>
        /// <param name="appPoolName">The application pool name.</param>
        public static void CreateApplicationPool(string appPoolName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                ApplicationPool appPool = mgr.ApplicationPools.Add(appPoolName);
                // The new pool runs the .NET CLR 4 runtime. Its other settings keep the IIS
                // defaults.
                appPool.ManagedRuntimeVersion = "v4.0";
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Assigns the application pool site.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        /// <param name="applicationPoolName">Name of the application pool.</param>
        public static void AssignApplicationPoolSite(string siteName, string applicationPath, string applicationPoolName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // Moves the existing application at "/" + applicationPath to the named pool. The
                // pool has to exist already, for example from CreateApplicationPool.
                mgr.Sites[siteName].Applications["/" + applicationPath].ApplicationPoolName = applicationPoolName;
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Deletes the virtual directory.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        public static void DeleteVirtualDirectory(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                Site site = mgr.Sites[siteName];

                // index counts the applications passed before the match. After the loop it is the
                // position to remove, or it equals the count when no path matched. With "/", "/a"
                // and "/b" and applicationPath "b", index ends at 2.
                int index = 0;
                string defaultAppPoolName = String.Empty;

                // ------ 仮想ディレクトリ削除 ------
                foreach (var app in site.Applications)
                {
                    if (string.Equals(app.Path, "/" + applicationPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // The pool name is kept before the application is removed, because it is
                        // needed afterwards to decide whether the pool can be deleted too.
                        defaultAppPoolName = app.ApplicationPoolName;
                        break;
                    }
                    index++;
                }
                // The application is found by its whole path, "/" + applicationPath, so "/app" does
                // not match "/myapp". If nothing matches, it throws before anything is removed.
                if (index == site.Applications.Count())
                {
                    throw new InvalidOperationException(siteName + " にアプリケーション " + applicationPath + " が存在しません。");
                }
                // Only the in-memory collection changes here; nothing reaches
                // applicationHost.config until the commit at the end of the method.
                site.Applications.RemoveAt(index);


                // ------ アプリケーションプール削除 ------
                bool flg = false;
                // This loop runs after the removal, so the application just deleted is not counted
                // as a user of its pool. The applications of every site are checked.
                foreach (var app in mgr.Sites.SelectMany(s => s.Applications))
                {
                    if (app.ApplicationPoolName == defaultAppPoolName)
                    {
                        flg = true;
                        break;
                    }
                }

                // The pool is deleted only when no application left in any site uses it.
                if (flg == false)
                {
                    int apIndex = 0;
                    foreach (var ap in mgr.ApplicationPools)
                    {
                        // The pool is found by its whole name. If no pool matches, apIndex equals
                        // the count and RemoveAt throws.
                        if (ap.Name == defaultAppPoolName)
                        {
                            break;
                        }
                        apIndex++;
                    }

                    mgr.ApplicationPools.RemoveAt(apIndex);
                }

                // One commit writes the application removal and any pool removal together. If an
                // exception is thrown earlier, neither change is written.
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Constitutions the file back up.
        /// </summary>
        /// <param name="virtualDirectoryName">Name of the virtual directory.</param>
        /// <returns></returns>
        public static bool ConstitutionFileBackUp(string virtualDirectoryName)
        {
            // Asks appcmd to back up the IIS configuration under a timestamped key. Success is
            // reported only when the backup folder for that key exists and holds at least one
            // file.
            bool flg = true;

            Process proce = new Process();
            // appcmd.exe lives in System32\inetsrv, so its path is built from the system folder
            // instead of relying on PATH.
            proce.StartInfo.FileName = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "inetsrv"), "appcmd.exe");
            // Double quotes are stripped from the name so that it cannot end the quoted backup
            // name early and add further arguments to appcmd.
            string safeName = (virtualDirectoryName ?? string.Empty).Replace("\"", string.Empty);
            // The backup name is built from a timestamp plus the name, for example
            // "qualevexNX-20240101093000-web". Two calls within the same second with the same name
            // produce the same key.
            string key = "qualevexNX-" + DateTime.Now.ToString("yyyyMMddHHmmss") + "-" + safeName;
            proce.StartInfo.Arguments = "add backup \"" + key + "\"";
            proce.StartInfo.RedirectStandardInput = false;
            proce.StartInfo.RedirectStandardOutput = true;
            // Shell execution is turned off, which output redirection requires, and no console
            // window is shown.
            proce.StartInfo.UseShellExecute = false;
            proce.StartInfo.CreateNoWindow = true;
            proce.Start();

            // Waits at most 10 seconds. If appcmd is still running after that, the method goes on
            // and the folder check below decides the result.
            proce.WaitForExit(10 * 1000);
            // Close frees only the process handle; it does not end appcmd.
            proce.Close();

            // The same key gives the folder under System32\inetsrv\backup that appcmd writes the
            // backup into.
            string directoryPath = Path.Combine(Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System),
                                                        "inetsrv"), "backup"), key);

            if (Directory.Exists(directoryPath))
            {
                string[] fileList = Directory.GetFiles(directoryPath);

                // A folder that exists but is empty still counts as a failed backup.
                if (fileList == null || fileList.Length == 0)
                {
                    flg = false;
                }
            }
            else
            {
                flg = false;
            }

            return flg;
        }

        /// <summary>
        /// Starts the site.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        public static void StartSite(string siteName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                mgr.Sites[siteName].Start();
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Stops the site.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        public static void StopSite(string siteName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                mgr.Sites[siteName].Stop();
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Adds the type of the MIME.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        /// <param name="section">The section.</param>
        /// <param name="fileExtension">The file extension.</param>
        /// <param name="mimeType">Type of the MIME.</param>
        public static void AddMimeType(string siteName,
                                                   string applicationPath,
                                                   string section,
                                                   string fileExtension,
                                                   string mimeType)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // section is a path given by the caller, such as STATIC_CONTENT. It is read at the
                // web.config level of the application at "/" + applicationPath, and its default
                // collection holds the mime map entries.
                var staticContent = (mgr.Sites[siteName].Applications["/" + applicationPath].GetWebConfiguration().GetSection(section));
                var mimeMaps = staticContent.GetCollection();

                foreach (ConfigurationElement mimeMap in mimeMaps)
                {
                    // The extension comparison ignores case, as IIS does, so ".PDF" and ".pdf" are
                    // the same entry.
                    if (mimeMap[FILE_EXTENSION].ToString().Equals(fileExtension, StringComparison.OrdinalIgnoreCase))
                    {
                        // MimeType登録済みの場合は何もしない
                        return;
                    }
                }

                // A new entry is built with the extension and type, appended to the end of the
                // collection and committed. An extension that already exists returns above before
                // any commit, so its type stays as it was.
                ConfigurationElement addElement = mimeMaps.CreateElement(MIME_MAP_NAME);
                addElement[FILE_EXTENSION] = fileExtension;
                addElement[MIME_TYPE_NAME] = mimeType;

                mimeMaps.Add(addElement);
                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Adds the default document.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="defaultPath">The default path.</param>
        /// <param name="defaultPageName">Default name of the page.</param>
        public static void AddDefaultDocument(string siteName, string defaultPath, string defaultPageName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                var config = mgr.GetApplicationHostConfiguration();
                // The location is siteName + defaultPath with no separator added, so defaultPath
                // has to start with "/" or be empty. For example, "MySite" and "/app" give
                // "MySite/app".
                var section = config.GetSection(DEFAULT_DOCUMENT, siteName + defaultPath);
                // Default documents are switched on at that location, so the page takes effect
                // even where the feature was turned off.
                section["enabled"] = true;
                var defFiles = section.GetCollection(DOCUMENT_NAME);

                ConfigurationElement addElement = defFiles.CreateElement(ELEMENT_TYPE);
                addElement["value"] = defaultPageName;
                // AddAt(0) puts the page at the head of the list, so IIS tries it before the
                // documents already listed. No check for an existing entry is made here;
                // CheckDefaultDocument reports whether the page is already listed.
                defFiles.AddAt(0, addElement);

                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Checks the default document.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="defaultPath">The default path.</param>
        /// <param name="defaultPageName">Default name of the page.</param>
        /// <returns></returns>
        public static bool CheckDefaultDocument(string siteName, string defaultPath, string defaultPageName)
        {
            List<string> fileNameList = new List<string>();

            using (ServerManager mgr = new ServerManager())
            {
                // Reads the same location that AddDefaultDocument writes, built from siteName +
                // defaultPath in the same way.
                var section = mgr.GetApplicationHostConfiguration().GetSection(DEFAULT_DOCUMENT, siteName + defaultPath);
                var defFiles = section.GetCollection(DOCUMENT_NAME);
                for (int count = 0; count < defFiles.Count; count++)
                {
                    fileNameList.Add(defFiles.ElementAt(count).GetAttribute("value").Value.ToString());
                }
            }

            // List.Contains compares ordinally and is case-sensitive, so "Index.html" does not
            // match a listed "index.html".
            return fileNameList.Contains(defaultPageName);
        }

        /// <summary>
        /// Directories the browser.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="openFolderPath">The open folder path.</param>
        public static void SetDirectoryBrowser(string siteName, string openFolderPath, bool enableFlg)
        {
            using (ServerManager mgr = new ServerManager())
            {
                var config = mgr.GetApplicationHostConfiguration();
                // The location is siteName + openFolderPath, built as in AddDefaultDocument.
                var section = config.GetSection(DEFAULT_DIRBROWSER, siteName + openFolderPath);
                section["enabled"] = enableFlg;
                if (enableFlg)
                {
                    // showFlags is set only when enabling. Turning browsing off leaves the stored
                    // flags as they were.
                    section["showFlags"] = "Date, Time, Size, Extension";
                }

                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Checks the directory browser.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="openFolderPath">The open folder path.</param>
        /// <returns></returns>
        public static bool CheckDirectoryBrowser(string siteName, string openFolderPath)
        {
            bool enabled = false;
            using (ServerManager mgr = new ServerManager())
            {
                var section = mgr.GetApplicationHostConfiguration().GetSection(DEFAULT_DIRBROWSER, siteName + openFolderPath);
                // The attribute value is turned into text and then parsed, so "True" or "False"
                // gives the result.
                enabled = Convert.ToBoolean(section["enabled"].ToString());
            }

            return enabled;
        }

        /// <summary>
        /// Adds the file upload size.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        public static void AddFileUploadSize(string siteName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                Microsoft.Web.Administration.Configuration config = mgr.GetApplicationHostConfiguration();

                // ------ IISの設定 ------
                var section = config.GetSection("system.webServer/security/requestFiltering", siteName + "/PresenLib");
                var childElement = section.ChildElements["requestLimits"];
                // maxAllowedContentLength is in bytes. 160000000 bytes is about 152.6 MiB, the
                // largest request body that request filtering lets through at that location.
                childElement.SetAttributeValue("maxAllowedContentLength", 160000000);

                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Deletes the application host location.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="virtualName">Name of the virtual.</param>
        public static void DeleteAppHostLocation(string siteName, string virtualName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // Locations are keyed as site name followed by path, for example "MySite/app".
                string virtualPath = siteName + "/" + virtualName;
                Microsoft.Web.Administration.Configuration config = mgr.GetApplicationHostConfiguration();
                // The location paths come back as an array before the loop starts, so removing
                // entries during the loop does not disturb the iteration.
                var locationPaths = config.GetLocationPaths();

                // The comparison is ordinal and case-sensitive, so "MySite/App" is not removed
                // when virtualName is "app".
                foreach (string locacationPath in locationPaths)
                {
                    // The application's own location and those below it are removed; "Site/app"
                    // leaves "Site/app2" and "Site/application".
                    if (locacationPath == virtualPath || locacationPath.StartsWith(virtualPath + "/", StringComparison.Ordinal))
                    {
                        config.RemoveLocationPath(locacationPath);
                    }
                }

                mgr.CommitChanges();
            }
        }

        /// <summary>
        /// Gets the site information.
        /// </summary>
        public static List<string> GetSiteInfo()
        {
            List<string> siteNameList = new List<string>();

            using (ServerManager mgr = new ServerManager())
            {
                SiteCollection sites = mgr.Sites;
                // Names are added in the order the site collection holds them.
                for (int count = 0; count < sites.Count; count++)
                {
                    // 値の取得
                    siteNameList.Add(sites[count].Name);
                }
            }

            return siteNameList;
        }

        /// <summary>
        /// Gets the virtual dir info.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        public static List<string> GetVirtualDirInfo(string siteName, string applicationPath)
        {
            List<string> virtualDirPathList = new List<string>();

            using (ServerManager mgr = new ServerManager())
            {
                // The application is looked up at "/" + applicationPath. When none exists there,
                // the list stays empty.
                Application application = mgr.Sites[siteName].Applications["/" + applicationPath];

                if (application != null)
                {
                    for (int count = 0; count < application.VirtualDirectories.Count; count++)
                    {
                        // Paths are relative to the application, so its root directory shows as
                        // "/". VirtualNameCheck treats any entry as proof that the application
                        // exists.
                        virtualDirPathList.Add(application.VirtualDirectories[count].Path);
                    }
                }
            }

            return virtualDirPathList;
        }

        /// <summary>
        /// Gets the virtual dir path info.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="virtualDirectoryPath">The virtual directory path.</param>
        public static bool GetVirtualDirPathInfo(string siteName, string virtualDirectoryPath)
        {
            bool existFlg = false;

            using (ServerManager mgr = new ServerManager())
            {
                // Only the site's root application "/" is searched, so a path that is itself an
                // application is not found here.
                Application application = mgr.Sites[siteName].Applications["/"];

                if (application != null)
                {
                    for (int count = 0; count < application.VirtualDirectories.Count; count++)
                    {
                        // The comparison ignores case, so virtualDirectoryPath "Docs/New" matches
                        // "/docs/new".
                        if (string.Equals(application.VirtualDirectories[count].Path, "/" + virtualDirectoryPath, StringComparison.OrdinalIgnoreCase))
                        {
                            existFlg = true;
                            break;
                        }
                    }
                }
            }

            return existFlg;
        }

        /// <summary>
        /// Gets the physical dir info.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="applicationPath">The application path.</param>
        /// <returns></returns>
        public static string GetPhysicalDirInfo(string siteName, string applicationPath)
        {
            string physicalDirInfo = string.Empty;

            using (ServerManager mgr = new ServerManager())
            {
                // Unlike the other lookups, applicationPath is used exactly as given, with no "/"
                // prepended, so callers pass the full path such as "/app".
                physicalDirInfo = mgr.Sites[siteName].Applications[applicationPath].VirtualDirectories[""].PhysicalPath;
            }

            return physicalDirInfo;
        }

        /// <summary>
        /// Gets all pysical directory information.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <returns>List</returns>
        public static List<string> GetAllPysicalDirectoryInformation(string siteName)
        {
            List<string> phisicalFilePathList = new List<string>();

            using (ServerManager mgr = new ServerManager())
            {
                Site site = mgr.Sites[siteName];

                // Every virtual directory of every application in the site adds its physical path,
                // in collection order. Repeated paths are kept.
                foreach (Application application in site.Applications)
                {
                    if (application.VirtualDirectories.Count > 0)
                    {
                        foreach (VirtualDirectory virtualDirectory in application.VirtualDirectories)
                        {
                            phisicalFilePathList.Add(virtualDirectory.PhysicalPath);
                        }
                    }
                }
            }

            return phisicalFilePathList;
        }

        /// <summary>
        /// Gets the bindings information.
        /// </summary>
        /// <param name="siteName">name of site</param>
        /// <returns>dictionary</returns>
        public static Dictionary<string, string> GetBindingsInfo(string siteName)
        {
            Dictionary<string, string> bindingsInfo = new Dictionary<string, string>();

            using (ServerManager mgr = new ServerManager())
            {
                var config = mgr.GetApplicationHostConfiguration();
                // Bindings are read from the raw sites section of applicationHost.config rather
                // than through Site objects.
                var sitesSection = config.GetSection("system.applicationHost/sites");
                var sitesCollection = sitesSection.GetCollection();
                // FindElement picks the "site" element whose name attribute equals siteName,
                // ignoring case. A null result leaves the dictionary empty.
                var sitesElement = FindElement(sitesCollection, "site", "name", siteName);

                if (sitesElement != null)
                {
                    foreach (var bindingElement in sitesElement.GetCollection("bindings"))
                    {
                        var bindingInformation = (string)bindingElement["bindingInformation"];

                        if (!string.IsNullOrEmpty(bindingInformation))
                        {
                            // Only http and https bindings are kept; other protocols and bindings
                            // with empty information are skipped. Keys are the binding strings, so
                            // "*:443:" maps to "https".
                            if ((string)bindingElement["protocol"] == "http" || (string)bindingElement["protocol"] == "https")
                            {
                                bindingsInfo.Add(bindingInformation, (string)bindingElement["protocol"]);
                            }
                        }
                    }
                }
            }

            return bindingsInfo;
        }

        /// <summary>
        /// keyValues holds attribute names and values in turn, for example "name", siteName. The
        /// method returns the first element with the given tag in which every listed attribute
        /// matches, ignoring case, and returns null when none does.
        /// </summary>
        private static ConfigurationElement FindElement(ConfigurationElementCollection collection, string elementTagName, params string[] keyValues)
        {
            foreach (ConfigurationElement element in collection)
            {
                if (String.Equals(element.ElementTagName, elementTagName, StringComparison.OrdinalIgnoreCase))
                {
                    var matches = true;

                    for (int i = 0; i < keyValues.Length; i += 2)
                    {
                        // A missing attribute gives null, which matches only a null expected
                        // value.
                        var o = element.GetAttributeValue(keyValues[i]);
                        string value = null;

                        if (o != null)
                        {
                            value = o.ToString();
                        }

                        if (!String.Equals(value, keyValues[i + 1], StringComparison.OrdinalIgnoreCase))
                        {
                            matches = false;
                            break;
                        }
                    }
                    if (matches)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the site id.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <returns></returns>
        public static string GetSiteId(string siteName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // The numeric site id is returned as text, so 1 becomes "1". GetSiteName maps such
                // a text back to the site name.
                long id = mgr.Sites[siteName].Id;
                return id.ToString();
            }
        }

        /// <summary>
        /// Gets the name of the site.
        /// </summary>
        /// <param name="siteEntryName">Name of the site entry.</param>
        /// <returns>string</returns>
        public static string GetSiteName(string siteEntryName)
        {
            using (ServerManager mgr = new ServerManager())
            {
                string name = string.Empty;
                SiteCollection sites = mgr.Sites;
                // Every site is checked, and the loop does not stop on a match. When no id
                // matches, the empty string is returned.
                for (int count = 0; count < sites.Count; count++)
                {
                    if (sites[count].Id.ToString() == siteEntryName)
                    {
                        name = sites[count].Name;
                    }
                }

                return name;
            }
        }

        /// <summary>
        /// Virtuals the name check.
        /// </summary>
        /// <param name="siteName">Name of the site.</param>
        /// <param name="url">The URL.</param>
        public static string VirtualNameCheck(string siteName, string url)
        {
            // An empty result means the URL can be used. Otherwise the result holds the message
            // for the first problem found.
            string result = "";
            string siteId = GetSiteId(siteName);

            // SeparateUrl drops the scheme and host and keeps only the path segments, for example
            // "docs" and "new".
            string[] urlList = SeparateUrl(url);

            using (ServerManager mgr = new ServerManager())
            {
                Site site = mgr.Sites[siteName];

                for (int count = 0; count < urlList.Length; count++)
                {
                    // Each segment is checked with the path up to it, e.g. "docs/new" for the last
                    // segment of http://host/docs/new. The last path must not be an application yet;
                    // earlier paths must exist as virtual directories of the root application.
                    string urlPath = string.Join("/", urlList, 0, count + 1);
                    if (count == urlList.Length - 1)
                    {
                        //URLが最終文字になったら仮想ディレクトリを確認
                        List<string> virtualdirNamelist = IisSetUtility.GetVirtualDirInfo(siteName, urlPath);
                        if (virtualdirNamelist.Count != 0)
                        {
                            result = "仮想ディレクトリが存在します。";
                        }
                    }
                    else
                    {
                        //存在確認
                        bool exists = IisSetUtility.GetVirtualDirPathInfo(siteName, urlPath);
                        if (exists == false)
                        {
                            // The loop stops at the first missing parent and names that segment in
                            // the message.
                            result = "指定された " + urlList[count] + " ディレクトリが存在しません。";
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// SSL接続が指定された場所(site/virtual...)でSSLフラグが立っているかどうか
        /// </summary>
        /// <param name="location">URL指定</param>
        /// <returns></returns>
        public static bool CheckSSL(string location)
        {
            bool ret = false;
            using (ServerManager mgr = new ServerManager())
            {
                // location is a site name followed by a path, for example "MySite/app". The flag
                // value is read as an int.
                int sslflags = Convert.ToInt32(mgr.GetApplicationHostConfiguration().GetSection(SECURITY_ACCESS, location)[SECURITY_SSLFLAGS]);
                // SSL is required when the bit 8 is set, also together with client-certificate or
                // 128-bit flags.
                if ((sslflags & SSLFLAGS_SSL) == SSLFLAGS_SSL)
                {
                    ret = true;
                }
            }

            return ret;
        }

        /// <summary>
        /// SSL接続が指定された場所(site/virtual...)でSSLフラグを切り替える
        /// </summary>
        /// <param name="location">URL指定</param>
        /// <param name="enableFlg">変更するフラグ</param>
        public static void SetSSL(string location, bool enableFlg)
        {
            using (ServerManager mgr = new ServerManager())
            {
                var config = mgr.GetApplicationHostConfiguration();
                var section = config.GetSection(SECURITY_ACCESS, location);
                // Only the bit 8 is switched; the other SSL flag bits stay as they are.
                int sslflags = Convert.ToInt32(section[SECURITY_SSLFLAGS]);
                if (enableFlg)
                {
                    // Setting the bit: 0 becomes 8, and 256 becomes 264.
                    section[SECURITY_SSLFLAGS] = sslflags | SSLFLAGS_SSL;
                }
                else
                {
                    // Clearing the bit: 264 becomes 256, and 8 becomes 0.
                    section[SECURITY_SSLFLAGS] = sslflags & ~SSLFLAGS_SSL;
                }
                mgr.CommitChanges();
            }
        }

        //IISの起動状態を確認
        public static bool IsIisStop()
        {
            // W3SVC is the IIS web publishing service. Only the Stopped state returns true;
            // pending states such as StopPending return false.
            ServiceController service = GetServiceController("W3SVC");
            return (service.Status == ServiceControllerStatus.Stopped);
        }

        //IISを停止
        public static void IisStop()
        {
            ServiceController service = GetServiceController("W3SVC");
            service.Stop();
            // Waits with no time limit until the service reports Stopped.
            service.WaitForStatus(ServiceControllerStatus.Stopped);
        }

        //IISを起動
        public static void IisStart()
        {
            ServiceController service = GetServiceController("W3SVC");
            service.Start();
            // 起動に失敗して停止に戻った場合も待ち続けないよう、30秒で打ち切る（TimeoutException）
            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
        }

        private static ServiceController GetServiceController(string name)
        {
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                // For W3SVC the installed name is upper-cased before the comparison, so any casing
                // of it matches. Other names must match exactly.
                if (name == "W3SVC")
                {
                    if (sc.ServiceName.ToUpper() == name)
                    {
                        return sc;
                    }
                }
                else
                {
                    if (sc.ServiceName == name)
                    {
                        return sc;
                    }
                }
            }
            // Reaching this point means no installed service has the name.
            throw new InvalidOperationException("サービス " + name + " は存在しません。");
        }

        //アプリケーションプールの起動状態を確認
        public static bool IsApplicationStop(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                // The pool name comes from GetApplicationPoolName, which opens its own
                // ServerManager. An empty name means an argument was empty or no application
                // matched.
                string poolName = GetApplicationPoolName(siteName, applicationPath);

                if (!string.IsNullOrEmpty(poolName))
                {
                    // Only the Stopped state counts; pools that are starting or stopping return
                    // false.
                    if (mgr.ApplicationPools[poolName].State == Microsoft.Web.Administration.ObjectState.Stopped)
                    {
                        return true;
                    }
                }
                else
                {
                    // Without a pool name, a stopped IIS service still makes the application count
                    // as stopped. Otherwise the missing pool name is an error.
                    if (IsIisStop())
                    {
                        return true;
                    }
                    else
                    {
                        throw new InvalidOperationException(siteName + " のアプリケーションプール名が取得できません。");
                    }
                }

                return false;
            }
        }

        //アプリケーションプールを停止
        public static void ApplicationStop(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                string poolName = GetApplicationPoolName(siteName, applicationPath);
                // An empty pool name is an error here, unlike in IsApplicationStop, which can fall
                // back on the IIS service state.
                if (!string.IsNullOrEmpty(poolName))
                {
                    // Stopping the pool stops every application assigned to it, not only the one
                    // named.
                    mgr.ApplicationPools[poolName].Stop();
                    mgr.CommitChanges();
                }
                else
                {
                    throw new InvalidOperationException(siteName + " のアプリケーションプール名が取得できません。");
                }
            }
        }

        //アプリケーションプールを起動
        public static void ApplicationStart(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                string poolName = GetApplicationPoolName(siteName, applicationPath);
                if (!string.IsNullOrEmpty(poolName))
                {
                    // Starting the pool also serves every other application assigned to it.
                    mgr.ApplicationPools[poolName].Start();
                    mgr.CommitChanges();
                }
                else
                {
                    throw new InvalidOperationException(siteName + " のアプリケーションプール名が取得できません。");
                }
            }
        }

        public static void ChangeApplicationPoolRuntimeVersion4(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                string poolName = GetApplicationPoolName(siteName, applicationPath);
                ApplicationPool appPool = mgr.ApplicationPools[poolName];
                // An empty or unknown pool name gives no pool.
                if (appPool == null)
                {
                    throw new InvalidOperationException(siteName + " のアプリケーションプール名が取得できません。");
                }

                // Only a pool on v2.0 is raised to v4.0. Any other value, including an empty one,
                // stays unchanged.
                if (appPool.ManagedRuntimeVersion == "v2.0")
                {
                    appPool.ManagedRuntimeVersion = "v4.0";
                }
                mgr.CommitChanges();
            }
        }

        private static string GetApplicationPoolName(string siteName, string applicationPath)
        {
            using (ServerManager mgr = new ServerManager())
            {
                int index = 0;
                string pollName = string.Empty;

                // If either argument is empty, an empty name is returned without looking up the
                // site.
                if (string.IsNullOrEmpty(siteName) || string.IsNullOrEmpty(applicationPath))
                {
                    return pollName;
                }

                // ------ アプリケーションプール名取得 ------
                foreach (var app in mgr.Sites[siteName].Applications)
                {
                    // The application is found by its whole path, as in DeleteVirtualDirectory.
                    if (string.Equals(app.Path, "/" + applicationPath, StringComparison.OrdinalIgnoreCase))
                    {
                        pollName = app.ApplicationPoolName;
                        break;
                    }
                    index++;
                }

                // The result is an empty string when no application path matched.
                return pollName;
            }
        }

        private static string[] SeparateUrl(string url)
        {
            string tmpUrl = url.Substring(url.IndexOf("/", url.IndexOf("/", 0) + 2) + 1);

            string[] url_split = tmpUrl.Split('/');
            System.Collections.ArrayList segments = new System.Collections.ArrayList();

            for (int i = 0; i < url_split.Length; i++)
            {
                // Empty pieces from doubled or trailing slashes are dropped, so "a//b/" gives "a"
                // and "b".
                if (url_split[i] != "")
                {
                    segments.Add(url_split[i]);
                }
            }

            return (string[])segments.ToArray(typeof(string));
        }
    }
    /// <summary>
    /// Looks up, starts, stops, registers and removes Windows services by service name. Unlike the
    /// IIS helper above, names must match exactly, including case.
    /// </summary>
    public class ServiceUtility
    {
        private const string INSTALL_UTIL = "installutil.exe";

        //コンストラクタのアクセス抑止
        private ServiceUtility()
        {
        }

        /// <summary>
        /// サービスが存在していたらtrueを返す
        /// </summary>
        /// <param name="name">サービス名</param>
        /// <returns></returns>
        public static bool ServiceExists(string name)
        {
            bool result = true;

            try
            {
                // Any exception from the lookup counts as the service not existing.
                GetServiceController(name);
            }
            catch
            {
                // サービスが見つからなかった場合
                result = false;
            }

            return result;
        }

        //サービスの起動状態を確認
        public static bool IsServiceStop(string name)
        {
            ServiceController service = GetServiceController(name);
            return (service.Status == ServiceControllerStatus.Stopped);
        }

        //サービスを停止
        public static void ServiceStop(string name)
        {

            ServiceController service = GetServiceController(name);
            service.Stop();
            // Waits with no time limit until the service reports Stopped.
            service.WaitForStatus(ServiceControllerStatus.Stopped);
        }

        //サービスを起動
        public static void ServiceStart(string name)
        {
            ServiceController service = GetServiceController(name);
            service.Start();
            // 起動に失敗して停止に戻った場合も待ち続けないよう、30秒で打ち切る（TimeoutException）
            service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
        }

        // サービス情報取得
        private static ServiceController GetServiceController(string name)
        {
            foreach (ServiceController sc in ServiceController.GetServices())
            {
                // ServiceName is compared ordinally and is case-sensitive, so "myservice" does not
                // find "MyService".
                if (sc.ServiceName == name)
                {
                    return sc;
                }
            }
            throw new InvalidOperationException("サービス " + name + " は存在しません。");
        }

        //サービスを登録
        public static void RegisterWinService(string path)
        {
            Process proc = new Process();
            // installutil is taken from the directory of the running .NET runtime, so the tool
            // matches the runtime this program uses.
            proc.StartInfo.FileName = Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), INSTALL_UTIL);
            // Mono's installutil takes an argument starting with '/' for a switch, so the assembly is named from its folder.
            proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(path);
            proc.StartInfo.Arguments = "\"" + Path.GetFileName(path) + "\"";
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;

            proc.Start();
            // Waits with no time limit for installutil to finish. The exit code is read before
            // Close, because Close frees the process object.
            proc.WaitForExit();
            // installutil の終了コードが 0 以外なら登録に失敗している
            int exitCode = proc.ExitCode;
            proc.Close();
            if (exitCode != 0)
            {
                throw new InvalidOperationException("サービス " + path + " を登録できません。");
            }
        }

        //サービスを削除
        public static void DeleteWinService(string name)
        {
            // The installed path is needed because installutil removes a service through its
            // assembly file, not through its service name.
            string path = PRIDARO.NX.Management.Tools.Registry.ServerRegistry.GetWinServicePath(name);

            Process proc = new Process();
            proc.StartInfo.FileName = Path.Combine(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory(), INSTALL_UTIL);
            // The /u switch, given before the path as Mono's installutil needs it, uninstalls the service at the path stored for it in the registry.
            proc.StartInfo.Arguments = "/u \"" + path + "\"";
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = false;

            proc.Start();
            proc.WaitForExit();
            // installutil の終了コードが 0 以外なら削除に失敗している
            int exitCode = proc.ExitCode;
            proc.Close();
            if (exitCode != 0)
            {
                throw new InvalidOperationException("サービス " + name + " を削除できません。");
            }
        }
    }
}
