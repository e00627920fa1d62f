using System;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOnV2Lib.AutoTestAddOnV2Lib.Utilities.BoolParser.Comparer
{
    /// <summary>
    /// Для генерации исключения при неверном операторе между типами
    /// </summary>
    public class TypeException : Exception
    {
        /// <summary>
        /// Raised when an operator is applied to operand types it cannot combine, so callers can
        /// tell type errors apart from other failures.
        /// </summary>
        public TypeException() { }
        public TypeException(string message) : base(message) { }
        public TypeException(string message, System.Exception inner) : base(message, inner) { }
    }
}
