using System;
using System.Collections.Generic;
using System.Data;

namespace CytaVia
{
    /// <summary>
    /// Holds a source table, a target type and the column-to-property bindings added through
    /// AddBind.
    /// </summary>
    public class ConvertDataTable
    {
        private DataTable mSourceTable;
        private Type mType;

        /// <summary>
        /// Pairs a source column name with a target property name.
        /// </summary>
        private class BindStruct
        {
            private string mSourceColumnName;
            private string mTargetPropertyName;

            public BindStruct(string sourceColumnName, string targetPropertyName)
            {
                mSourceColumnName = sourceColumnName;
                mTargetPropertyName = targetPropertyName;
            }
          
            public string SourceColumnName
            {
                get { return mSourceColumnName; }
            }
           
            public string TargetPropertyName
            {
                get { return mTargetPropertyName; }
            }
        }

        private List<BindStruct> mBindList = new List<BindStruct>();
        private bool mIsDirty = false;
        private object[] mCache = null;

        /// <summary>
        /// Convert a DataTable into a custom class.
        /// 将DataTable转换为自定义类
        /// </summary>
        /// <param name="sourceTable"></param>
        /// <param name="type"></param>
        public ConvertDataTable(DataTable sourceTable, Type type)
        {
            mSourceTable = sourceTable;
            mType = type;
        }

        /// <summary>
        /// The objects are rebuilt when the binds changed or nothing is cached yet.
        /// </summary>
        public object[] GetObjects()
        {
            if (mIsDirty || mCache == null)
                mCache = BuildObjectList();

            return mCache;
        }

        /// <summary>
        /// One object of the type per row, each bound property set from its column; a DBNull
        /// leaves the property unset.
        /// </summary>
        private object[] BuildObjectList()
        {
            object[] result = new object[mSourceTable.Rows.Count];
            for (int i = 0; i < result.Length; i++)
            {
                DataRow row = mSourceTable.Rows[i];
                result[i] = Activator.CreateInstance(mType);
                foreach (BindStruct bind in mBindList)
                {
                    if (!row.IsNull(bind.SourceColumnName))
                        mType.GetProperty(bind.TargetPropertyName).SetValue(result[i], row[bind.SourceColumnName], null);
                }
            }

            mIsDirty = false;
            return result;
        }

        /// <summary>
        /// Duplicate pairs are kept. Each call appends a pair and sets the dirty flag.
        /// </summary>
        public void AddBind(string sourceColumnName, string targetPropertyName)
        {
            mBindList.Add(new BindStruct(sourceColumnName, targetPropertyName));
            mIsDirty = true;
        }
    }
}
