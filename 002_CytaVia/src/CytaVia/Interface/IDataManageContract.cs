using System.IO;

namespace CytaVia.Interface
{
    /// <summary>
    /// 实现了对数据管理的接口
    /// </summary>
    public interface IDataManageContract
    {
        /// <summary>
        /// 将实体写入指定文件
        /// </summary>
        /// <param name="writer">流写入器</param>
        /// <returns>操作是否成功</returns>
        bool WriteData(StreamWriter writer);

        /// <summary>
        /// 将文件数据读入实体
        /// </summary>
        /// <param name="reader">流读取器</param>
        /// <returns>操作是否成功</returns>
        bool ReadData(StreamReader reader);
    }
}
