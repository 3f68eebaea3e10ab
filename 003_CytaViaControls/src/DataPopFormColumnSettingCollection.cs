using System.Collections.Generic;
using System.IO;
using CytaVia.Data;

namespace CytaVia.Controls
{
    /// <summary>
    /// The column settings of one grid, kept in a settings file under its unique flag beside
    /// the other grids' settings.
    /// </summary>
    public class DataPopFormColumnSettingCollection : List<DataPopFormColumnSetting>
    {
        private string mUniqueFlag;

        /// <summary>
        /// For the XML serializer.
        /// </summary>
        public DataPopFormColumnSettingCollection()
        {
        }

        public DataPopFormColumnSettingCollection(string uniqueFlag)
        {
            mUniqueFlag = uniqueFlag;
        }

        public static void Serialize(DataPopFormColumnSettingCollection collection, string fileName)
        {
            new ObjectsManager(fileName).Write(collection.mUniqueFlag, collection);
        }

        /// <summary>
        /// False and null when the file or the flag is not there.
        /// </summary>
        public static bool DeSerialize(string fileName, string uniqueFlag, out DataPopFormColumnSettingCollection collection)
        {
            collection = null;
            if (!File.Exists(fileName))
                return false;

            collection = (DataPopFormColumnSettingCollection)new ObjectsManager(fileName).Read(uniqueFlag, typeof(DataPopFormColumnSettingCollection));
            if (collection == null)
                return false;

            collection.mUniqueFlag = uniqueFlag;
            return true;
        }
    }
}
