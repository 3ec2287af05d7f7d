// Stand-in for Mirror's NetworkWriter, NetworkWriterPooled, NetworkWriterPool, Writer<T> and
// NetworkWriterExtensions: a growing little-endian byte buffer and the write functions that
// GeneratedNetworkCode.InitReadWriters registers in Writer<T>.write.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Writer<T>
    {
        public static Action<NetworkWriter, T> write;
    }

    public class NetworkWriter
    {
        byte[] _buffer = new byte[256];
        int _position;

        internal void Reset() => _position = 0;
        internal ArraySegment<byte> ToArraySegment() => new ArraySegment<byte>(_buffer, 0, _position);
        internal byte[] ToArray() => ToArraySegment().ToArray();

        internal Span<byte> Take(int count)
        {
            if (_position + count > _buffer.Length) Array.Resize(ref _buffer, Math.Max(_buffer.Length * 2, _position + count));
            Span<byte> span = _buffer.AsSpan(_position, count);
            _position += count;
            return span;
        }
        internal void WriteBytes(byte[] array, int offset, int count) => array.AsSpan(offset, count).CopyTo(Take(count));

        public void Write<T>(T value)
        {
            // Writing a type with no registered writer throws InvalidOperationException in this
            // stub; Mirror instead logs an error and writes nothing for the value.
            if (Writer<T>.write is null) throw new InvalidOperationException($"No writer found for {typeof(T)}.");
            Writer<T>.write(this, value);
        }
    }

    /// <summary>
    /// This is empty in the stub, whereas Mirror's NetworkWriterPooled is IDisposable and returns
    /// itself to NetworkWriterPool on Dispose; here a writer goes back to the pool only through
    /// NetworkWriterPool.Return.
    /// </summary>
    public sealed class NetworkWriterPooled : NetworkWriter { }

    public static class NetworkWriterPool
    {
        static readonly Stack<NetworkWriterPooled> _pool = new Stack<NetworkWriterPooled>();

        public static NetworkWriterPooled Get()
        {
            NetworkWriterPooled writer = _pool.Count > 0 ? _pool.Pop() : new NetworkWriterPooled();
            writer.Reset();
            return writer;
        }
        public static void Return(NetworkWriterPooled writer)
        {
            // A writer that is already in the pool is not pushed again, so returning it twice
            // leaves one entry; Mirror's pool pushes whatever it is given.
            if (!_pool.Contains(writer)) _pool.Push(writer);
        }
    }

    public static class NetworkWriterExtensions
    {
        static void WriteNullable<T>(NetworkWriter writer, T? value, Action<NetworkWriter, T> write) where T : struct
        {
            writer.WriteBool(value.HasValue);
            if (value.HasValue) write(writer, value.Value);
        }

        public static void WriteByte(this NetworkWriter writer, byte value) => writer.Take(1)[0] = value;
        public static void WriteByteNullable(this NetworkWriter writer, byte? value) => WriteNullable(writer, value, WriteByte);
        public static void WriteSByte(this NetworkWriter writer, sbyte value) => writer.WriteByte((byte)value);
        public static void WriteSByteNullable(this NetworkWriter writer, sbyte? value) => WriteNullable(writer, value, WriteSByte);
        public static void WriteChar(this NetworkWriter writer, char value) => writer.WriteUShort(value);
        public static void WriteCharNullable(this NetworkWriter writer, char? value) => WriteNullable(writer, value, WriteChar);
        public static void WriteBool(this NetworkWriter writer, bool value) => writer.WriteByte(value ? (byte)1 : (byte)0);
        public static void WriteBoolNullable(this NetworkWriter writer, bool? value) => WriteNullable(writer, value, WriteBool);
        public static void WriteShort(this NetworkWriter writer, short value) => BinaryPrimitives.WriteInt16LittleEndian(writer.Take(2), value);
        public static void WriteShortNullable(this NetworkWriter writer, short? value) => WriteNullable(writer, value, WriteShort);
        public static void WriteUShort(this NetworkWriter writer, ushort value) => BinaryPrimitives.WriteUInt16LittleEndian(writer.Take(2), value);
        public static void WriteUShortNullable(this NetworkWriter writer, ushort? value) => WriteNullable(writer, value, WriteUShort);
        public static void WriteInt(this NetworkWriter writer, int value) => BinaryPrimitives.WriteInt32LittleEndian(writer.Take(4), value);
        public static void WriteIntNullable(this NetworkWriter writer, int? value) => WriteNullable(writer, value, WriteInt);
        public static void WriteUInt(this NetworkWriter writer, uint value) => BinaryPrimitives.WriteUInt32LittleEndian(writer.Take(4), value);
        public static void WriteUIntNullable(this NetworkWriter writer, uint? value) => WriteNullable(writer, value, WriteUInt);
        public static void WriteLong(this NetworkWriter writer, long value) => BinaryPrimitives.WriteInt64LittleEndian(writer.Take(8), value);
        public static void WriteLongNullable(this NetworkWriter writer, long? value) => WriteNullable(writer, value, WriteLong);
        public static void WriteULong(this NetworkWriter writer, ulong value) => BinaryPrimitives.WriteUInt64LittleEndian(writer.Take(8), value);
        public static void WriteULongNullable(this NetworkWriter writer, ulong? value) => WriteNullable(writer, value, WriteULong);
        public static void WriteFloat(this NetworkWriter writer, float value) => BinaryPrimitives.WriteSingleLittleEndian(writer.Take(4), value);
        public static void WriteFloatNullable(this NetworkWriter writer, float? value) => WriteNullable(writer, value, WriteFloat);
        public static void WriteDouble(this NetworkWriter writer, double value) => BinaryPrimitives.WriteDoubleLittleEndian(writer.Take(8), value);
        public static void WriteDoubleNullable(this NetworkWriter writer, double? value) => WriteNullable(writer, value, WriteDouble);
        public static void WriteDecimal(this NetworkWriter writer, decimal value)
        {
            foreach (int part in decimal.GetBits(value)) writer.WriteInt(part);
        }
        public static void WriteDecimalNullable(this NetworkWriter writer, decimal? value) => WriteNullable(writer, value, WriteDecimal);

        // A string: its UTF-8 length plus one as a ushort (0 for null), then the bytes.
        public static void WriteString(this NetworkWriter writer, string value)
        {
            if (value is null) { writer.WriteUShort(0); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            if (bytes.Length >= ushort.MaxValue) throw new InvalidOperationException($"NetworkWriter.WriteString: string too long ({bytes.Length} bytes).");
            writer.WriteUShort((ushort)(bytes.Length + 1));
            writer.WriteBytes(bytes, 0, bytes.Length);
        }
        // Bytes: their count plus one as a uint (0 for null), then the bytes.
        public static void WriteBytesAndSize(this NetworkWriter writer, byte[] buffer)
        {
            if (buffer is null) { writer.WriteUInt(0u); return; }
            writer.WriteUInt(checked((uint)buffer.Length + 1u));
            writer.WriteBytes(buffer, 0, buffer.Length);
        }
        public static void WriteBytesAndSizeSegment(this NetworkWriter writer, ArraySegment<byte> buffer)
        {
            if (buffer.Array is null) { writer.WriteUInt(0u); return; }
            writer.WriteUInt(checked((uint)buffer.Count + 1u));
            writer.WriteBytes(buffer.Array, buffer.Offset, buffer.Count);
        }
        // An array: its length plus one as an int (0 for null), then each element through Writer<T>.
        public static void WriteArray<T>(this NetworkWriter writer, T[] array)
        {
            if (array is null) { writer.WriteInt(0); return; }
            writer.WriteInt(array.Length + 1);
            foreach (T item in array) writer.Write(item);
        }

        public static void WriteVector2(this NetworkWriter writer, Vector2 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); }
        public static void WriteVector2Nullable(this NetworkWriter writer, Vector2? value) => WriteNullable(writer, value, WriteVector2);
        public static void WriteVector3(this NetworkWriter writer, Vector3 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); }
        public static void WriteVector3Nullable(this NetworkWriter writer, Vector3? value) => WriteNullable(writer, value, WriteVector3);
        public static void WriteVector4(this NetworkWriter writer, Vector4 value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteVector4Nullable(this NetworkWriter writer, Vector4? value) => WriteNullable(writer, value, WriteVector4);
        public static void WriteVector2Int(this NetworkWriter writer, Vector2Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); }
        public static void WriteVector2IntNullable(this NetworkWriter writer, Vector2Int? value) => WriteNullable(writer, value, WriteVector2Int);
        public static void WriteVector3Int(this NetworkWriter writer, Vector3Int value) { writer.WriteInt(value.x); writer.WriteInt(value.y); writer.WriteInt(value.z); }
        public static void WriteVector3IntNullable(this NetworkWriter writer, Vector3Int? value) => WriteNullable(writer, value, WriteVector3Int);
        public static void WriteColor(this NetworkWriter writer, Color value) { writer.WriteFloat(value.r); writer.WriteFloat(value.g); writer.WriteFloat(value.b); writer.WriteFloat(value.a); }
        public static void WriteColorNullable(this NetworkWriter writer, Color? value) => WriteNullable(writer, value, WriteColor);
        public static void WriteColor32(this NetworkWriter writer, Color32 value) { writer.WriteByte(value.r); writer.WriteByte(value.g); writer.WriteByte(value.b); writer.WriteByte(value.a); }
        public static void WriteColor32Nullable(this NetworkWriter writer, Color32? value) => WriteNullable(writer, value, WriteColor32);
        public static void WriteQuaternion(this NetworkWriter writer, Quaternion value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.z); writer.WriteFloat(value.w); }
        public static void WriteQuaternionNullable(this NetworkWriter writer, Quaternion? value) => WriteNullable(writer, value, WriteQuaternion);
        public static void WriteRect(this NetworkWriter writer, Rect value) { writer.WriteFloat(value.x); writer.WriteFloat(value.y); writer.WriteFloat(value.width); writer.WriteFloat(value.height); }
        public static void WriteRectNullable(this NetworkWriter writer, Rect? value) => WriteNullable(writer, value, WriteRect);
        public static void WritePlane(this NetworkWriter writer, Plane value) { writer.WriteVector3(value.normal); writer.WriteFloat(value.distance); }
        public static void WritePlaneNullable(this NetworkWriter writer, Plane? value) => WriteNullable(writer, value, WritePlane);
        public static void WriteRay(this NetworkWriter writer, Ray value) { writer.WriteVector3(value.origin); writer.WriteVector3(value.direction); }
        public static void WriteRayNullable(this NetworkWriter writer, Ray? value) => WriteNullable(writer, value, WriteRay);
        public static void WriteMatrix4x4(this NetworkWriter writer, Matrix4x4 value)
        {
            foreach (float f in new[] { value.m00, value.m01, value.m02, value.m03, value.m10, value.m11, value.m12, value.m13,
                                        value.m20, value.m21, value.m22, value.m23, value.m30, value.m31, value.m32, value.m33 })
                writer.WriteFloat(f);
        }
        public static void WriteMatrix4x4Nullable(this NetworkWriter writer, Matrix4x4? value) => WriteNullable(writer, value, WriteMatrix4x4);
        public static void WriteGuid(this NetworkWriter writer, Guid value) => value.TryWriteBytes(writer.Take(16));
        public static void WriteGuidNullable(this NetworkWriter writer, Guid? value) => WriteNullable(writer, value, WriteGuid);
        public static void WriteUri(this NetworkWriter writer, Uri uri) => writer.WriteString(uri?.ToString());

        // Network objects go by netId (0 for none); a behaviour adds its index on the identity.
        public static void WriteNetworkIdentity(this NetworkWriter writer, NetworkIdentity value) => writer.WriteUInt(value ? value.netId : 0u);
        public static void WriteNetworkBehaviour(this NetworkWriter writer, NetworkBehaviour value)
        {
            if (!value || !value.netIdentity) { writer.WriteUInt(0u); return; }
            writer.WriteUInt(value.netId);
            writer.WriteByte((byte)value.ComponentIndex);
        }
        public static void WriteTransform(this NetworkWriter writer, Transform value) => writer.WriteNetworkIdentity(value ? value.GetComponent<NetworkIdentity>() : null);
        public static void WriteGameObject(this NetworkWriter writer, GameObject value) => writer.WriteNetworkIdentity(value ? value.GetComponent<NetworkIdentity>() : null);

        // Textures and sprites are art: they cross by name and arrive as a blank placeholder of that name.
        public static void WriteTexture2D(this NetworkWriter writer, Texture2D texture) => writer.WriteString(texture ? texture.name : null);
        /// <summary>
        /// Mirror writes a texture as its width, height and Color32 pixels, and a sprite as that
        /// texture plus its rect and pivot; this stub writes only the name string for both, so none
        /// of the image data is sent.
        /// </summary>
        public static void WriteSprite(this NetworkWriter writer, Sprite sprite) => writer.WriteString(sprite ? sprite.name : null);
    }
}
