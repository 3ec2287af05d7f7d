// Stand-in for Mirror's NetworkReader, Reader<T> and NetworkReaderExtensions: reads back what
// NetworkWriter wrote, with the read functions that GeneratedNetworkCode.InitReadWriters registers.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;
using UnityEngine;

namespace Mirror
{
    public static class Reader<T>
    {
        public static Func<NetworkReader, T> read;
    }

    public class NetworkReader
    {
        readonly ArraySegment<byte> _buffer;
        int _position;

        internal NetworkReader(ArraySegment<byte> segment) { _buffer = segment; }
        internal NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes)) { }

        internal int Remaining => _buffer.Count - _position;

        internal ArraySegment<byte> ReadBytesSegment(int count)
        {
            if (count < 0 || count > Remaining) throw new EndOfStreamException($"NetworkReader: can't read {count} bytes with {Remaining} remaining.");
            var segment = new ArraySegment<byte>(_buffer.Array, _buffer.Offset + _position, count);
            _position += count;
            return segment;
        }
        internal ReadOnlySpan<byte> Take(int count) => ReadBytesSegment(count).AsSpan();

        public T Read<T>()
        {
            // Reading a type with no registered reader throws InvalidOperationException in this
            // stub; Mirror instead logs an error and returns default(T).
            if (Reader<T>.read is null) throw new InvalidOperationException($"No reader found for {typeof(T)}.");
            return Reader<T>.read(this);
        }
    }

    public static class NetworkReaderExtensions
    {
        static T? ReadNullable<T>(NetworkReader reader, Func<NetworkReader, T> read) where T : struct
            => reader.ReadBool() ? read(reader) : default(T?);

        public static byte ReadByte(this NetworkReader reader) => reader.Take(1)[0];
        public static byte? ReadByteNullable(this NetworkReader reader) => ReadNullable(reader, ReadByte);
        public static sbyte ReadSByte(this NetworkReader reader) => (sbyte)reader.ReadByte();
        public static sbyte? ReadSByteNullable(this NetworkReader reader) => ReadNullable(reader, ReadSByte);
        public static char ReadChar(this NetworkReader reader) => (char)reader.ReadUShort();
        public static char? ReadCharNullable(this NetworkReader reader) => ReadNullable(reader, ReadChar);
        public static bool ReadBool(this NetworkReader reader) => reader.ReadByte() != 0;
        public static bool? ReadBoolNullable(this NetworkReader reader) => ReadNullable(reader, ReadBool);
        public static short ReadShort(this NetworkReader reader) => BinaryPrimitives.ReadInt16LittleEndian(reader.Take(2));
        public static short? ReadShortNullable(this NetworkReader reader) => ReadNullable(reader, ReadShort);
        public static ushort ReadUShort(this NetworkReader reader) => BinaryPrimitives.ReadUInt16LittleEndian(reader.Take(2));
        public static ushort? ReadUShortNullable(this NetworkReader reader) => ReadNullable(reader, ReadUShort);
        public static int ReadInt(this NetworkReader reader) => BinaryPrimitives.ReadInt32LittleEndian(reader.Take(4));
        public static int? ReadIntNullable(this NetworkReader reader) => ReadNullable(reader, ReadInt);
        public static uint ReadUInt(this NetworkReader reader) => BinaryPrimitives.ReadUInt32LittleEndian(reader.Take(4));
        public static uint? ReadUIntNullable(this NetworkReader reader) => ReadNullable(reader, ReadUInt);
        public static long ReadLong(this NetworkReader reader) => BinaryPrimitives.ReadInt64LittleEndian(reader.Take(8));
        public static long? ReadLongNullable(this NetworkReader reader) => ReadNullable(reader, ReadLong);
        public static ulong ReadULong(this NetworkReader reader) => BinaryPrimitives.ReadUInt64LittleEndian(reader.Take(8));
        public static ulong? ReadULongNullable(this NetworkReader reader) => ReadNullable(reader, ReadULong);
        public static float ReadFloat(this NetworkReader reader) => BinaryPrimitives.ReadSingleLittleEndian(reader.Take(4));
        public static float? ReadFloatNullable(this NetworkReader reader) => ReadNullable(reader, ReadFloat);
        public static double ReadDouble(this NetworkReader reader) => BinaryPrimitives.ReadDoubleLittleEndian(reader.Take(8));
        public static double? ReadDoubleNullable(this NetworkReader reader) => ReadNullable(reader, ReadDouble);
        public static decimal ReadDecimal(this NetworkReader reader)
            => new decimal(new[] { reader.ReadInt(), reader.ReadInt(), reader.ReadInt(), reader.ReadInt() });
        public static decimal? ReadDecimalNullable(this NetworkReader reader) => ReadNullable(reader, ReadDecimal);

        public static string ReadString(this NetworkReader reader)
        {
            ushort size = reader.ReadUShort();
            return size == 0 ? null : Encoding.UTF8.GetString(reader.Take(size - 1));
        }
        public static byte[] ReadBytesAndSize(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? null : reader.ReadBytesSegment(checked((int)(count - 1u))).ToArray();
        }
        public static ArraySegment<byte> ReadBytesAndSizeSegment(this NetworkReader reader)
        {
            uint count = reader.ReadUInt();
            return count == 0 ? default : reader.ReadBytesSegment(checked((int)(count - 1u)));
        }
        public static T[] ReadArray<T>(this NetworkReader reader)
        {
            int length = reader.ReadInt() - 1;
            if (length < 0) return null;
            if (length > reader.Remaining) throw new EndOfStreamException($"NetworkReader: array of {length} items with {reader.Remaining} bytes remaining.");
            var array = new T[length];
            for (int i = 0; i < length; i++) array[i] = reader.Read<T>();
            return array;
        }

        public static Vector2 ReadVector2(this NetworkReader reader) => new Vector2(reader.ReadFloat(), reader.ReadFloat());
        public static Vector2? ReadVector2Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector2);
        public static Vector3 ReadVector3(this NetworkReader reader) => new Vector3(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector3? ReadVector3Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector3);
        public static Vector4 ReadVector4(this NetworkReader reader) => new Vector4(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Vector4? ReadVector4Nullable(this NetworkReader reader) => ReadNullable(reader, ReadVector4);
        public static Vector2Int ReadVector2Int(this NetworkReader reader) => new Vector2Int(reader.ReadInt(), reader.ReadInt());
        public static Vector2Int? ReadVector2IntNullable(this NetworkReader reader) => ReadNullable(reader, ReadVector2Int);
        public static Vector3Int ReadVector3Int(this NetworkReader reader) => new Vector3Int(reader.ReadInt(), reader.ReadInt(), reader.ReadInt());
        public static Vector3Int? ReadVector3IntNullable(this NetworkReader reader) => ReadNullable(reader, ReadVector3Int);
        public static Color ReadColor(this NetworkReader reader) => new Color(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Color? ReadColorNullable(this NetworkReader reader) => ReadNullable(reader, ReadColor);
        public static Color32 ReadColor32(this NetworkReader reader) => new Color32(reader.ReadByte(), reader.ReadByte(), reader.ReadByte(), reader.ReadByte());
        public static Color32? ReadColor32Nullable(this NetworkReader reader) => ReadNullable(reader, ReadColor32);
        public static Quaternion ReadQuaternion(this NetworkReader reader) => new Quaternion(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Quaternion? ReadQuaternionNullable(this NetworkReader reader) => ReadNullable(reader, ReadQuaternion);
        public static Rect ReadRect(this NetworkReader reader) => new Rect(reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat(), reader.ReadFloat());
        public static Rect? ReadRectNullable(this NetworkReader reader) => ReadNullable(reader, ReadRect);
        public static Plane ReadPlane(this NetworkReader reader) => new Plane { normal = reader.ReadVector3(), distance = reader.ReadFloat() };
        public static Plane? ReadPlaneNullable(this NetworkReader reader) => ReadNullable(reader, ReadPlane);
        public static Ray ReadRay(this NetworkReader reader) => new Ray(reader.ReadVector3(), reader.ReadVector3());
        public static Ray? ReadRayNullable(this NetworkReader reader) => ReadNullable(reader, ReadRay);
        public static Matrix4x4 ReadMatrix4x4(this NetworkReader reader) => new Matrix4x4
        {
            m00 = reader.ReadFloat(), m01 = reader.ReadFloat(), m02 = reader.ReadFloat(), m03 = reader.ReadFloat(),
            m10 = reader.ReadFloat(), m11 = reader.ReadFloat(), m12 = reader.ReadFloat(), m13 = reader.ReadFloat(),
            m20 = reader.ReadFloat(), m21 = reader.ReadFloat(), m22 = reader.ReadFloat(), m23 = reader.ReadFloat(),
            m30 = reader.ReadFloat(), m31 = reader.ReadFloat(), m32 = reader.ReadFloat(), m33 = reader.ReadFloat(),
        };
        public static Matrix4x4? ReadMatrix4x4Nullable(this NetworkReader reader) => ReadNullable(reader, ReadMatrix4x4);
        public static Guid ReadGuid(this NetworkReader reader) => new Guid(reader.Take(16));
        public static Guid? ReadGuidNullable(this NetworkReader reader) => ReadNullable(reader, ReadGuid);
        public static Uri ReadUri(this NetworkReader reader)
        {
            string uri = reader.ReadString();
            return string.IsNullOrWhiteSpace(uri) ? null : new Uri(uri);
        }

        // Network objects are found by netId among the spawned objects of the server, or else of the client.
        internal static NetworkIdentity FindSpawned(uint netId)
        {
            if (netId == 0) return null;
            if (NetworkServer.spawned.TryGetValue(netId, out NetworkIdentity identity)) return identity;
            return NetworkClient.spawned.TryGetValue(netId, out identity) ? identity : null;
        }
        public static NetworkIdentity ReadNetworkIdentity(this NetworkReader reader) => FindSpawned(reader.ReadUInt());
        public static NetworkBehaviour ReadNetworkBehaviour(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            if (netId == 0) return null;
            byte index = reader.ReadByte();
            NetworkIdentity identity = FindSpawned(netId);
            return identity && index < identity.NetworkBehaviours.Length ? identity.NetworkBehaviours[index] : null;
        }
        public static T ReadNetworkBehaviour<T>(this NetworkReader reader) where T : NetworkBehaviour => reader.ReadNetworkBehaviour() as T;
        public static NetworkBehaviour.NetworkBehaviourSyncVar ReadNetworkBehaviourSyncVar(this NetworkReader reader)
        {
            uint netId = reader.ReadUInt();
            byte index = netId != 0 ? reader.ReadByte() : (byte)0;
            return new NetworkBehaviour.NetworkBehaviourSyncVar(netId, index);
        }
        public static Transform ReadTransform(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity ? identity.transform : null;
        }
        public static GameObject ReadGameObject(this NetworkReader reader)
        {
            NetworkIdentity identity = reader.ReadNetworkIdentity();
            return identity ? identity.gameObject : null;
        }

        /// <summary>
        /// Mirror reads a texture as its width, height and Color32 pixels and rebuilds the image;
        /// this stub reads only a name string and makes an empty object carrying that name, or null
        /// when the name is null.
        /// </summary>
        public static Texture2D ReadTexture2D(this NetworkReader reader) => Placeholder<Texture2D>(reader.ReadString());
        /// <summary>
        /// Mirror reads a sprite as its texture, rect and pivot and calls Sprite.Create; here only
        /// the name string is read, as for textures, so no image data or sprite geometry arrives.
        /// </summary>
        public static Sprite ReadSprite(this NetworkReader reader) => Placeholder<Sprite>(reader.ReadString());
        static T Placeholder<T>(string name) where T : UnityEngine.Object
        {
            if (name is null) return null;
            var art = (T)Activator.CreateInstance(typeof(T), true);
            art.name = name;
            return art;
        }
    }
}
