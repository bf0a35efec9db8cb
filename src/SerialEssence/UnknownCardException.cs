/*
 * Signals a card lookup miss; Serializer catches it to try the next bank.
 */
using System;

namespace ZalneLia.SerialEssence
{
    public class UnknownCardException : Exception
    {
        public UnknownCardException(string message) : base(message)
        {
        }
    }
}
