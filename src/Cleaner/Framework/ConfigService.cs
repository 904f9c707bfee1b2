/*
 * A single shared settings object. It holds the ending given to hidden file names and stores users
 * as one serialized List<Entity> in Entities.xml. Every read deserializes the whole file again.
 * UpdateEntity reads the list, drops the entries with the same UserName, appends the new one and
 * rewrites the file, so the file never keeps more than one entry per name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Cleaner.Framework
{
    /// <summary>
    /// The program's settings. Users are kept in Entities.xml in the program's folder, one Entity
    /// for each UserName.
    /// </summary>
    public class ConfigService
    {
        /// <summary>
        /// No constructor is declared, so the default one is public and other code can build
        /// separate objects with their own ending. Instance always returns this one.
        /// </summary>
        private static ConfigService _instance = new ConfigService();
        /// <summary>
        /// The tests expect hidden names such as ID + ".cleaner".
        /// </summary>
        private string _hiddenFileNameEnding = "cleaner";

        public static ConfigService Instance
        {
            get
            {
                return _instance;
            }
        }

        //the ending, without the dot, that hidden file names get
        public string HiddenFileNameEnding
        {
            get
            {
                return _hiddenFileNameEnding;
            }
            set
            {
                _hiddenFileNameEnding = value;
            }
        }

        private string EntitiesFile
        {
            get
            {
                // The path depends on the folder the executable started from, not on the current
                // directory.
                return Application.StartupPath + @"\Entities.xml";
            }
        }

        /// <summary>
        /// Returns a new Entity with this UserName when none is stored.
        /// </summary>
        public Entity ReadEntity(string userName)
        {
            // A linear search that returns the first match. The string comparison is ordinal and
            // case-sensitive, so "Bob" and "bob" are different users.
            foreach (Entity entity in ReadEntities())
            {
                if (entity.UserName == userName)
                {
                    return entity;
                }
            }
            // Nothing is written here, so an unknown user stays unstored until it is updated. The
            // tests expect its Password to be "".
            Entity newEntity = new Entity();
            newEntity.UserName = userName;
            return newEntity;
        }

        public void UpdateEntity(Entity entity)
        {
            List<Entity> entities = ReadEntities();
            // Removing every entry with this name before adding the new one also clears duplicates
            // already in the file. The updated entity moves to the end of the list.
            entities.RemoveAll(delegate(Entity stored) { return stored.UserName == entity.UserName; });
            entities.Add(entity);
            // File.Create truncates the file, so the whole list is rewritten.
            using (FileStream stream = File.Create(EntitiesFile))
            {
                new XmlSerializer(typeof(List<Entity>)).Serialize(stream, entities);
            }
        }

        private List<Entity> ReadEntities()
        {
            // Without the file the list is empty, so ReadEntity returns a new Entity and the first
            // UpdateEntity creates the file.
            if (!File.Exists(EntitiesFile))
            {
                return new List<Entity>();
            }
            using (FileStream stream = File.OpenRead(EntitiesFile))
            {
                return (List<Entity>)new XmlSerializer(typeof(List<Entity>)).Deserialize(stream);
            }
        }
    }
}
