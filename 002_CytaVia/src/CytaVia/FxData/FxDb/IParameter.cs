namespace CytaVia.FxData.FxDb
{
    /// <summary>
    /// 存储过程入口参数接口
    /// </summary>
    public interface IParameter
    {
        /// <summary>
        /// 参数名称
        /// </summary>
        string ParameterName { get; set; }
        /// <summary>
        /// 存储值
        /// </summary>
        object Value { get; set; }

    }
}
