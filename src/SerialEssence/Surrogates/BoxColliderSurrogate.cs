/*
 * Registers through GetSelector as the surrogate for BoxCollider, yet stores nothing and returns
 * the incoming object unchanged, so a BoxCollider adds no fields to a stream.
 */
using System.Runtime.Serialization;
using System;

namespace ZalneLia.SerialEssence.Surrogates
{
    public class BoxColliderSurrogate : IUnitySerializationSurrogate
    {
        public void GetObjectData(object obj,
            SerializationInfo info, StreamingContext context)
        {
        }

        public object SetObjectData(object obj,
            SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return obj;
        }

        public Type Target
        {
            get
            {
                return typeof(UnityEngine.BoxCollider);
            }
        }
    }
}
