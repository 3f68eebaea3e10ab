namespace CytaVia.Data.Command
{
    public enum QueryOperator
    {
        /// <summary>
        /// Equal to =
        /// </summary>
        Equal,
        /// <summary>
        /// Greator than >
        /// </summary>
        GreatorThan,
        /// <summary>
        /// Less than &lt;
        /// </summary>
        LessThan,
        /// <summary>
        /// Greator and equal to >=
        /// </summary>
        GreatorAndEqualTo,
        /// <summary>
        /// Less and equal to &lt;=
        /// </summary>
        LessAndEqualTo,
        /// <summary>
        /// xx LIKE '%keyword'
        /// </summary>
        LikeRight,
        /// <summary>
        /// xx LIKE 'keyword%'
        /// </summary>
        LikeLeft
    }
}
