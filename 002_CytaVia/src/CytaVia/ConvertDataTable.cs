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

        public object[] GetObjects()
        {
            if (!mIsDirty)
                mCache = BuildObjectList();

            return mCache;
        }

        private object[] BuildObjectList()
        {
            mIsDirty = false;
            return null;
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
