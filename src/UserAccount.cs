/*
 * Keeps per-account login settings (password, icon path, three flags and a connection type) in two
 * collections: a name list that fixes the order, and a dictionary from name to settings. Both are
 * read from and written to a plain-text info.ini in the working directory as blocks of "%Marker"
 * lines, with the password passed through Cryptography on the way in and out. update and
 * DcRemoveAccount change memory only, so nothing reaches the file until DcSaveSettings runs. Load
 * and ClLoadAllSettings rebuild the collections in file order, and DcSaveSettings writes them in
 * list order, so the account that update moves to the front is saved first. Main loads the file,
 * prints it and saves it back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SystemCore.XML.Operation;
using Aurelia.Interface;

namespace UserAccount
{
    public class UserAccountFactory : IUserAccountFactory
    {
        /// <summary>
        /// Each call returns a new instance with empty collections; nothing is read from disk until
        /// Load or ClLoadAllSettings is called.
        /// </summary>
        public IUserAccount CreateUserAccountBehave()
        {
            return new UserAccount();
        }
    }

    public class UserAccount : IUserAccount
    {
        public const string DEFAULTICONPATH = "Resources/Icon/ControlIcon/icon1.ico";
        /// <summary>
        /// Every name in this list must also be a key in m_userMapping, because DcSaveSettings
        /// looks each listed name up with the indexer and throws if one is missing.
        /// </summary>
        private List<String> m_userName = new List<string>();
        private Dictionary<String, UserConnectConfig> m_userMapping = new Dictionary<string, UserConnectConfig>();

        /// <summary>
        /// The setter swaps in the caller's list as it is, so keeping it in step with Usermapping
        /// is up to the caller.
        /// </summary>
        public List<String> UserName
        {
           get
            {
                return m_userName;
            }
            set
            {
                m_userName = value;
            }
        }

        public Dictionary<String, UserConnectConfig> Usermapping
        {
            get
            {
                return m_userMapping;
            }
            set
            {
                m_userMapping = value;
            }
        }

        /// <summary>
        /// Adds or replaces the account's settings in memory and then moves the account to index 0,
        /// so it is listed and saved first.
        /// </summary>
        public void update(string account, string passWord, string iconPath,
            bool isRememberPassword, bool isAutoLogon, bool isConnect, ConnectType type)
        {
            UserConnectConfig tmpUserConfig =
                new UserConnectConfig(passWord, iconPath,isRememberPassword,isAutoLogon,isConnect,type);

            if (m_userName.Contains(account))
            {
                m_userMapping[account] = tmpUserConfig;
            }
            else
            {
                m_userName.Add(account);
                m_userMapping.Add(account, tmpUserConfig);
            }

            // Swaps rather than rotates. For example, names [a, b, c] with account c match at i =
            // 2, giving [c, b, a]. An account already at index 0 is written back onto itself, and
            // once the swap is done no later index can match again.
            for (int i = 0; i < m_userName.Count; ++i)
            {
                if (m_userName[i] == account)
                {
                    m_userName[i] = m_userName[0];
                    m_userName[0] = account;
                }
            }
        }

        /// <summary>
        /// Adds the file's records to whatever is already in memory without clearing the
        /// collections first. Any exception, including a missing file, a bad boolean or a duplicate
        /// name, is swallowed, and the records read before it stay loaded.
        /// </summary>
        public void Load()
        {
            try
            {
                String line;
                using StreamReader file = new StreamReader("./info.ini");
                // This outer read takes the line that opens a record, normally "%Begin", and
                // discards it without checking it. The inner loop then reads marker/value pairs up
                // to "%End" or the end of the file.
                while ((line = file.ReadLine()) != null)
                {
                    string password = null;
                    string account = null;
                    string iconPath = null;
                    bool isRemeberPassword = false;
                    bool isAutoLogon = false;
                    bool isConnect = false;
                    // Fields missing from a record keep these defaults. A record without
                    // "%Account" has a null name, which the mapping refuses, and the load ends there.
                    ConnectType connectType = ConnectType.AURELIA;
                    // A marker this chain doesn't know is skipped on its own, so the line after it
                    // is then read as a marker.
                    while ((line = file.ReadLine()) != null && line != "%End")
                    {
                        if (line == "%Account")
                        {
                            account = file.ReadLine();
                        }
                        else if (line == "%Password")
                        {
                            password = Cryptography.Decrypt(file.ReadLine()); //decrypt
                        }
                        else if (line == "%iconPath")
                        {
                            iconPath = file.ReadLine();
                        }
                        else if (line == "%isRememberPassword")
                        {
                            // Boolean.Parse accepts the "True"/"False" text that DcSaveSettings
                            // writes, ignoring case and surrounding spaces. Any other text throws,
                            // and the catch below ends the load.
                            isRemeberPassword = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%isAutoLogon")
                        {
                            isAutoLogon = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%isConnect")
                        {
                            isConnect = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%type")
                        {
                            // A value that matches none of the three names leaves connectType at
                            // its default, AURELIA.
                            line = file.ReadLine();
                            if (line == ConnectType.MC.ToString())
                            {
                                connectType = ConnectType.MC;
                            }
                            else if (line == ConnectType.AURELIA.ToString())
                            {
                                connectType = ConnectType.AURELIA;
                            }
                            else if (line == ConnectType.SURGE.ToString())
                            {
                                connectType = ConnectType.SURGE;
                            }
                        }
                    }
                    // A name already in the file or already in memory makes Dictionary.Add throw.
                    // The catch then drops that record and the rest of the file, and the reader is
                    // closed on the way out.
                    UserConnectConfig userCon =
                        new UserConnectConfig(password, iconPath, isRemeberPassword, isAutoLogon, isConnect, connectType);
                    m_userMapping.Add(account, userCon);
                    m_userName.Add(account);
                }
                file.Close();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Unlike Load, this replaces both collections with new empty ones before reading, so only
        /// the file's records remain. It reports success or failure through BooleanArgs instead of
        /// swallowing the error silently. If it fails, the records read before the failure stay
        /// loaded.
        /// </summary>
        public BooleanArgs<String> ClLoadAllSettings(BackgroundWorker worker, DoWorkEventArgs e)
        {
            m_userName = new List<string>();
            m_userMapping = new Dictionary<string, UserConnectConfig>();

            try
            {
                String line;
                using StreamReader file = new StreamReader("info.ini");
                // The same record format and parsing as Load. Changes to the format have to be
                // made in both methods and in DcSaveSettings.
                while ((line = file.ReadLine()) != null)
                {
                    string password = null;
                    string account = null;
                    string iconPath = null;
                    bool isRemeberPassword = false;
                    bool isAutoLogon = false;
                    bool isConnect = false;
                    ConnectType connectType = ConnectType.AURELIA;
                    while ((line = file.ReadLine()) != null && line != "%End")
                    {
                        if (line == "%Account")
                        {
                            account = file.ReadLine();
                        }
                        else if (line == "%Password")
                        {
                            password = Cryptography.Decrypt(file.ReadLine()); //decrypt
                        }
                        else if (line == "%iconPath")
                        {
                            iconPath = file.ReadLine();
                        }
                        else if (line == "%isRememberPassword")
                        {
                            isRemeberPassword = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%isAutoLogon")
                        {
                            isAutoLogon = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%isConnect")
                        {
                            isConnect = Boolean.Parse(file.ReadLine());
                        }
                        else if (line == "%type")
                        {
                            line = file.ReadLine();
                            if (line == ConnectType.MC.ToString())
                            {
                                connectType = ConnectType.MC;
                            }
                            else if (line == ConnectType.AURELIA.ToString())
                            {
                                connectType = ConnectType.AURELIA;
                            }
                            else if (line == ConnectType.SURGE.ToString())
                            {
                                connectType = ConnectType.SURGE;
                            }
                        }
                    }
                    UserConnectConfig userCon =
                        new UserConnectConfig(password, iconPath, isRemeberPassword, isAutoLogon, isConnect, connectType);
                    // The dictionary is filled before the list, so a duplicate name throws before
                    // it can be added to the list a second time. This keeps the two collections in
                    // step.
                    m_userMapping.Add(account, userCon);
                    m_userName.Add(account);
                }
                file.Close();

                return new BooleanArgs<string>(true, "All OK!");
            }
            catch (Exception)
            {
                return new BooleanArgs<string>(false, "something bad happened!");
            }
        }

        public void DcAutoLogon()
        {
        }

        /// <summary>
        /// Throws KeyNotFoundException when the name has no settings; DcLoadAllAccounts gives the
        /// names that are safe to pass.
        /// </summary>
        public UserConnectConfig DcGetSetting(string userName)
        {
            return m_userMapping[userName];
        }

        /// <summary>
        /// Returns a copy in saved order, with the most recently updated account first, so callers
        /// can't change the internal list through it.
        /// </summary>
        public string[] DcLoadAllAccounts()
        {
            return m_userName.ToArray();
        }

        /// <summary>
        /// Removing a name that is absent does nothing in either collection.
        /// </summary>
        public void DcRemoveAccount(string userName)
        {
            m_userName.Remove(userName);
            m_userMapping.Remove(userName);
        }

        /// <summary>
        /// Overwrites info.ini with one block per listed name, in list order. Each block starts
        /// with the "%Begin" line that the loaders skip. A null icon path is written as an empty
        /// line, so it loads back as "" rather than null.
        /// </summary>
        public void DcSaveSettings()
        {
            using StreamWriter file = new StreamWriter("info.ini");
            foreach (String account in m_userName)
            {
                file.WriteLine("%Begin");
                file.WriteLine("%Account");
                // Throws KeyNotFoundException if a listed name has no mapping entry, leaving the
                // file cut off after the blocks already written.
                UserConnectConfig userCon = m_userMapping[account];
                file.WriteLine(account);
                file.WriteLine("%Password");
                file.WriteLine(Cryptography.Encrypt(userCon.Password));
                file.WriteLine("%iconPath");
                file.WriteLine(userCon.IconPath);
                file.WriteLine("%isRememberPassword");
                // WriteLine(bool) writes "True" or "False", the same text the ToString calls below
                // produce and Boolean.Parse reads back.
                file.WriteLine(userCon.IsRemeberPassword);
                file.WriteLine("%isAutoLogon");
                file.WriteLine(userCon.IsAutoLogon.ToString());
                file.WriteLine("%isConnect");
                file.WriteLine(userCon.IsConnect.ToString());
                file.WriteLine("%type");
                file.WriteLine(userCon.ConnectType.ToString());
                file.WriteLine("%End");
            }
            file.Close();
        }

        /// <summary>
        /// Creating the writer creates aa.ini, or empties it if it exists, and it is closed again
        /// at once without anything being written.
        /// </summary>
        public void test()
        {
            using StreamWriter file = new StreamWriter("aa.ini");
        }

        /// <summary>
        /// A round trip: loads info.ini, prints every field of each entry twice in dictionary
        /// order, with passwords in plain text, and then rewrites the file from memory in list
        /// order.
        /// </summary>
        public static void Main(string[] arg)
        {
            UserAccount account = new UserAccount();
            account.Load();
            foreach (KeyValuePair<String, UserConnectConfig> userSetting in account.Usermapping)
            {
                Console.WriteLine("name: " + userSetting.Key);
                Console.WriteLine("password: " + account.m_userMapping[userSetting.Key].Password);
                Console.WriteLine("IconPath: " + account.m_userMapping[userSetting.Key].IconPath);
                Console.WriteLine("IsAutoLogon: " + account.m_userMapping[userSetting.Key].IsAutoLogon);
                Console.WriteLine("IsConnect: " + account.m_userMapping[userSetting.Key].IsConnect);
                Console.WriteLine("IsRemeberPassword: " + account.m_userMapping[userSetting.Key].IsRemeberPassword);
                Console.WriteLine("ConnectType: " + account.m_userMapping[userSetting.Key].ConnectType);
                Console.WriteLine();
            }
            foreach (KeyValuePair<String, UserConnectConfig> userSetting in account.Usermapping)
            {
                Console.WriteLine("name: " + userSetting.Key);
                Console.WriteLine("password: " + account.m_userMapping[userSetting.Key].Password);
                Console.WriteLine("IconPath: " + account.m_userMapping[userSetting.Key].IconPath);
                Console.WriteLine("IsAutoLogon: " + account.m_userMapping[userSetting.Key].IsAutoLogon);
                Console.WriteLine("IsConnect: " + account.m_userMapping[userSetting.Key].IsConnect);
                Console.WriteLine("IsRemeberPassword: " + account.m_userMapping[userSetting.Key].IsRemeberPassword);
                Console.WriteLine("ConnectType: " + account.m_userMapping[userSetting.Key].ConnectType);
                Console.WriteLine();
            }
            account.DcSaveSettings();
        }
    }
}
