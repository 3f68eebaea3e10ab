namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// 连接工厂接口
    /// </summary>
    public interface IConFactory
    {
        /// <summary>
        /// 获取默认的只读的数据库连接
        /// </summary>
        /// <returns>数据库连接实例</returns> 
        IConRead GetConRead();

        /// <summary>
        /// 按指定的等待时间获取数据库只读连接
        /// </summary>
        /// <param name="waitSec">最大等待锁定释放时间(单位:秒)</param>
        /// <returns>数据库连接实例</returns>
        IConRead GetConRead(ushort waitSec);
        /// <summary>
        /// 获取默认的可写的数据库连接
        /// </summary>
        /// <returns>数据库连接实例</returns> 
        IConWrite GetConWrite();
        /// <summary>
        /// 按指定的等待时间获取数据库可写连接
        /// </summary>
        /// <param name="waitSec">最大等待锁定释放时间(单位:秒)</param>
        /// <returns>数据库连接实例</returns>
        IConWrite GetConWrite(ushort waitSec);


    }

}
