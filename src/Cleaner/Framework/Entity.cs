/*
 * Holds one user's account record: the credentials, the security questions and answers, and the
 * per-user options for protecting, encrypting and displaying files. Each property is backed by a
 * field with a default, and the XmlRoot and XmlElement attributes fix the element names the XML
 * serializer reads and writes. Save hands the whole object to the configuration service.
 * CleanerFile reads UserName and Password from the owner's entity to build its encryption key, so
 * changing either changes the key built for that owner's files.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Data.OleDb;

namespace Cleaner.Framework
{
    /// <summary>
    /// The root element name is "Entity"; properties without XmlElement are written under their own
    /// property names.
    /// </summary>
    [XmlRoot("Entity")]
    public class Entity
    {
        /// <summary>
        /// Together with _password, forms the key that CleanerFile builds for files owned by this
        /// user.
        /// </summary>
        private string _userName = "";
        private string _password = "";
        private string _firstName = "";
        private string _lastName = "";
        private bool _loggedIn = false;
        /// <summary>
        /// Both timestamps default to the moment the object is built and are replaced by stored
        /// values on load.
        /// </summary>
        private DateTime _lastActionTime = DateTime.Now;
        private DateTime _addDate = DateTime.Now;
        
        /// <summary>
        /// Each new instance gets a fresh id; a loaded record overwrites it with its stored "Id".
        /// </summary>
        private Guid _id = Guid.NewGuid();
        /// <summary>
        /// The default hotkey value is "L".
        /// </summary>
        private string _hotkey = "L";
        private string _secQuestion1 = "";
        private string _secQuestion2 = "";
        private string _secAnswer1 = "";
        private string _secAnswer2 = "";
        //Setting a max size for the Encrypted files being got and placed on desktop
        private int _setEncryptOptionMax = 500;
        private bool _remindedOfExtraEncryptTime = false;
        private bool _setEncryptFolderOption = false;
        private bool _encryptFilesByDefaultOption = false;
        private bool _largeIcons = false;
        private bool _setEncryptOption = false;
        /// <summary>
        /// Starts as an empty list, so readers of SetEncryptFolderLocations get a list and not null
        /// unless a caller assigns null.
        /// </summary>
        private List<string> _setEncryptFolderLocations = new List<string>();
        /// <summary>
        /// New users start with protection, the Hidden attribute and name encryption turned on, and
        /// content encryption turned off.
        /// </summary>
        private bool _defaultProtectFiles = true;
        private bool _setHiddenAttributeForFileByDefaultOption = true;
        private bool _encryptFileNamesOption = true;
        //Column Selector
        private bool _columnFileType = true;
        private bool _columnFileSize = true;
        private bool _columnStatus = true;
        private bool _columnFullFileName = true;
        /// <summary>
        /// The folder-name, add-date and owner columns start hidden, while the other columns start
        /// shown.
        /// </summary>
        private bool _columnFolderName = false;
        private bool _columnAddDate = false;
        private bool _columnOwnerName = false;
        private bool _columnCategory = true;


		#region FILE OPTIONS
		/// <summary>
		/// Without XmlElement, this is serialized as "DefaultProtectNewFiles" even though its field
		/// is named _defaultProtectFiles.
		/// </summary>
		public bool DefaultProtectNewFiles
        {
            get
            {
                return _defaultProtectFiles;
            }
            set
            {
                _defaultProtectFiles = value;
            }
        }

        /// <summary>
        /// A per-user default; CleanerFile keeps its own SetHiddenFileAttributeWhenHidden flag,
        /// which is what hiding checks.
        /// </summary>
        public bool SetHiddenAttributeForFileByDefaultOption
        {
            get
            {
                return _setHiddenAttributeForFileByDefaultOption;
            }
            set
            {
                _setHiddenAttributeForFileByDefaultOption = value;
            }
        }

        /// <summary>
        /// Defaults to false, so new users' files are not encrypted unless this is turned on.
        /// </summary>
        public bool EncryptFilesByDefaultOption
        {
            get
            {
                return _encryptFilesByDefaultOption;
            }
            set
            {
                _encryptFilesByDefaultOption = value;
            }
        }

        /// <summary>
        /// Defaults to true; CleanerFile's own EncryptFileName flag is what its ID-based rename
        /// checks.
        /// </summary>
        public bool EncryptFileNamesOption
        {
            get
            {
                return _encryptFileNamesOption;
            }
            set
            {
                _encryptFileNamesOption = value;
            }
        }
		#endregion
		#region DISPLAY OPTIONS
		
		/// <summary>
		/// The property and element names differ: the XML stores this as "LargeIcons".
		/// </summary>
		[XmlElement("LargeIcons")]
        public bool IconsLarge
        {
            get
            {
                return _largeIcons;
            }
            set
            {
                _largeIcons = value;
            }
        }
        #endregion
        #region HIDE ENCRYPT OPTIONS

        /// <summary>
        /// Stored as "SetEncryptFolderOption", which differs from the property name.
        /// </summary>
        [XmlElement("SetEncryptFolderOption")]
        public bool EncryptFolderOption
        {
            get
            {
                return _setEncryptFolderOption;
            }
            set
            {
                _setEncryptFolderOption = value;
            }
        }

        /// <summary>
        /// XmlElement on a list writes each path as its own "SetEncryptFolderLocations" element
        /// with no wrapper element, and reads them back the same way.
        /// </summary>
        [XmlElement("SetEncryptFolderLocations")]
        public List<string> SetEncryptFolderLocations
        {
            get
            {
                return _setEncryptFolderLocations;
            }
            set
            {
                _setEncryptFolderLocations = value;
            }
        }

        /// <summary>
        /// Stored under its own name, "SetEncryptOption".
        /// </summary>
        [XmlElement("SetEncryptOption")]
        public bool SetEncryptOption
        {
            get
            {
                return _setEncryptOption;
            }
            set
            {
                _setEncryptOption = value;
            }
        }

        //Setting a max size for the Encrypted files being got and placed on desktop
        [XmlElement("SetEncyptOptionMax")]
        public int SetEncryptOptionMax
        {
            // Backed by _setEncryptOptionMax; renaming the XmlElement would stop stored values
            // under "SetEncyptOptionMax" from loading.
            get
            {
                return _setEncryptOptionMax;
            }
            set
            {
                _setEncryptOptionMax = value;
            }
        }
        #endregion

        #region Security Questions/Answers
        /// <summary>
        /// The questions are stored as "SecQues1" and "SecQues2", and the answers below as
        /// "SecAnswer1" and "SecAnswer2".
        /// </summary>
        [XmlElement("SecQues1")]
        public string SecurityQuestion1
        {
            get
            {
                return _secQuestion1;
            }
            set
            {
                _secQuestion1 = value;
            }
        }
        [XmlElement("SecQues2")]
        public string SecurityQuestion2
        {
            get
            {
                return _secQuestion2;
            }
            set
            {
                _secQuestion2 = value;
            }
        }
        [XmlElement("SecAnswer1")]
        public string SecurityAnswer1
        {
            get
            {
                return _secAnswer1;
            }
            set
            {
                _secAnswer1 = value;
            }
        }
        [XmlElement("SecAnswer2")]
        public string SecurityAnswer2
        {
            get
            {
                return _secAnswer2;
            }
            set
            {
                _secAnswer2 = value;
            }
        }
        #endregion

        #region Nag Messages
        /// <summary>
        /// A flag that is false until set, stored so it survives reloads of the record.
        /// </summary>
        [XmlElement("RemindedOfExtraEncryptTime")]
        public bool RemindedOfExtraEncryptTime
        {
            get
            {
                return _remindedOfExtraEncryptTime;
            }
            set
            {
                _remindedOfExtraEncryptTime = value;
            }
        }
        #endregion Nag Messages
        #region Welcome Screen Options
        /// <summary>
        /// Stored as "HotKey" and defaults to "L".
        /// </summary>
        [XmlElement("HotKey")]
        public string HotKey
        {
            get
            {
                return _hotkey;
            }
            set
            {
                _hotkey = value;
            }
        }
        #endregion
        /// <summary>
        /// Serialized as "Id", unlike CleanerFile, whose id element is "ID".
        /// </summary>
        [XmlElement("Id")]
        public Guid ID
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        /// <summary>
        /// Also used by CleanerFile as the name passed to ReadEntity when it builds a file's key.
        /// </summary>
        [XmlElement("UserName")]
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
            }
        }
        /// <summary>
        /// Stored as given; CleanerFile puts this value first when it joins it with UserName.
        /// </summary>
        [XmlElement("Password")]
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                _password = value;
            }
        }
        [XmlElement("FirstName")]
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                _firstName = value;
            }
        }
        [XmlElement("LastName")]
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                _lastName = value;
            }
        }     
        /// <summary>
        /// Stored with the record, so a reload brings back the last saved value.
        /// </summary>
        [XmlElement("LoggedIn")]
        public bool LoggedIn
        {
            get
            {
                return _loggedIn;
            }
            set
            {
                _loggedIn = value;
            }
        }      
        /// <summary>
        /// Defaults to construction time until a stored value or a caller replaces it.
        /// </summary>
        [XmlElement("LastActionTime")]
        public DateTime LastActionTime
        {
            get
            {
                return _lastActionTime;
            }
            set
            {
                _lastActionTime = value;
            }
        }      
        [XmlElement("AddDate")]
        public DateTime AddDate
        {
            get
            {
                return _addDate;
            }
            set
            {
                _addDate = value;
            }
        }
        /// <summary>
        /// Only this column flag has an explicit XmlElement; the other column flags below use their
        /// property names.
        /// </summary>
        [XmlElement("ColumnFileType")]
        public bool ColumnFileType
        {
            get
            {
                return _columnFileType;
            }
            set
            {
                _columnFileType = value;
            }
        }

        /// <summary>
        /// Defaults to shown.
        /// </summary>
        public bool ColumnFileSize
        {
            get
            {
                return _columnFileSize;
            }
            set
            {
                _columnFileSize = value;
            }
        }
        public bool ColumnStatus
        {
            get
            {
                return _columnStatus;
            }
            set
            {
                _columnStatus = value;
            }
        }

        public bool ColumnFullFileName
        {
            get
            {
                return _columnFullFileName;
            }
            set
            {
                _columnFullFileName = value;
            }
        }

        /// <summary>
        /// Defaults to hidden, as do the add-date and owner columns.
        /// </summary>
        public bool ColumnFolderName
        {
            get
            {
                return _columnFolderName;
            }
            set
            {
                _columnFolderName = value;
            }
        }

        public bool ColumnAddDate
        {
            get
            {
                return _columnAddDate;
            }
            set
            {
                _columnAddDate = value;
            }
        }
        public bool ColumnOwnerName
        {
            get
            {
                return _columnOwnerName;
            }
            set
            {
                _columnOwnerName = value;
            }
        }


        /// <summary>
        /// Defaults to shown.
        /// </summary>
        public bool ColumnCategory
        {
            get
            {
                return _columnCategory;
            }
            set
            {
                _columnCategory = value;
            }
        }

        /// <summary>
        /// Nothing is persisted until this is called; every property setter only changes memory.
        /// </summary>
        public void Save()
        {
            ConfigService.Instance.UpdateEntity(this);
        }
    }
}
