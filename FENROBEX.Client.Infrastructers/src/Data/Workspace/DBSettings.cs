/*
 * XML-serialisable database connection settings in which the password is stored only in encrypted
 * form. The Password property is excluded from XML and converts to and from EncryptedPassword
 * through the TripleDES helpers on every access. The Empty factory marks an instance with an
 * IsEmpty flag that is not serialised. Clone copies the persisted fields.
 */
using System;
using FENROBEX.Security;
using System.Xml.Serialization;

namespace FENROBEX.Client.Infrastructers.Data.Workspace
{
    [Serializable]
    [XmlType]
    public class  DBSettings 
    {
        [XmlAttribute]
        public string DBType 
        { 
            get; 
            set; 
        }

        [XmlAttribute]
        public string EncryptedPassword
        {
            get;
            set;
        }

        [XmlIgnore]
        public string Password 
        {
            get
            {
                // A null or empty stored value reads back as an empty string without calling
                // decryption, so each read of a set password runs a decrypt.
                if (string.IsNullOrEmpty(this.EncryptedPassword))
                    return string.Empty;

                return Encryption.DecryptWithTripleDES(this.EncryptedPassword);
            }

            set
            {
                // Assigning null or empty stores an empty string instead of encrypting it.
                if (string.IsNullOrEmpty(value))
                {
                    this.EncryptedPassword = string.Empty;
                    return;
                }
                
                this.EncryptedPassword = Encryption.EncryptWithTripleDES(value);
            }
        }

        [XmlAttribute]
        public string ServerDBURL 
        { 
            get; 
            set; 
        }
        
        [XmlAttribute]
        public bool UseWindowsAuth 
        { 
            get; 
            set; 
        }
        
        [XmlAttribute]
        public string UserName 
        { 
            get; 
            set; 
        }

        [XmlIgnore]
        public bool IsEmpty { get; private set; }

        public static DBSettings Empty
        {
            get
            {
                var dbSettings = new DBSettings();
                dbSettings.IsEmpty = true;
                return dbSettings;
            }
        }

        /// <summary>
        /// Copies the encrypted text directly, which avoids a decrypt and re-encrypt round trip.
        /// IsEmpty is not copied, so a clone of Empty reports false.
        /// </summary>
        public DBSettings Clone()
        {
            var dbSettings = new DBSettings();
            dbSettings.DBType = this.DBType;
            dbSettings.ServerDBURL = this.ServerDBURL;
            dbSettings.EncryptedPassword = this.EncryptedPassword;
            dbSettings.UserName = this.UserName;
            dbSettings.UseWindowsAuth = this.UseWindowsAuth;
            return dbSettings;
        }
    }
}
