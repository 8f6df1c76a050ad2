/*
 * Holds one user's identity fields and a set of named authority items kept in a clsStorage
 * instance. Each item is accessed in two steps on the shared mStor: first an AuthItem node is
 * selected by name, then its "value" attribute is read or written. The whole item set can be
 * replaced from XML text, exported as XML text, or reset to empty. The identity properties are
 * plain values with no link to the stored items.
 */
using System.Security.Cryptography;

namespace quadaDex
{
    public class clsAuthority
    {
        /// <summary>
        /// Created in the constructor and shared by all authority methods; the node selected by one
        /// call is the one the following attribute call acts on.
        /// </summary>
        clsStorage mStor;

        string m_username;
        string m_userid;
        string m_password;
        string m_AuthId;
        string m_UserDes;
        int m_AdminAuth;
        int m_SuperAdmin;

        public string UserName
        {
            get { return m_username; }
            set { m_username = value; }
        }
        public string UserId
        {
            get { return m_userid; }
            set { m_userid = value; }
        }
        public string PassWord
        {
            get { return m_password; }
            set { m_password = value; }
        }
        public string AuthId
        {
            get { return m_AuthId; }
            set { m_AuthId = value; }
        }
        public string UserDes
        {
            get { return m_UserDes; }
            set { m_UserDes = value; }
        }
        public int AdminAuth
        {
            get { return m_AdminAuth; }
            set { m_AdminAuth = value; }
        }

        public int SuperAdmin
        {
            get { return m_SuperAdmin; }
            set { m_SuperAdmin = value; }
        }
        public int SetAuthority(string name, string value)
        {
            // Unlike the getters, this selects with SelectNode2 before writing the value
            // attribute.
            mStor.SelectNode2("AuthItem", name);
            return mStor.SetAttrValue("value", value);
        }
        public string GetAuthority(string name, string defValue)
        {
            mStor.SelectNode("AuthItem", name);
            return mStor.GetAttrValue("value", defValue);
        }
        public string GetAuthority(string name)
        {
            mStor.SelectNode("AuthItem", name);
            return mStor.GetAttrValue("value");
        }
        public int PutAuthorityText(string XMLText)
        {
            return mStor.LoadFromXMLText(XMLText);
        }
        public string GetAuthorityText()
        {
            return mStor.GetXMLText();
        }
        public int ClearAuthority()
        {
            return mStor.LoadEmptyXMLText();
        }

        public clsAuthority()
        {
            mStor = new clsStorage();
            // Strings start as empty rather than null; AdminAuth and SuperAdmin keep the int
            // default of 0.
            m_username = ""; m_userid = ""; m_password = "";
            m_AuthId = ""; m_UserDes = "";
        }

    }
}
