using System;

namespace IXRIRIO.TroDatabaseCompiler
{
    /// <summary>
    /// Various kinds of TRO functions.
    /// </summary>
    public enum TFunctionType
    {
        /// <summary>
        /// Edit function for time rows.
        /// </summary>
        Edit,
        
        /// <summary>
        /// Action function (re-compute time colums).
        /// </summary>
        Action,

        /// <summary>
        /// Bool function (check if time colomns are still up-to-date).
        /// </summary>
        Bool,
        
        /// <summary>
        /// Function that converts to the internal TRO data format.
        /// </summary>
        ConvertIn,

        /// <summary>
        /// Function that converts from the internal TRO data format.
        /// </summary>
        ConvertOut,

        /// <summary>
        /// Function that always returns one.
        /// </summary>
        ReturnOne,

        /// <summary>
        /// Function handling the representation of a TRO.
        /// </summary>
        Draw
    };
}
