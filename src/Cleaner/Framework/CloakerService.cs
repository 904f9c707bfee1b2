/*
 * Holds three unrelated helpers with no shared state. A static method passes a registration key,
 * as a string, to an authorization service object and returns its answer. A Category record can be
 * read and written by XmlSerializer. A static property hands out a new Instance on every read.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Cleaner.Framework
{
    class WebServiceAccessor
    {

        /// <summary>
        /// Creates a new Authorizationservice on every call and returns its result unchanged. The
        /// Guid is sent in its default ToString form: hyphenated lowercase hex digits.
        /// </summary>
        public static string AuthenticateApplication(Guid registrationKey)
        {
            Authorizationservice authorizationService = new Authorizationservice();
            string authorizationKey = authorizationService.AuthorizeFilePhantom(registrationKey.ToString());
            return authorizationKey;
        }

    }

    [Serializable, XmlRoot("Category")]
    public class Category
    {
        /// <summary>
        /// Defaults for a new Category: empty name and user name, IsNew true, both dates set to the
        /// moment of construction, and a fresh random Id. XmlSerializer runs the constructor first,
        /// so any element absent from the XML keeps these defaults.
        /// </summary>
        private string _name = "";
        private bool _isNew = true;
        private DateTime _addDate = DateTime.Now;
        private DateTime _modDate = DateTime.Now;
        private Guid _id = Guid.NewGuid();
        private string _userName = "";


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

        [XmlElement("Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Although IsNew has no XmlElement attribute, it is a public read/write property, so
        /// XmlSerializer still writes it under its own name.
        /// </summary>
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
            }
        }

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

        /// <summary>
        /// Returns Name as is, so a category is shown by its name wherever ToString is used. If
        /// Name has been set to null, this returns null.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
    }

    public class CleanerService
    {
        /// <summary>
        /// Each read builds a new Instance, so two reads never return the same object.
        /// </summary>
        public static Instance Service
        {
            get
            {
                return new Instance();
            }
        }
    }

}
