/*
 * Lets BinaryFormatter write a Color32 as its four byte channels and rebuild it from them;
 * GetSelector finds this class by its interface and registers it under Target.
 */
using System.Runtime.Serialization;
using System;

namespace ZalneLia.SerialEssence.Surrogates
{
    /// <summary>
    /// <para>
    /// .NET Binary Serializer framework only knows how to (de)serialize simple primitive types. (string, int, float, etc)
    /// Support for complex or UnityEngine native object types can be added via implementors of the
    /// <see cref="System.Runtime.Serialization.ISerializationSurrogate"/> C# interface.
    /// </para>
    /// <para>
    /// This class is a serialization surrogate for the UnityEngine.Color32 struct.
    /// </para>
    /// </summary>
    internal sealed class Color32Surrogate : IUnitySerializationSurrogate
    {
        /// <summary>
        /// Populate a <paramref name="info"/> object with data needed to serialize the
        /// target <paramref name="obj"/>.
        /// </summary>
        /// <param name="obj">The object to serialize.</param>
        /// <param name="info">The SerializationInfo to populate with data.</param>
        /// <param name="context">The destination for this serialization.</param>
        public void GetObjectData(object obj,
            SerializationInfo info, StreamingContext context)
        {
            // The cast unboxes obj, so anything other than a Color32 throws InvalidCastException.
            UnityEngine.Color32 c = (UnityEngine.Color32)obj;
            // Each channel is stored as a byte under a one-letter name that SetObjectData reads
            // back.
            info.AddValue("r", c.r);
            info.AddValue("g", c.g);
            info.AddValue("b", c.b);
            info.AddValue("a", c.a);
        }

        /// <summary>
        /// Set the fields of obj to values contained in info.
        /// </summary>
        /// <param name="obj">The object to populate with data.</param>
        /// <param name="info">The SerializationInfo to retrieve data from.</param>
        /// <param name="context">The source for this serialization.</param>
        /// <param name="selector">Not used, we assume this surrogate is the only one of its type.</param>
        /// <returns>The populated obj.</returns>
        public object SetObjectData(object obj,
            SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Unboxing copies the struct, so the channels are set on the local copy and that copy
            // is returned; the caller must use the return value, not obj.
            var color = (UnityEngine.Color32)obj;
            // GetValue with typeof(byte) yields a boxed byte, which the cast unboxes.
            color.r = (byte)info.GetValue("r", typeof(byte));
            color.g = (byte)info.GetValue("g", typeof(byte));
            color.b = (byte)info.GetValue("b", typeof(byte));
            color.a = (byte)info.GetValue("a", typeof(byte));
            return color;
        }

        /// <summary>
        /// The type GetSelector registers this surrogate for.
        /// </summary>
        public Type Target
        {
            get
            {
                return typeof(UnityEngine.Color32);
            }
        }
    }
}
