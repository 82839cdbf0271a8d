/*
 * Defines the contracts for saved log-on accounts: connection kinds, the settings of one account,
 * a result type that pairs success with a value, and the account store with its factory.
 * UserConnectConfig takes every value once in its constructor and exposes it only through getters,
 * so changing a setting means building a new instance. Callers get a store from
 * IUserAccountFactory and pass an account's data into it through update. ClLoadAllSettings takes a
 * BackgroundWorker and its DoWorkEventArgs, so its signature fits a worker's DoWork handler.
 */
using System;
using System.ComponentModel;

namespace Aurelia.Interface
{
    /// <summary>
    /// The kind of connection an account logs on with. info.ini stores the name, so the names
    /// must stay as they are.
    /// </summary>
    public enum ConnectType
    {
        /// <summary>
        /// Being first, MC has the value 0, which is also the default of any ConnectType field that
        /// was never set.
        /// </summary>
        MC,
        AURELIA,
        SURGE
    }

    /// <summary>
    /// The saved settings of one account.
    /// </summary>
    public class UserConnectConfig
    {
        private string m_password;
        private string m_iconPath;
        private bool m_isRemeberPassword;
        private bool m_isAutoLogon;
        private bool m_isConnect;
        private ConnectType m_connectType;

        /// <summary>
        /// Every value is stored as given, with no checks, so a null password or icon path stays
        /// null.
        /// </summary>
        public UserConnectConfig(string password, string iconPath, bool isRemeberPassword,
            bool isAutoLogon, bool isConnect, ConnectType connectType)
        {
            m_password = password;
            m_iconPath = iconPath;
            m_isRemeberPassword = isRemeberPassword;
            m_isAutoLogon = isAutoLogon;
            m_isConnect = isConnect;
            m_connectType = connectType;
        }

        public string Password
        {
            get
            {
                return m_password;
            }
        }

        public string IconPath
        {
            get
            {
                return m_iconPath;
            }
        }

        public bool IsRemeberPassword
        {
            get
            {
                return m_isRemeberPassword;
            }
        }

        public bool IsAutoLogon
        {
            get
            {
                return m_isAutoLogon;
            }
        }

        public bool IsConnect
        {
            get
            {
                return m_isConnect;
            }
        }

        public ConnectType ConnectType
        {
            get
            {
                return m_connectType;
            }
        }
    }

    /// <summary>
    /// Whether an operation succeeded, with a value that goes with the answer.
    /// </summary>
    public class BooleanArgs<T>
    {
        private bool m_result;
        /// <summary>
        /// Message can hold any T; ClLoadAllSettings returns it as a String.
        /// </summary>
        private T m_message;

        public BooleanArgs(bool result, T message)
        {
            m_result = result;
            m_message = message;
        }

        public bool Result
        {
            get
            {
                return m_result;
            }
        }

        public T Message
        {
            get
            {
                return m_message;
            }
        }
    }

    /// <summary>
    /// The store of saved log-on accounts, most recently used first.
    /// </summary>
    public interface IUserAccount
    {
        /// <summary>
        /// update takes every field of UserConnectConfig plus the account name, which the config
        /// itself does not hold.
        /// </summary>
        void update(string account, string passWord, string iconPath,
            bool isRememberPassword, bool isAutoLogon, bool isConnect, ConnectType type);

        BooleanArgs<String> ClLoadAllSettings(BackgroundWorker worker, DoWorkEventArgs e);

        void DcAutoLogon();

        UserConnectConfig DcGetSetting(string userName);

        string[] DcLoadAllAccounts();

        void DcRemoveAccount(string userName);

        void DcSaveSettings();
    }

    /// <summary>
    /// Lets callers get an IUserAccount without naming the class that implements it.
    /// </summary>
    public interface IUserAccountFactory
    {
        IUserAccount CreateUserAccountBehave();
    }
}
