/*
 * Tracks one protected file: its original full path and the name it has on disk now, its hidden,
 * encrypted and renamed state, and the attributes to restore. Hiding runs four steps in order:
 * replace the name with the file's ID, encrypt the contents, swap the extension, then set the
 * Hidden attribute; each step checks its own flags, so repeating one does nothing. Unhiding
 * decrypts, restores the attributes and moves the file back to FileName. Every path on disk is
 * built as FilePath + CurrentFileName, so each rename must update CurrentFileName. The plain
 * methods call Save afterwards; the WithoutSaving variants let a caller persist once.
 */
using System;
using System.Xml.Serialization;
using System.Security;
using System.Security.Cryptography;
using System.IO;

namespace Cleaner.Framework
{
    /// <summary>
    /// The XmlRoot name makes each serialized record an element named "File"; members without
    /// XmlElement use their property names.
    /// </summary>
    [Serializable]
    [XmlRoot("File")]
    public class CleanerFile
    {
        #region Fields
        /// <summary>
        /// Holds the full original path, such as "C:\Pics\a.jpg", and stays "Invalid" until a
        /// caller sets it.
        /// </summary>
        protected string _fileName = "Invalid";
        /// <summary>
        /// Both dates are stamped when the object is built; deserialization overwrites them with
        /// the stored values.
        /// </summary>
        protected DateTime _addDate = DateTime.Now;
        protected DateTime _modDate = DateTime.Now;
        protected FileStatus _status = FileStatus.Visible;
        /// <summary>
        /// Each new instance gets a fresh owner id until one is assigned or loaded.
        /// </summary>
        protected Guid _ownerId = Guid.NewGuid();
        protected string _ownerUserName = "";
        protected Guid _categoryId = Guid.Empty;
        protected FileAttributes _originalAttributes = FileAttributes.Normal;
        protected FileAttributes _currentAttributes = FileAttributes.Normal;
        protected Category _category = null;
        /// <summary>
        /// Left empty so the MangledNameExtension getter fetches the configured ending on first
        /// read.
        /// </summary>
        protected string _mangledNameExtension = "";
        /// <summary>
        /// Left empty so the EncryptionKey getter builds the key from the owner's record on first
        /// read.
        /// </summary>
        protected string _encryptionKey = "";
        /// <summary>
        /// Holds the key used by the last successful encryption, so callers can see which key
        /// applies to the file on disk.
        /// </summary>
        protected string _currentEncryptionKey = "";
        protected bool _setHiddenFileAttributeWhenHidden = true;
        protected bool _encryptFileName = false;
        protected string _fileExtension = ".jpg";
        protected bool _physicalFileMissing = false;
        /// <summary>
        /// Caches the last size computed by FileSize, in thousands of bytes.
        /// </summary>
        protected long _fileSize = 0;
        protected bool _encryptFile = false;
        protected bool _currentlyEncryptedFile = false;
        /// <summary>
        /// The id also becomes the on-disk name when the file name is mangled, so it has to stay
        /// stable once a file is renamed.
        /// </summary>
        protected Guid _id = Guid.NewGuid();
        /// <summary>
        /// Empty, or equal to _fileName, means the file still has its original name on disk.
        /// </summary>
        protected string _currentFileName = "";
        protected bool _currentlyEncryptedFileName = false;
        #endregion

        #region Properties
        //the extension for any file that is mangled
        public string MangledNameExtension
        {
            get
            {
                // The configured ending is copied in once, so later changes to the configuration
                // do not affect this file.
                if (string.IsNullOrEmpty(_mangledNameExtension))
                {
                    _mangledNameExtension = ConfigService.Instance.HiddenFileNameEnding;
                }
                return _mangledNameExtension;
            }
            set
            {
                _mangledNameExtension = value;
            }
        }
        /// <summary>
        /// XmlIgnore keeps the key out of the stored XML; after a load it is rebuilt from the
        /// owner's entity the first time it is read.
        /// </summary>
        [XmlIgnore]
        public string EncryptionKey
        {
            get
            {
                if (string.IsNullOrEmpty(_encryptionKey))
                {
                    // Looks up the owner by OwnerUserName and joins Password then UserName, so
                    // user "bob" with password "pw" gives "pwbob".
                    Entity defaultUser = ConfigService.Instance.ReadEntity(this.OwnerUserName);  
                    _encryptionKey = defaultUser.Password + defaultUser.UserName;
                }
                return _encryptionKey;
            }
            set
            {
                _encryptionKey = value;
            }
        }
        /// <summary>
        /// Protected, so the XML serializer does not write it, and its value lasts only for the
        /// life of this object.
        /// </summary>
        protected string CurrentEncryptionKey
        {
            get
            {
                return _currentEncryptionKey;
            }
            set
            {
                _currentEncryptionKey = value;
            }
        }
        public string GetCurrentEncryptionKey
		{
			get
			{
                // Returns "" while the contents are not encrypted, even if a key from an earlier
                // encryption is still held.
                if (this.CurrentlyEncryptedFile)
                {
                    return _currentEncryptionKey;
                }
                else
                {
                    return "";
                }
			}
		}

        /// <summary>
        /// Read by SetHiddenFileAttributeWithoutSaving; when false, hiding leaves the file's
        /// attributes alone.
        /// </summary>
        public bool SetHiddenFileAttributeWhenHidden
        {
            get
            {
                return _setHiddenFileAttributeWhenHidden;
            }
            set
            {
                _setHiddenFileAttributeWhenHidden = value;
            }
        }
        /// <summary>
        /// Turns on the ID-based rename in ManglePhysicalNameWithoutSaving; it is a request, while
        /// CurrentlyEncryptedFileName records whether the rename happened.
        /// </summary>
        public bool EncryptFileName
        {
            get
            {
                return _encryptFileName;
            }
            set
            {
                _encryptFileName = value;
            }
        }
        //Set of legacy properties to keep things from breaking
        public bool MangleFileName
        {
            // Reads and writes the same field as EncryptFileName, so setting either one changes
            // both.
            get
            {
                return _encryptFileName;
            }
            set
            {
                _encryptFileName = value;
            }
        }
        //retrieve the last part of the filename ina more readalbe format
        public string FileExtension
        {
            get
            {
                // Uses the original FileName, not the current on-disk name, and lowercases it:
                // "C:\Pics\A.JPG" gives ".jpg".
                return Path.GetExtension(this.FileName).ToLower();
            }
        }
        /// <summary>
        /// Probes the file at its current on-disk path and reports the result as a warning value
        /// instead of throwing.
        /// </summary>
        public CleanerFileWarning PhysicalFileMissing
        {
            get
            {
                try
                {
                    // The stream is opened only to test access and is closed right away.
                    FileStream openFile = File.OpenRead(CurrentPathAndFileName);
                    openFile.Close();
                    return CleanerFileWarning.NoErrors;
                }
                catch (FileNotFoundException)
                {
                    return CleanerFileWarning.FileMissing;
                }
                catch (DirectoryNotFoundException)
                {
                    return CleanerFileWarning.FileMissing;
                }
                catch
                {
                    // Any other failure, such as a lock or a permission error, is reported as
                    // FileInUse.
                    return CleanerFileWarning.FileInUse;
                }
            }
        }
        [XmlElement("FileSize")]
        public long FileSize
        {
            get
            {
                try
                {
                    FileStream openFile = File.OpenRead(CurrentPathAndFileName);
                    long fileSizeBytes = openFile.Length;
                    openFile.Close();
                    // Integer division by 1000: 2,500 bytes gives 2, and 800 bytes gives 0, which
                    // the branch below raises to 1.
                    _fileSize = fileSizeBytes / 1000;
                    if (_fileSize > 1)
                    {
                        return _fileSize;
                    }
                    else
                    {
                        return 1;
                    }
                }
                catch (IOException)
                {
                    // FileNotFoundException derives from IOException, so a missing file also
                    // reports 1; exceptions outside IOException reach the caller.
                    return 1;
                }
            }
            set
            {
                // The stored value is replaced the next time the getter can read the file.
                _fileSize = value;
            }
        }
        /// <summary>
        /// A request flag: EncryptWithoutSaving encrypts only when this is true and
        /// CurrentlyEncryptedFile is still false.
        /// </summary>
        [XmlElement("EncryptFile")]
        public bool EncryptFile
        {
            get
            {
                return _encryptFile;
            }
            set
            {
                _encryptFile = value;
            }
        }
        /// <summary>
        /// Records the actual state of the contents; DecryptWithoutSaving checks it and clears it.
        /// </summary>
        [XmlElement("CurrentlyEncryptedFile")]
        public bool CurrentlyEncryptedFile
        {
            get
            {
                return _currentlyEncryptedFile;
            }
            set
            {
                _currentlyEncryptedFile = value;
            }
        }
        public bool GetFileEncryptionStatus
		{
			get
			{
                return this.CurrentlyEncryptedFile;
			}
		}
        /// <summary>
        /// Serialized as "ID", and also used to form the mangled on-disk name.
        /// </summary>
        [XmlElement("ID")]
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
        /// The attributes UnHideFileWithoutSaving writes back to the file when it is made visible
        /// again.
        /// </summary>
        [XmlElement("OriginalAttributes")]
        public FileAttributes AttributesOriginal
        {
            get
            {
                return _originalAttributes;
            }
            set
            {
                _originalAttributes = value;
            }
        }
        /// <summary>
        /// Updated when the Hidden attribute is set and again when the original attributes are
        /// restored.
        /// </summary>
        [XmlElement("AttributesCurrent")]
        public FileAttributes AttributesCurrent
        {
            get
            {
                return _currentAttributes;
            }
            set
            {
                _currentAttributes = value;
            }
        }
        [XmlElement("OwnerId")]
        public Guid OwnerId
        {
            get
            {
                return _ownerId;
            }
            set
            {
                _ownerId = value;
            }
        }
        /// <summary>
        /// Used as the lookup key for the owner entity when EncryptionKey is built.
        /// </summary>
        [XmlElement("OwnerUserName")]
        public string OwnerUserName
        {
            get
            {
                return _ownerUserName;
            }
            set
            {
                _ownerUserName = value;
            }
        }
        /// <summary>
        /// Serialized as "Location"; this is the full original path, and the file is moved back to
        /// it when unhidden.
        /// </summary>
        [XmlElement("Location")]
        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }
        /// <summary>
        /// Keeps the characters after the last backslash: in "C:\Pics\a.jpg" the last backslash is
        /// at index 7, so the result is "a.jpg".
        /// </summary>
        [XmlElement("Name")]
        public string FileNameWithoutPath
        {
            get
            {
                string nameWithoutPath = "";
                int slashPos = 0;

                for (int i = 0; i < _fileName.Length; i++)
                {
                    if (_fileName[i] == '\\')
                    {
                        slashPos = i;
                    }
                }

                for (int i = slashPos + 1; i < _fileName.Length; i++)
                {
                    nameWithoutPath += _fileName[i];
                }

                return nameWithoutPath;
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
        [XmlElement("ModDate")]
        public DateTime ModDate
        {
            get
            {
                return _modDate;
            }
            set
            {
                _modDate = value;
            }
        }
        [XmlElement("CategoryId")]
        public Guid CategoryId
        {
            get
            {
                return _categoryId;
            }
            set
            {
                _categoryId = value;
            }
        }
        /// <summary>
        /// Set to Hidden by HideFileWithoutSaving; UnHideFileWithoutSaving acts only on Hidden
        /// files and sets it back to Hidden if moving the file back fails.
        /// </summary>
        [XmlElement("Status")]
        public FileStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
        /// <summary>
        /// Set by both the ID rename and the extension swap; UnHideFileWithoutSaving uses it to
        /// decide whether to move the file back to FileName.
        /// </summary>
        [XmlElement("CurrentlyEncryptedFileName")]
        public bool CurrentlyEncryptedFileName
        {
            get
            {
                return _currentlyEncryptedFileName;
            }
            set
            {
                _currentlyEncryptedFileName = value;
            }
        }
		public bool GetFileNameEncryptionStatus
		{
			get
			{
                return this.CurrentlyEncryptedFileName;
			}
		}
        [XmlElement("CurrentFileName")]
        public string CurrentFileName
        {
            get
            {
                // An unset value means the file still has its original name, taken from FileName.
                if (string.IsNullOrEmpty(_currentFileName))
                {
                    return this.FileNameWithoutPath;
                }
                else if (_currentFileName == this.FileName)
                {
                    return this.FileNameWithoutPath;
                }
                else
                {
                    return _currentFileName;
                }
            }
            set
            {
                _currentFileName = value;
            }
        }
		public string GetCurrentFileName
		{
			get
			{
                return this.CurrentFileName;
			}
		}
        /// <summary>
        /// Keeps everything up to and including the last backslash: "C:\Pics\a.jpg" gives
        /// "C:\Pics\", and a name with no backslash gives "".
        /// </summary>
        [XmlElement("FilePath")]
        public string FilePath
        {
            get
            {
                int lastSlash = this.FileName.LastIndexOf(@"\");
                return this.FileName.Substring(0, lastSlash + 1);
            }
        }
        /// <summary>
        /// The same cut without the backslash: "C:\Pics\a.jpg" gives "C:\Pics".
        /// </summary>
        public string FilePathWithoutTrailingSlash
        {
            get
            {
                int lastSlash = this.FileName.LastIndexOf(@"\");
                return this.FileName.Substring(0, lastSlash );
            }
        }
        public string GetCurrentFullFilePathWithName
        {
            get
            {
                // Gives the same result as CurrentPathAndFileName: the folder of the original path
                // joined to the current on-disk name.
                return this.FilePath + this.CurrentFileName;
            }
        }
        public string CurrentPathAndFileName
        {
            get
            {
                return FilePath + CurrentFileName;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Joins key2 before key1, so passing (UserName, Password) gives the same string the
        /// EncryptionKey getter builds.
        /// </summary>
        public static string GenerateEncryptionKeyStatic(string key1, string key2)
        {
            return key2 + key1;
        }

        public void HideFile(string userName, string password)
        {
            // Does the whole hide sequence first and then persists the new state through the
            // service.
            this.HideFileWithoutSaving();
            Save();
        }
        public void HideFileWithoutSaving()
        {
            // The status changes before any step runs, so it reads Hidden even if one of the steps
            // below skips or fails.
            Status = FileStatus.Hidden;

            // The ID rename runs first; once the name ends with the mangled extension,
            // RenameFileWithAppExtension finds no matching extension and skips.
            ManglePhysicalNameWithoutSaving();
            EncryptWithoutSaving();
            RenameFileWithAppExtension();
            // The attribute is set last so that it lands on the file's final path after both
            // renames.
            SetHiddenFileAttributeWithoutSaving();
        }
        private void SetHiddenFileAttributeWithoutSaving()
        {
            // Checks the current on-disk path, so the renames above have to update CurrentFileName
            // before this runs.
            if (File.Exists(FilePath + CurrentFileName) && this.SetHiddenFileAttributeWhenHidden)
            {
                try
                {
                    // Replaces every attribute with Hidden alone; the original attributes are kept
                    // in AttributesOriginal for unhiding.
                    File.SetAttributes(FilePath + CurrentFileName, FileAttributes.Hidden);
                    AttributesCurrent = FileAttributes.Hidden;
                }
                catch
                {
                    //if the file can't be hidden, its not a huge deal
                }
            }
        }

        public void ManglePhysicalName()
        {
            ManglePhysicalNameWithoutSaving();
            Save();
        }
        public void ManglePhysicalNameWithoutSaving()
        {
            // Runs once: after a rename CurrentlyEncryptedFileName is true and later calls skip.
            if (!CurrentlyEncryptedFileName && EncryptFileName)
            {
                try
                {
                    //replace the file name with the file's id and the mangled extension
                    string fileName = this.ID.ToString() + "." + this.MangledNameExtension;
                    FileInfo file = new FileInfo(FilePath + CurrentFileName);
                    // The state below is updated only after the move succeeds, so a failed move
                    // leaves CurrentFileName pointing at the real file.
                    file.MoveTo(FilePath + fileName);
                    this.CurrentFileName = fileName;
                    this.CurrentlyEncryptedFileName = true;
                }
                catch
                {
                }
            }

        }

        public void Encrypt()
        {
            // The flag is set first because EncryptWithoutSaving does nothing unless it is true.
            this.EncryptFile = true;
            // Here the extension is swapped before encryption, so the encrypted file is written
            // under the new name.
            RenameFileWithAppExtension();
            this.EncryptWithoutSaving();
            this.Save();
        }
        public void EncryptWithoutSaving()
        {
            // The file must exist at its current path, encryption must be requested, and the
            // contents must not already be encrypted, so repeated calls do nothing.
            if (File.Exists(this.CurrentPathAndFileName)&& EncryptFile && !CurrentlyEncryptedFile)
            {
                // The temporary file sits in the same folder as the target.
                EncryptFileTools.Encrypt(this.EncryptionKey, this.CurrentPathAndFileName, this.FilePath + "tempFile.enc", true);
                // Records the key used, which GetCurrentEncryptionKey exposes while the contents
                // stay encrypted.
                this.CurrentEncryptionKey = this.EncryptionKey;
                this.CurrentlyEncryptedFile = true;
            }
        }
        
        
        //This is done before encryption to get rid of the hard file association
        private void RenameFileWithAppExtension()
        {
            // Compares the current name's extension with the lowercased original extension; it
            // matches only while the file still has its original ending.
            if (Path.GetExtension(GetCurrentFullFilePathWithName) == this.FileExtension)
            {
                try
                {
                    //take the file name, with its full path and just keep the ending
                    string fileName = Path.GetFileNameWithoutExtension(this.CurrentPathAndFileName) + "." + this.MangledNameExtension;
                    FileInfo file = new FileInfo(this.GetCurrentFullFilePathWithName);
                    // As in the ID rename, CurrentFileName and the flag change only after the move
                    // succeeds.
                    file.MoveTo(this.FilePath + fileName);
                    this.CurrentFileName = fileName;
                    this.CurrentlyEncryptedFileName = true;
                }
                catch
                {
                }
            }
        }
        
        public void UnHideFile(string userName, string password)
        {
            // Restores the file first, then persists whatever state it ended in.
            UnHideFileWithoutSaving();
            Save();
        }

        public void UnHideFileWithoutSaving()
        {
            // Does nothing unless the file is marked Hidden and exists at its current on-disk
            // path.
            if (Status == FileStatus.Hidden && File.Exists(FilePath + CurrentFileName))
            {
                Status = FileStatus.Visible;
                // Decryption runs before the move, while the contents are still at the renamed
                // path that CurrentPathAndFileName points to.
                DecryptWithoutSaving();
                //restore the attributes the file had before it was hidden
                try
                {
                    // Restores the attributes saved before hiding; a failure here is ignored so
                    // the rename back can still run.
                    File.SetAttributes(FilePath + CurrentFileName, AttributesOriginal);
                    AttributesCurrent = AttributesOriginal;
                }
                catch
                {
                }
                if (CurrentlyEncryptedFileName)
                {
                    try
                    {
                        FileInfo file = new FileInfo(FilePath + CurrentFileName);
                        // FileName is the full original path, so this moves the file straight back
                        // to where it was added from.
                        file.MoveTo(FileName);
                        // Stores the full path; the CurrentFileName getter treats a value equal to
                        // FileName as the original name.
                        CurrentFileName = this.FileName;
                        CurrentlyEncryptedFileName = false;
                    }
                    catch
                    {
                        // Going back to Hidden lets a later unhide pass the status check and retry
                        // the move.
                        Status = FileStatus.Hidden;
                    }
                }
            }
        }
        public void Decrypt()
        {
            this.DecryptWithoutSaving();
            this.Save();
        }
        private void DecryptWithoutSaving()
        {
            if (CurrentlyEncryptedFile)
            {
                // Uses EncryptionKey, the key built from the owner, and clears the encrypted flag
                // once the call returns.
                EncryptFileTools.Decrypt(this.EncryptionKey, CurrentPathAndFileName, this.FilePath + "tempFile.enc", true);
                this.CurrentlyEncryptedFile = false;
            }
        }
        public void Save()
        {
            // Hands this object to the shared service instance to store its current state.
            CleanerService.Service.UpdateFile(this);
        }
        public override string ToString()
        {
            // The original full path serves as the display text.
            return this.FileName;
        }
        #endregion
    }
}
