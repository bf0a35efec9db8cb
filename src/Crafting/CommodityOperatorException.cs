/*
 * Declares an exception type for the crafting namespace that adds no fields and passes each
 * constructor's arguments straight to the base Exception.
 */
using System;

namespace ZalneLia.Crafting
{
    public class CommodityOperatorException : Exception
    {
        public CommodityOperatorException() : base() { }
        public CommodityOperatorException(string message) : base(message) { }
        public CommodityOperatorException(string message,Exception innerException) : base(message, innerException) { }
        /// <summary>
        /// Serialization constructor that rebuilds the exception from stored data; info is
        /// annotated as never null.
        /// </summary>
        protected CommodityOperatorException([JetBrains.Annotations.NotNull] System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
