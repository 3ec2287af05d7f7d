/*
 * Converts Mirror network messages and game data types to and from bytes, pairing each _Write_
 * method with a _Read_ method that consumes the same fields in the same order. Composite values
 * are built by chaining the primitive NetworkWriterExtensions and NetworkReaderExtensions calls
 * with nested helpers, so a profile message walks into appearance, skin colour, stats, skills and
 * inventory in a fixed sequence. The appearance, colour, stats, skills and item values carry a
 * leading bool presence flag, enums are cast to a byte or an int, and arrays go through the
 * generic array helpers. InitReadWriters stores every pair in the static Writer<T>.write and
 * Reader<T>.read slots before the first scene loads, which is how generic serialization code finds
 * the method for a type.
 */
using Mirror;
using System;
using UnityEngine;

namespace Mirror
{
	/// <summary>
	/// Holds no state of its own; the only shared state is the static delegate slots that
	/// InitReadWriters fills, one pair per closed type, so assigning the same Writer&lt;T&gt; or
	/// Reader&lt;T&gt; twice keeps only the last method.
	/// </summary>
	public static class GeneratedNetworkCode
	{
		// Read/Write/Register from Mirror.ReadyMessage
		public static ReadyMessage _Read_ReadyMessage(NetworkReader reader)
		{
			// The ready message has no fields on the wire, so reading consumes zero bytes and
			// returns a default value; the writer below likewise emits nothing.
			return default;
		}
		/// <summary>
		/// Intentionally empty: with no fields to send, the message body is zero bytes, and it must
		/// stay empty or the matching reader would leave bytes unread.
		/// </summary>
		public static void _Write_ReadyMessage(NetworkWriter writer, ReadyMessage value)
		{
		}
		
		// Read/Write/Register from Mirror.NotReadyMessage
		public static NotReadyMessage _Read_NotReadyMessage(NetworkReader reader)
		{
			// Same empty-body rule as the ready message: nothing is read and a default value is
			// returned.
			return default;
		}
		/// <summary>
		/// Writes nothing; any field added to this message needs a matching read added to the
		/// method above in the same position.
		/// </summary>
		public static void _Write_NotReadyMessage(NetworkWriter writer, NotReadyMessage value)
		{
		}
		
		// Read/Write/Register from Mirror.AddPlayerMessage
		public static AddPlayerMessage _Read_AddPlayerMessage(NetworkReader reader)
		{
			// The add-player body is empty too, so the reader returns a default value without
			// advancing the reader.
			return default;
		}
		/// <summary>
		/// Emits zero bytes, matching the reader that consumes none.
		/// </summary>
		public static void _Write_AddPlayerMessage(NetworkWriter writer, AddPlayerMessage value)
		{
		}
		
		// Read/Write/Register from Mirror.SceneMessage
		public static SceneMessage _Read_SceneMessage(NetworkReader reader)
		{
			// C# evaluates object initializer members left to right, so the three reads happen in
			// the order listed and consume exactly the sequence the writer produced: string, then
			// a one-byte operation, then a bool.
			return new SceneMessage{
			sceneName = NetworkReaderExtensions.ReadString(reader),
			sceneOperation = _Read_SceneOperation(reader),
			customHandling = NetworkReaderExtensions.ReadBool(reader),
};
		}
		/// <summary>
		/// Field order here is the wire contract with _Read_SceneMessage; swapping two writes would
		/// make the reader assign bytes to the wrong fields rather than fail.
		/// </summary>
		public static void _Write_SceneMessage(NetworkWriter writer, SceneMessage value)
		{
			NetworkWriterExtensions.WriteString(writer, value.sceneName);
			// Delegates to the enum helper so the operation occupies a single byte instead of a
			// full int.
			_Write_SceneOperation(writer, value.sceneOperation);
			NetworkWriterExtensions.WriteBool(writer, value.customHandling);
		}
		
		// Read/Write/Register from Mirror.SceneOperation
		public static SceneOperation _Read_SceneOperation(NetworkReader reader)
		{
			// Reads one byte and casts it to the enum; a byte that matches no defined member still
			// casts without error and yields an undefined enum value.
			return (SceneOperation)NetworkReaderExtensions.ReadByte(reader);
		}
		public static void _Write_SceneOperation(NetworkWriter writer, SceneOperation value)
		{
			// The (byte) cast is unchecked, so enum values must stay within 0 to 255; a value of
			// 300 would be sent as its low eight bits, 44, and read back as 44.
			NetworkWriterExtensions.WriteByte(writer, (byte)value);
		}
		
		// Read/Write/Register from Mirror.CommandMessage
		public static CommandMessage _Read_CommandMessage(NetworkReader reader)
		{
			// Reads the command header in a fixed order: a uint object id, a one-byte component
			// index, an int function hash, then a length-prefixed payload segment.
			return new CommandMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
			componentIndex = NetworkReaderExtensions.ReadByte(reader),
			functionHash = NetworkReaderExtensions.ReadInt(reader),
			payload = NetworkReaderExtensions.ReadBytesAndSizeSegment(reader),
};
		}
		/// <summary>
		/// Writes the header and payload in the exact order _Read_CommandMessage reads them; the
		/// payload's size prefix lets the reader know where the message ends.
		/// </summary>
		public static void _Write_CommandMessage(NetworkWriter writer, CommandMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
			NetworkWriterExtensions.WriteByte(writer, value.componentIndex);
			// The function hash is a plain int, so both sides must compute the same hash for the
			// same method for the message to be matched.
			NetworkWriterExtensions.WriteInt(writer, value.functionHash);
			NetworkWriterExtensions.WriteBytesAndSizeSegment(writer, value.payload);
		}
		
		// Read/Write/Register from Mirror.RpcMessage
		public static RpcMessage _Read_RpcMessage(NetworkReader reader)
		{
			// The rpc layout is identical to the command layout: uint id, byte component index,
			// int hash, then a length-prefixed payload.
			return new RpcMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
			componentIndex = NetworkReaderExtensions.ReadByte(reader),
			functionHash = NetworkReaderExtensions.ReadInt(reader),
			payload = NetworkReaderExtensions.ReadBytesAndSizeSegment(reader),
};
		}
		/// <summary>
		/// Mirrors _Write_CommandMessage field for field; the two message types differ only in
		/// which registered type they are written and read as.
		/// </summary>
		public static void _Write_RpcMessage(NetworkWriter writer, RpcMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
			NetworkWriterExtensions.WriteByte(writer, value.componentIndex);
			NetworkWriterExtensions.WriteInt(writer, value.functionHash);
			NetworkWriterExtensions.WriteBytesAndSizeSegment(writer, value.payload);
		}
		
		// Read/Write/Register from Mirror.SpawnMessage
		public static SpawnMessage _Read_SpawnMessage(NetworkReader reader)
		{
			// Reads nine fields in order; position and scale are both Vector3 values and only
			// their place in this sequence tells them apart, so reordering them would silently
			// swap position and scale.
			return new SpawnMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
			isLocalPlayer = NetworkReaderExtensions.ReadBool(reader),
			isOwner = NetworkReaderExtensions.ReadBool(reader),
			sceneId = NetworkReaderExtensions.ReadULong(reader),
			assetId = NetworkReaderExtensions.ReadGuid(reader),
			position = NetworkReaderExtensions.ReadVector3(reader),
			rotation = NetworkReaderExtensions.ReadQuaternion(reader),
			scale = NetworkReaderExtensions.ReadVector3(reader),
			payload = NetworkReaderExtensions.ReadBytesAndSizeSegment(reader),
};
		}
		/// <summary>
		/// Writes the spawn fields in the order the reader expects: id, two ownership flags, a
		/// ulong scene id, a Guid asset id, position, rotation, scale and finally the
		/// variable-length payload.
		/// </summary>
		public static void _Write_SpawnMessage(NetworkWriter writer, SpawnMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
			NetworkWriterExtensions.WriteBool(writer, value.isLocalPlayer);
			NetworkWriterExtensions.WriteBool(writer, value.isOwner);
			// sceneId and assetId are both always written, whichever of them is in use, so the
			// layout never changes with how the object was spawned.
			NetworkWriterExtensions.WriteULong(writer, value.sceneId);
			NetworkWriterExtensions.WriteGuid(writer, value.assetId);
			NetworkWriterExtensions.WriteVector3(writer, value.position);
			NetworkWriterExtensions.WriteQuaternion(writer, value.rotation);
			NetworkWriterExtensions.WriteVector3(writer, value.scale);
			// The payload comes last because it is the only variable-length field; everything
			// before it has a fixed size.
			NetworkWriterExtensions.WriteBytesAndSizeSegment(writer, value.payload);
		}
		
		// Read/Write/Register from Mirror.ChangeOwnerMessage
		public static ChangeOwnerMessage _Read_ChangeOwnerMessage(NetworkReader reader)
		{
			// Reads the id, then isOwner, then isLocalPlayer; note the two flags appear in the
			// opposite order to the spawn message.
			return new ChangeOwnerMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
			isOwner = NetworkReaderExtensions.ReadBool(reader),
			isLocalPlayer = NetworkReaderExtensions.ReadBool(reader),
};
		}
		/// <summary>
		/// The bool order here (owner before local player) must match _Read_ChangeOwnerMessage, not
		/// the spawn message, which writes local player first.
		/// </summary>
		public static void _Write_ChangeOwnerMessage(NetworkWriter writer, ChangeOwnerMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
			NetworkWriterExtensions.WriteBool(writer, value.isOwner);
			NetworkWriterExtensions.WriteBool(writer, value.isLocalPlayer);
		}
		
		// Read/Write/Register from Mirror.ObjectSpawnStartedMessage
		public static ObjectSpawnStartedMessage _Read_ObjectSpawnStartedMessage(NetworkReader reader)
		{
			// The spawn-started marker has no body, so nothing is read and a default value is
			// returned.
			return default;
		}
		/// <summary>
		/// Empty by design; the marker carries no data.
		/// </summary>
		public static void _Write_ObjectSpawnStartedMessage(NetworkWriter writer, ObjectSpawnStartedMessage value)
		{
		}
		
		// Read/Write/Register from Mirror.ObjectSpawnFinishedMessage
		public static ObjectSpawnFinishedMessage _Read_ObjectSpawnFinishedMessage(NetworkReader reader)
		{
			// The spawn-finished marker is also bodiless and reads nothing.
			return default;
		}
		/// <summary>
		/// Writes zero bytes, matching the empty reader.
		/// </summary>
		public static void _Write_ObjectSpawnFinishedMessage(NetworkWriter writer, ObjectSpawnFinishedMessage value)
		{
		}
		
		// Read/Write/Register from Mirror.ObjectDestroyMessage
		public static ObjectDestroyMessage _Read_ObjectDestroyMessage(NetworkReader reader)
		{
			// The destroy message is just the uint object id.
			return new ObjectDestroyMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
};
		}
		/// <summary>
		/// A single uint is the entire body, so the message has a fixed size.
		/// </summary>
		public static void _Write_ObjectDestroyMessage(NetworkWriter writer, ObjectDestroyMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
		}
		
		// Read/Write/Register from Mirror.ObjectHideMessage
		public static ObjectHideMessage _Read_ObjectHideMessage(NetworkReader reader)
		{
			// The hide message has the same single-uint layout as the destroy message.
			return new ObjectHideMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
};
		}
		/// <summary>
		/// Writes only the object id, matching the one read above.
		/// </summary>
		public static void _Write_ObjectHideMessage(NetworkWriter writer, ObjectHideMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
		}
		
		// Read/Write/Register from Mirror.EntityStateMessage
		public static EntityStateMessage _Read_EntityStateMessage(NetworkReader reader)
		{
			// Reads the object id followed by a length-prefixed byte segment holding the state
			// data.
			return new EntityStateMessage{
			netId = NetworkReaderExtensions.ReadUInt(reader),
			payload = NetworkReaderExtensions.ReadBytesAndSizeSegment(reader),
};
		}
		/// <summary>
		/// The id must come before the payload because the reader reads it first; the payload's
		/// size prefix marks the end of the body.
		/// </summary>
		public static void _Write_EntityStateMessage(NetworkWriter writer, EntityStateMessage value)
		{
			NetworkWriterExtensions.WriteUInt(writer, value.netId);
			NetworkWriterExtensions.WriteBytesAndSizeSegment(writer, value.payload);
		}
		
		// Read/Write/Register from Mirror.NetworkPingMessage
		public static NetworkPingMessage _Read_NetworkPingMessage(NetworkReader reader)
		{
			// The ping body is one double holding a time value.
			return new NetworkPingMessage{
			clientTime = NetworkReaderExtensions.ReadDouble(reader),
};
		}
		/// <summary>
		/// Writes the single double; the layout is fixed at one value.
		/// </summary>
		public static void _Write_NetworkPingMessage(NetworkWriter writer, NetworkPingMessage value)
		{
			NetworkWriterExtensions.WriteDouble(writer, value.clientTime);
		}
		
		// Read/Write/Register from Mirror.NetworkPongMessage
		public static NetworkPongMessage _Read_NetworkPongMessage(NetworkReader reader)
		{
			// The pong reads clientTime first and serverTime second, so the field carried over
			// from the ping sits at the front.
			return new NetworkPongMessage{
			clientTime = NetworkReaderExtensions.ReadDouble(reader),
			serverTime = NetworkReaderExtensions.ReadDouble(reader),
};
		}
		/// <summary>
		/// Both times are doubles written in the same order the reader consumes them; swapping the
		/// two writes would swap the values on the receiving side.
		/// </summary>
		public static void _Write_NetworkPongMessage(NetworkWriter writer, NetworkPongMessage value)
		{
			NetworkWriterExtensions.WriteDouble(writer, value.clientTime);
			NetworkWriterExtensions.WriteDouble(writer, value.serverTime);
		}
		
		// Read/Write/Register from MoveObjectUpdateMessage
		public static MoveObjectUpdateMessage _Read_MoveObjectUpdateMessage(NetworkReader reader)
		{
			// Reads two Vector3 arrays back to back; the second array's length prefix follows the
			// last element of the first, so the two reads must stay in this order.
			return new MoveObjectUpdateMessage{
			_positions = _Read_UnityEngine_Vector3_Array(reader),
			_rotations = _Read_UnityEngine_Vector3_Array(reader),
};
		}
		/// <summary>
		/// Thin wrapper around the generic array reader so the array type can be registered in
		/// Reader&lt;Vector3[]&gt; and reused by the message reader.
		/// </summary>
		public static UnityEngine.Vector3[] _Read_UnityEngine_Vector3_Array(NetworkReader reader)
		{
			return NetworkReaderExtensions.ReadArray<UnityEngine.Vector3>(reader);
		}
		/// <summary>
		/// Writes positions then rotations; both fields are Vector3 arrays and are handled by the
		/// same array helper.
		/// </summary>
		public static void _Write_MoveObjectUpdateMessage(NetworkWriter writer, MoveObjectUpdateMessage value)
		{
			_Write_UnityEngine_Vector3_Array(writer, value._positions);
			_Write_UnityEngine_Vector3_Array(writer, value._rotations);
		}
		/// <summary>
		/// Wrapper over the generic array writer, registered in InitReadWriters for Vector3[].
		/// </summary>
		public static void _Write_UnityEngine_Vector3_Array(NetworkWriter writer, UnityEngine.Vector3[] value)
		{
			NetworkWriterExtensions.WriteArray<UnityEngine.Vector3>(writer, value);
		}
		
		// Read/Write/Register from PlayerProfileDataMessage
		public static PlayerProfileDataMessage _Read_PlayerProfileDataMessage(NetworkReader reader)
		{
			// Reads four scalar fields and then four nested values, each of which consumes its own
			// presence flag or length prefix, so the reader advances the right number of bytes
			// even when some of them are null or empty.
			return new PlayerProfileDataMessage{
			_sentPassword = NetworkReaderExtensions.ReadString(reader),
			_nickName = NetworkReaderExtensions.ReadString(reader),
			_currency = NetworkReaderExtensions.ReadInt(reader),
			_isAltWeaponEquipped = NetworkReaderExtensions.ReadBool(reader),
			_appearanceProfile = _Read_PlayerAppearance_Profile(reader),
			_statsProfile = _Read_PlayerStats_Profile(reader),
			_skillsProfile = _Read_PlayerCasting_SkillsProfile(reader),
			_inventoryProfile = _Read_ItemData_Array(reader),
};
		}
		/// <summary>
		/// Reads the presence flag first; a false flag means the writer sent no fields, so
		/// returning null here keeps the reader positioned at the next value.
		/// </summary>
		public static PlayerAppearance_Profile _Read_PlayerAppearance_Profile(NetworkReader reader)
		{
			// Skipping this check would read the following message bytes as appearance fields.
			if (!NetworkReaderExtensions.ReadBool(reader))
				return null;
			// The initializer reads 25 fields in declaration order and then a nested skin colour
			// profile, which has its own presence flag.
			return new PlayerAppearance_Profile{
			_setRaceTag = NetworkReaderExtensions.ReadString(reader),
			_setEye = NetworkReaderExtensions.ReadInt(reader),
			_setMouth = NetworkReaderExtensions.ReadInt(reader),
			_setHairStyle = NetworkReaderExtensions.ReadInt(reader),
			_setEar = NetworkReaderExtensions.ReadInt(reader),
			_setTail = NetworkReaderExtensions.ReadInt(reader),
			_setMisc = NetworkReaderExtensions.ReadInt(reader),
			_displayBoobs = NetworkReaderExtensions.ReadBool(reader),
			_voicePitch = NetworkReaderExtensions.ReadFloat(reader),
			_helmDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_chestDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_legsDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_capeDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_headWidth = NetworkReaderExtensions.ReadFloat(reader),
			_muzzleWeight = NetworkReaderExtensions.ReadFloat(reader),
			_heightWeight = NetworkReaderExtensions.ReadFloat(reader),
			_widthWeight = NetworkReaderExtensions.ReadFloat(reader),
			_torsoWeight = NetworkReaderExtensions.ReadFloat(reader),
			_armWeight = NetworkReaderExtensions.ReadFloat(reader),
			_boobWeight = NetworkReaderExtensions.ReadFloat(reader),
			_bellyWeight = NetworkReaderExtensions.ReadFloat(reader),
			_bottomWeight = NetworkReaderExtensions.ReadFloat(reader),
			_setTexture = NetworkReaderExtensions.ReadInt(reader),
			_hairStyleHue = NetworkReaderExtensions.ReadFloat(reader),
			_miscHue = NetworkReaderExtensions.ReadFloat(reader),
			_setSkinColorProfile = _Read_ColorAdjustShader_Profile(reader),
};
		}
		/// <summary>
		/// Reads the flag, then four floats in hue, saturation, brightness, contrast order.
		/// </summary>
		public static ColorAdjustShader_Profile _Read_ColorAdjustShader_Profile(NetworkReader reader)
		{
			// A false flag means no floats follow, so null is returned without reading further.
			if (!NetworkReaderExtensions.ReadBool(reader))
				return null;
			return new ColorAdjustShader_Profile{
			_hue = NetworkReaderExtensions.ReadFloat(reader),
			_saturation = NetworkReaderExtensions.ReadFloat(reader),
			_brightness = NetworkReaderExtensions.ReadFloat(reader),
			_contrast = NetworkReaderExtensions.ReadFloat(reader),
};
		}
		/// <summary>
		/// Stats profile reader: flag, then level, two string ids, three ints, a nested stat block
		/// and an attribute array.
		/// </summary>
		public static PlayerStats_Profile _Read_PlayerStats_Profile(NetworkReader reader)
		{
			// Returns null when the writer recorded a missing stats profile; no further bytes
			// belong to it.
			if (!NetworkReaderExtensions.ReadBool(reader))
				return null;
			return new PlayerStats_Profile{
			_currentLevel = NetworkReaderExtensions.ReadInt(reader),
			_baseClassID = NetworkReaderExtensions.ReadString(reader),
			_subClassID = NetworkReaderExtensions.ReadString(reader),
			_currentExp = NetworkReaderExtensions.ReadInt(reader),
			_skillPoints = NetworkReaderExtensions.ReadInt(reader),
			_attributePoints = NetworkReaderExtensions.ReadInt(reader),
			_baseStatStruct = _Read_StatStruct(reader),
			_attributes = _Read_AttributeStruct_Array(reader),
};
		}
		/// <summary>
		/// Reads 13 fields with no presence flag: seven ints, three floats, one int, then two
		/// floats, in exactly that interleaving.
		/// </summary>
		public static StatStruct _Read_StatStruct(NetworkReader reader)
		{
			return new StatStruct{
			_maxHealth = NetworkReaderExtensions.ReadInt(reader),
			_maxMana = NetworkReaderExtensions.ReadInt(reader),
			_maxStamina = NetworkReaderExtensions.ReadInt(reader),
			_maxExp = NetworkReaderExtensions.ReadInt(reader),
			_attack = NetworkReaderExtensions.ReadInt(reader),
			_magicAttack = NetworkReaderExtensions.ReadInt(reader),
			_rangedAttack = NetworkReaderExtensions.ReadInt(reader),
			_criticalAttackBonus = NetworkReaderExtensions.ReadFloat(reader),
			_criticalMagicAttackBonus = NetworkReaderExtensions.ReadFloat(reader),
			_criticalRangedAttackBonus = NetworkReaderExtensions.ReadFloat(reader),
			_defense = NetworkReaderExtensions.ReadInt(reader),
			_evasionChance = NetworkReaderExtensions.ReadFloat(reader),
			_critChance = NetworkReaderExtensions.ReadFloat(reader),
};
		}
		/// <summary>
		/// Delegates to the generic array reader, which resolves each element through
		/// Reader&lt;AttributeStruct&gt;, so _Read_AttributeStruct must be registered for this to
		/// work.
		/// </summary>
		public static AttributeStruct[] _Read_AttributeStruct_Array(NetworkReader reader)
		{
			return NetworkReaderExtensions.ReadArray<AttributeStruct>(reader);
		}
		/// <summary>
		/// Element reader used by the array helper: a name string followed by two ints.
		/// </summary>
		public static AttributeStruct _Read_AttributeStruct(NetworkReader reader)
		{
			return new AttributeStruct{
			_attributeName = NetworkReaderExtensions.ReadString(reader),
			_attributeID = NetworkReaderExtensions.ReadInt(reader),
			_attributeValue = NetworkReaderExtensions.ReadInt(reader),
};
		}
		/// <summary>
		/// Skills profile reader: a presence flag, then the skill array.
		/// </summary>
		public static PlayerCasting_SkillsProfile _Read_PlayerCasting_SkillsProfile(NetworkReader reader)
		{
			// Null when the flag is false; the array that follows only exists on the wire when the
			// flag is true.
			if (!NetworkReaderExtensions.ReadBool(reader))
				return null;
			return new PlayerCasting_SkillsProfile{
			_skillStructs = _Read_SkillStruct_Array(reader),
};
		}
		/// <summary>
		/// Generic array read whose elements come from the registered SkillStruct reader.
		/// </summary>
		public static SkillStruct[] _Read_SkillStruct_Array(NetworkReader reader)
		{
			return NetworkReaderExtensions.ReadArray<SkillStruct>(reader);
		}
		/// <summary>
		/// Each skill is three ints followed by a bool, read with no presence flag.
		/// </summary>
		public static SkillStruct _Read_SkillStruct(NetworkReader reader)
		{
			return new SkillStruct{
			_skillLibraryIndex = NetworkReaderExtensions.ReadInt(reader),
			_rank = NetworkReaderExtensions.ReadInt(reader),
			_loadoutIndex = NetworkReaderExtensions.ReadInt(reader),
			_isAppliedToLoadout = NetworkReaderExtensions.ReadBool(reader),
};
		}
		/// <summary>
		/// Generic array read of items; each element is read through the registered ItemData
		/// reader, so every element carries its own presence flag.
		/// </summary>
		public static ItemData[] _Read_ItemData_Array(NetworkReader reader)
		{
			return NetworkReaderExtensions.ReadArray<ItemData>(reader);
		}
		/// <summary>
		/// Per-item reader: a null slot in the array is encoded as a single false flag and comes
		/// back as null.
		/// </summary>
		public static ItemData _Read_ItemData(NetworkReader reader)
		{
			if (!NetworkReaderExtensions.ReadBool(reader))
				return null;
			// Reads the item fields, then a full stat block; the layout matches ItemStruct except
			// for the leading flag, so bytes written for one type cannot be read as the other.
			return new ItemData{
			_itemName = NetworkReaderExtensions.ReadString(reader),
			_quantity = NetworkReaderExtensions.ReadInt(reader),
			_maxQuantity = NetworkReaderExtensions.ReadInt(reader),
			_isEquipped = NetworkReaderExtensions.ReadBool(reader),
			_isAltWeapon = NetworkReaderExtensions.ReadBool(reader),
			_slotNumber = NetworkReaderExtensions.ReadInt(reader),
			_statStruct = _Read_StatStruct(reader),
};
		}
		/// <summary>
		/// Writes the profile in the same order the reader consumes it: two strings, an int, a
		/// bool, then the four nested values.
		/// </summary>
		public static void _Write_PlayerProfileDataMessage(NetworkWriter writer, PlayerProfileDataMessage value)
		{
			NetworkWriterExtensions.WriteString(writer, value._sentPassword);
			NetworkWriterExtensions.WriteString(writer, value._nickName);
			NetworkWriterExtensions.WriteInt(writer, value._currency);
			NetworkWriterExtensions.WriteBool(writer, value._isAltWeaponEquipped);
			// Each nested writer emits its own presence flag, so a null appearance, stats or
			// skills profile costs just that flag.
			_Write_PlayerAppearance_Profile(writer, value._appearanceProfile);
			_Write_PlayerStats_Profile(writer, value._statsProfile);
			_Write_PlayerCasting_SkillsProfile(writer, value._skillsProfile);
			// The inventory goes through the array helper, which writes each element via the
			// registered ItemData writer.
			_Write_ItemData_Array(writer, value._inventoryProfile);
		}
		/// <summary>
		/// Writes a false flag and stops for null, otherwise a true flag followed by every field in
		/// the order _Read_PlayerAppearance_Profile reads them.
		/// </summary>
		public static void _Write_PlayerAppearance_Profile(NetworkWriter writer, PlayerAppearance_Profile value)
		{
			// Without this branch a null profile would throw on the first field access; the flag
			// lets the reader return null instead.
			if (value == null)
			{
				NetworkWriterExtensions.WriteBool(writer, false);
				return;
			}
			
			// The true flag must come before any field so the reader knows the fields follow.
			NetworkWriterExtensions.WriteBool(writer, true);
			NetworkWriterExtensions.WriteString(writer, value._setRaceTag);
			NetworkWriterExtensions.WriteInt(writer, value._setEye);
			NetworkWriterExtensions.WriteInt(writer, value._setMouth);
			NetworkWriterExtensions.WriteInt(writer, value._setHairStyle);
			NetworkWriterExtensions.WriteInt(writer, value._setEar);
			NetworkWriterExtensions.WriteInt(writer, value._setTail);
			NetworkWriterExtensions.WriteInt(writer, value._setMisc);
			// The bool sits between the int ids and the float fields; its position has to match
			// the reader exactly.
			NetworkWriterExtensions.WriteBool(writer, value._displayBoobs);
			NetworkWriterExtensions.WriteFloat(writer, value._voicePitch);
			NetworkWriterExtensions.WriteInt(writer, value._helmDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._chestDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._legsDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._capeDyeIndex);
			NetworkWriterExtensions.WriteFloat(writer, value._headWidth);
			NetworkWriterExtensions.WriteFloat(writer, value._muzzleWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._heightWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._widthWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._torsoWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._armWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._boobWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._bellyWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._bottomWeight);
			NetworkWriterExtensions.WriteInt(writer, value._setTexture);
			NetworkWriterExtensions.WriteFloat(writer, value._hairStyleHue);
			NetworkWriterExtensions.WriteFloat(writer, value._miscHue);
			// The nested colour profile writes its own flag, so a present appearance with no skin
			// colour profile ends with a single false flag.
			_Write_ColorAdjustShader_Profile(writer, value._setSkinColorProfile);
		}
		/// <summary>
		/// For null writes only a false flag; otherwise writes true and four floats in hue,
		/// saturation, brightness, contrast order.
		/// </summary>
		public static void _Write_ColorAdjustShader_Profile(NetworkWriter writer, ColorAdjustShader_Profile value)
		{
			if (value == null)
			{
				NetworkWriterExtensions.WriteBool(writer, false);
				return;
			}
			
			// The reader checks this flag before reading the floats.
			NetworkWriterExtensions.WriteBool(writer, true);
			NetworkWriterExtensions.WriteFloat(writer, value._hue);
			NetworkWriterExtensions.WriteFloat(writer, value._saturation);
			NetworkWriterExtensions.WriteFloat(writer, value._brightness);
			NetworkWriterExtensions.WriteFloat(writer, value._contrast);
		}
		/// <summary>
		/// Writes a flag, then level, two string ids, experience, skill points, attribute points,
		/// the stat block and the attribute array.
		/// </summary>
		public static void _Write_PlayerStats_Profile(NetworkWriter writer, PlayerStats_Profile value)
		{
			if (value == null)
			{
				NetworkWriterExtensions.WriteBool(writer, false);
				return;
			}
			
			// Marks the stats profile as present so the reader goes on to read its fields.
			NetworkWriterExtensions.WriteBool(writer, true);
			NetworkWriterExtensions.WriteInt(writer, value._currentLevel);
			NetworkWriterExtensions.WriteString(writer, value._baseClassID);
			NetworkWriterExtensions.WriteString(writer, value._subClassID);
			NetworkWriterExtensions.WriteInt(writer, value._currentExp);
			NetworkWriterExtensions.WriteInt(writer, value._skillPoints);
			NetworkWriterExtensions.WriteInt(writer, value._attributePoints);
			// The stat block is written with no flag of its own, matching _Read_StatStruct.
			_Write_StatStruct(writer, value._baseStatStruct);
			_Write_AttributeStruct_Array(writer, value._attributes);
		}
		/// <summary>
		/// Writes the 13 stat fields in the same int and float interleaving the reader uses;
		/// changing a field's type on one side only shifts every later field.
		/// </summary>
		public static void _Write_StatStruct(NetworkWriter writer, StatStruct value)
		{
			NetworkWriterExtensions.WriteInt(writer, value._maxHealth);
			NetworkWriterExtensions.WriteInt(writer, value._maxMana);
			NetworkWriterExtensions.WriteInt(writer, value._maxStamina);
			NetworkWriterExtensions.WriteInt(writer, value._maxExp);
			NetworkWriterExtensions.WriteInt(writer, value._attack);
			NetworkWriterExtensions.WriteInt(writer, value._magicAttack);
			NetworkWriterExtensions.WriteInt(writer, value._rangedAttack);
			NetworkWriterExtensions.WriteFloat(writer, value._criticalAttackBonus);
			NetworkWriterExtensions.WriteFloat(writer, value._criticalMagicAttackBonus);
			NetworkWriterExtensions.WriteFloat(writer, value._criticalRangedAttackBonus);
			NetworkWriterExtensions.WriteInt(writer, value._defense);
			NetworkWriterExtensions.WriteFloat(writer, value._evasionChance);
			NetworkWriterExtensions.WriteFloat(writer, value._critChance);
		}
		/// <summary>
		/// Writes through the generic array helper, which looks up Writer&lt;AttributeStruct&gt;
		/// for each element.
		/// </summary>
		public static void _Write_AttributeStruct_Array(NetworkWriter writer, AttributeStruct[] value)
		{
			NetworkWriterExtensions.WriteArray<AttributeStruct>(writer, value);
		}
		/// <summary>
		/// Element writer: name string, then id and value ints.
		/// </summary>
		public static void _Write_AttributeStruct(NetworkWriter writer, AttributeStruct value)
		{
			NetworkWriterExtensions.WriteString(writer, value._attributeName);
			NetworkWriterExtensions.WriteInt(writer, value._attributeID);
			NetworkWriterExtensions.WriteInt(writer, value._attributeValue);
		}
		/// <summary>
		/// Writes a presence flag and then the skill array when the profile is present.
		/// </summary>
		public static void _Write_PlayerCasting_SkillsProfile(NetworkWriter writer, PlayerCasting_SkillsProfile value)
		{
			if (value == null)
			{
				NetworkWriterExtensions.WriteBool(writer, false);
				return;
			}
			
			NetworkWriterExtensions.WriteBool(writer, true);
			// The skills array is the only field after the flag.
			_Write_SkillStruct_Array(writer, value._skillStructs);
		}
		/// <summary>
		/// Generic array write, each element through the registered SkillStruct writer.
		/// </summary>
		public static void _Write_SkillStruct_Array(NetworkWriter writer, SkillStruct[] value)
		{
			NetworkWriterExtensions.WriteArray<SkillStruct>(writer, value);
		}
		/// <summary>
		/// Each skill is three ints then a bool, matching _Read_SkillStruct.
		/// </summary>
		public static void _Write_SkillStruct(NetworkWriter writer, SkillStruct value)
		{
			NetworkWriterExtensions.WriteInt(writer, value._skillLibraryIndex);
			NetworkWriterExtensions.WriteInt(writer, value._rank);
			NetworkWriterExtensions.WriteInt(writer, value._loadoutIndex);
			NetworkWriterExtensions.WriteBool(writer, value._isAppliedToLoadout);
		}
		/// <summary>
		/// Generic array write using the registered ItemData writer for every element.
		/// </summary>
		public static void _Write_ItemData_Array(NetworkWriter writer, ItemData[] value)
		{
			NetworkWriterExtensions.WriteArray<ItemData>(writer, value);
		}
		/// <summary>
		/// Writes a false flag for a null item, otherwise true, six item fields and the item's stat
		/// block.
		/// </summary>
		public static void _Write_ItemData(NetworkWriter writer, ItemData value)
		{
			// Lets an inventory array contain empty slots; each one costs a single false flag.
			if (value == null)
			{
				NetworkWriterExtensions.WriteBool(writer, false);
				return;
			}
			
			NetworkWriterExtensions.WriteBool(writer, true);
			NetworkWriterExtensions.WriteString(writer, value._itemName);
			NetworkWriterExtensions.WriteInt(writer, value._quantity);
			NetworkWriterExtensions.WriteInt(writer, value._maxQuantity);
			NetworkWriterExtensions.WriteBool(writer, value._isEquipped);
			NetworkWriterExtensions.WriteBool(writer, value._isAltWeapon);
			NetworkWriterExtensions.WriteInt(writer, value._slotNumber);
			// The stat block follows the slot number and is always written for a present item.
			_Write_StatStruct(writer, value._statStruct);
		}
		
		// Read/Write/Register from ServerMessage
		public static ServerMessage _Read_ServerMessage(NetworkReader reader)
		{
			// The server message body is a single string.
			return new ServerMessage{
			servMsg = NetworkReaderExtensions.ReadString(reader),
};
		}
		/// <summary>
		/// Writes only the string, matching the one read.
		/// </summary>
		public static void _Write_ServerMessage(NetworkWriter writer, ServerMessage value)
		{
			NetworkWriterExtensions.WriteString(writer, value.servMsg);
		}
		
		// Read/Write/Register from UnityEngine.KeyCode
		public static KeyCode _Read_UnityEngine_KeyCode(NetworkReader reader)
		{
			// KeyCode is read as a four-byte int rather than a byte, so values larger than 255
			// survive the round trip.
			return (KeyCode)NetworkReaderExtensions.ReadInt(reader);
		}
		public static void _Write_UnityEngine_KeyCode(NetworkWriter writer, KeyCode value)
		{
			// The int cast keeps the whole enum value; the reader above casts it back.
			NetworkWriterExtensions.WriteInt(writer, (int)value);
		}
		
		// Read/Write/Register from CreepCondition
		public static void _Write_CreepCondition(NetworkWriter writer, CreepCondition value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		/// <summary>
		/// One-byte enum encoding, so the underlying values must fit in 0 to 255.
		/// </summary>
		public static CreepCondition _Read_CreepCondition(NetworkReader reader) { return (CreepCondition)NetworkReaderExtensions.ReadByte(reader); }
		
		// Read/Write/Register from DamageWeight
		public static void _Write_DamageWeight(NetworkWriter writer, DamageWeight value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		/// <summary>
		/// Same single-byte cast as the other small enums; the writer above must use the same
		/// width.
		/// </summary>
		public static DamageWeight _Read_DamageWeight(NetworkReader reader) { return (DamageWeight)NetworkReaderExtensions.ReadByte(reader); }
		
		// Read/Write/Register from DungeonKey_Type
		public static void _Write_DungeonKey_Type(NetworkWriter writer, DungeonKey_Type value) {  NetworkWriterExtensions.WriteInt(writer, (Int32)value); }
		/// <summary>
		/// This enum is read as a full int, matching the Int32 write above, unlike the neighbouring
		/// byte-sized enums.
		/// </summary>
		public static DungeonKey_Type _Read_DungeonKey_Type(NetworkReader reader) { return (DungeonKey_Type)NetworkReaderExtensions.ReadInt(reader); }
		
		// Read/Write/Register from ItemStruct
		public static void _Write_ItemStruct(NetworkWriter writer, ItemStruct value)
		{
			// ItemStruct writes the same fields as ItemData but with no presence flag in front, so
			// the first byte here is already part of the name string.
			NetworkWriterExtensions.WriteString(writer, value._itemName);
			NetworkWriterExtensions.WriteInt(writer, value._quantity);
			NetworkWriterExtensions.WriteInt(writer, value._maxQuantity);
			NetworkWriterExtensions.WriteBool(writer, value._isEquipped);
			NetworkWriterExtensions.WriteBool(writer, value._isAltWeapon);
			NetworkWriterExtensions.WriteInt(writer, value._slotNumber);
			// The nested stat block uses the shared stat writer, keeping the layout identical to
			// the one inside ItemData.
			_Write_StatStruct(writer, value._statStruct);
		}
		/// <summary>
		/// Reads the fields in the order _Write_ItemStruct writes them and always returns an
		/// instance, since no flag is checked.
		/// </summary>
		public static ItemStruct _Read_ItemStruct(NetworkReader reader)
		{
			return new ItemStruct{
			_itemName = NetworkReaderExtensions.ReadString(reader),
			_quantity = NetworkReaderExtensions.ReadInt(reader),
			_maxQuantity = NetworkReaderExtensions.ReadInt(reader),
			_isEquipped = NetworkReaderExtensions.ReadBool(reader),
			_isAltWeapon = NetworkReaderExtensions.ReadBool(reader),
			_slotNumber = NetworkReaderExtensions.ReadInt(reader),
			_statStruct = _Read_StatStruct(reader),
};
		}
		
		/// <summary>
		/// These five writers all store the enum as one byte; any enum whose values reach 256 or
		/// more would need a wider write here and in its reader.
		/// </summary>
		public static void _Write_GameCondition(NetworkWriter writer, GameCondition value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static void _Write_PlayerCondition(NetworkWriter writer, PlayerCondition value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static void _Write_VersusCondition(NetworkWriter writer, VersusCondition value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static void _Write_ZoneType(NetworkWriter writer, ZoneType value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static void _Write_PlayerAction(NetworkWriter writer, PlayerAction value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		
		/// <summary>
		/// Each reader reads one byte and casts it back, matching the five byte-sized writers
		/// above.
		/// </summary>
		public static GameCondition _Read_GameCondition(NetworkReader reader) { return (GameCondition)NetworkReaderExtensions.ReadByte(reader); }
		public static PlayerCondition _Read_PlayerCondition(NetworkReader reader) { return (PlayerCondition)NetworkReaderExtensions.ReadByte(reader); }
		public static VersusCondition _Read_VersusCondition(NetworkReader reader) { return (VersusCondition)NetworkReaderExtensions.ReadByte(reader); }
		public static ZoneType _Read_ZoneType(NetworkReader reader) { return (ZoneType)(NetworkReaderExtensions.ReadByte(reader)); }
		public static PlayerAction _Read_PlayerAction(NetworkReader reader) { return (PlayerAction)NetworkReaderExtensions.ReadByte(reader); }
		
		/// <summary>
		/// Byte-sized encoding for this enum; its reader follows on the next line.
		/// </summary>
		public static void _Write_WeaponSheathCondition(NetworkWriter writer, WeaponSheathCondition value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static WeaponSheathCondition _Read_WeaponSheathCondition(NetworkReader reader) { return (WeaponSheathCondition)NetworkReaderExtensions.ReadByte(reader); }
		/// <summary>
		/// Another one-byte enum pair, written and read on adjacent lines.
		/// </summary>
		public static void _Write_SwingState(NetworkWriter writer, SwingState value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		public static SwingState _Read_SwingState(NetworkReader reader) { return (SwingState)NetworkReaderExtensions.ReadByte(reader); }
		
		// Read/Write/Register from MaxInventorySlotStruct
		public static void _Write_MaxInventorySlotStruct(NetworkWriter writer, MaxInventorySlotStruct value)
		{
			// Three ints in a fixed order: equipment, consumable and trade slot limits.
			NetworkWriterExtensions.WriteInt(writer, value._maxEquipmentSlots);
			NetworkWriterExtensions.WriteInt(writer, value._maxConsumableItemSlots);
			NetworkWriterExtensions.WriteInt(writer, value._maxTradeItemSlots);
		}
		/// <summary>
		/// Reads the three ints in the order the writer above produces them.
		/// </summary>
		public static MaxInventorySlotStruct _Read_MaxInventorySlotStruct(NetworkReader reader)
		{
			return new MaxInventorySlotStruct{
			_maxEquipmentSlots = NetworkReaderExtensions.ReadInt(reader),
			_maxConsumableItemSlots = NetworkReaderExtensions.ReadInt(reader),
			_maxTradeItemSlots = NetworkReaderExtensions.ReadInt(reader),
};
		}
		
		// Read/Write/Register from MovementLockType
		public static void _Write_MovementLockType(NetworkWriter writer, MovementLockType value) { NetworkWriterExtensions.WriteByte(writer, (byte)value); }
		/// <summary>
		/// Single-byte cast, paired with the writer on the line above.
		/// </summary>
		public static MovementLockType _Read_MovementLockType(NetworkReader reader) { return (MovementLockType)NetworkReaderExtensions.ReadByte(reader); }
		
		// Read/Write/Register from System.Int32[]
		public static void _Write_System_Int32_Array(NetworkWriter writer, System.Int32[] value)
		{
			// Int arrays go through the generic array helper, which uses the registered int writer
			// for each element.
			NetworkWriterExtensions.WriteArray<System.Int32>(writer, value);
		}
		/// <summary>
		/// Reads an int array via the generic helper and the registered int reader.
		/// </summary>
		public static System.Int32[] _Read_System_Int32_Array(NetworkReader reader)
		{
			return NetworkReaderExtensions.ReadArray<System.Int32>(reader);
		}
		
		// Read/Write/Register from PlayerAppearanceStruct
		public static void _Write_PlayerAppearanceStruct(NetworkWriter writer, PlayerAppearanceStruct value)
		{
			// This struct form of the appearance data inlines four body colour floats instead of a
			// nested colour profile and has no presence flag, so its bytes are not interchangeable
			// with PlayerAppearance_Profile.
			NetworkWriterExtensions.WriteString(writer, value._setRaceTag);
			NetworkWriterExtensions.WriteInt(writer, value._eyeID);
			NetworkWriterExtensions.WriteInt(writer, value._mouthID);
			NetworkWriterExtensions.WriteInt(writer, value._hairStyleID);
			NetworkWriterExtensions.WriteInt(writer, value._earID);
			NetworkWriterExtensions.WriteInt(writer, value._tailID);
			NetworkWriterExtensions.WriteInt(writer, value._miscID);
			NetworkWriterExtensions.WriteBool(writer, value._displayBoobs);
			NetworkWriterExtensions.WriteFloat(writer, value._voicePitch);
			NetworkWriterExtensions.WriteInt(writer, value._helmDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._chestDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._legsDyeIndex);
			NetworkWriterExtensions.WriteInt(writer, value._capeDyeIndex);
			NetworkWriterExtensions.WriteFloat(writer, value._headWidth);
			NetworkWriterExtensions.WriteFloat(writer, value._muzzleWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._heightWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._widthWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._torsoWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._armWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._boobWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._bellyWeight);
			NetworkWriterExtensions.WriteFloat(writer, value._bottomWeight);
			NetworkWriterExtensions.WriteInt(writer, value._textureID);
			// The body colour floats are written hue, brightness, contrast, saturation, an order
			// that differs from the colour profile's hue, saturation, brightness, contrast.
			NetworkWriterExtensions.WriteFloat(writer, value._bodyColorHue);
			NetworkWriterExtensions.WriteFloat(writer, value._bodyColorBrightness);
			NetworkWriterExtensions.WriteFloat(writer, value._bodyColorContrast);
			NetworkWriterExtensions.WriteFloat(writer, value._bodyColorSaturation);
			NetworkWriterExtensions.WriteFloat(writer, value._hairStyleHue);
			NetworkWriterExtensions.WriteFloat(writer, value._miscHue);
		}
		
		/// <summary>
		/// Reads the same 29 fields in the writer's order, always returning an instance since no
		/// flag is read.
		/// </summary>
		public static PlayerAppearanceStruct _Read_PlayerAppearanceStruct(NetworkReader reader)
		{
			return new PlayerAppearanceStruct{
			_setRaceTag = NetworkReaderExtensions.ReadString(reader),
			_eyeID = NetworkReaderExtensions.ReadInt(reader),
			_mouthID = NetworkReaderExtensions.ReadInt(reader),
			_hairStyleID = NetworkReaderExtensions.ReadInt(reader),
			_earID = NetworkReaderExtensions.ReadInt(reader),
			_tailID = NetworkReaderExtensions.ReadInt(reader),
			_miscID = NetworkReaderExtensions.ReadInt(reader),
			_displayBoobs = NetworkReaderExtensions.ReadBool(reader),
			_voicePitch = NetworkReaderExtensions.ReadFloat(reader),
			_helmDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_chestDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_legsDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_capeDyeIndex = NetworkReaderExtensions.ReadInt(reader),
			_headWidth = NetworkReaderExtensions.ReadFloat(reader),
			_muzzleWeight = NetworkReaderExtensions.ReadFloat(reader),
			_heightWeight = NetworkReaderExtensions.ReadFloat(reader),
			_widthWeight = NetworkReaderExtensions.ReadFloat(reader),
			_torsoWeight = NetworkReaderExtensions.ReadFloat(reader),
			_armWeight = NetworkReaderExtensions.ReadFloat(reader),
			_boobWeight = NetworkReaderExtensions.ReadFloat(reader),
			_bellyWeight = NetworkReaderExtensions.ReadFloat(reader),
			_bottomWeight = NetworkReaderExtensions.ReadFloat(reader),
			_textureID = NetworkReaderExtensions.ReadInt(reader),
			_bodyColorHue = NetworkReaderExtensions.ReadFloat(reader),
			_bodyColorBrightness = NetworkReaderExtensions.ReadFloat(reader),
			_bodyColorContrast = NetworkReaderExtensions.ReadFloat(reader),
			_bodyColorSaturation = NetworkReaderExtensions.ReadFloat(reader),
			_hairStyleHue = NetworkReaderExtensions.ReadFloat(reader),
			_miscHue = NetworkReaderExtensions.ReadFloat(reader),
		};
		}
		
		/// <summary>
		/// Unity runs this before the first scene loads, so every slot below is set before any
		/// scene object can serialize a value.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		public static void InitReadWriters()
		{
			// Built-in primitive serializers come first; the generated message and game type
			// helpers further down rely on these same extension methods.
			Writer<byte>.write = NetworkWriterExtensions.WriteByte;
			// Each nullable variant gets its own slot because Writer<byte?> and Writer<byte> are
			// different closed types.
			Writer<byte?>.write = NetworkWriterExtensions.WriteByteNullable;
			Writer<sbyte>.write = NetworkWriterExtensions.WriteSByte;
			Writer<sbyte?>.write = NetworkWriterExtensions.WriteSByteNullable;
			Writer<char>.write = NetworkWriterExtensions.WriteChar;
			Writer<char?>.write = NetworkWriterExtensions.WriteCharNullable;
			Writer<bool>.write = NetworkWriterExtensions.WriteBool;
			Writer<bool?>.write = NetworkWriterExtensions.WriteBoolNullable;
			Writer<short>.write = NetworkWriterExtensions.WriteShort;
			Writer<short?>.write = NetworkWriterExtensions.WriteShortNullable;
			Writer<ushort>.write = NetworkWriterExtensions.WriteUShort;
			Writer<ushort?>.write = NetworkWriterExtensions.WriteUShortNullable;
			Writer<int>.write = NetworkWriterExtensions.WriteInt;
			Writer<int?>.write = NetworkWriterExtensions.WriteIntNullable;
			Writer<uint>.write = NetworkWriterExtensions.WriteUInt;
			Writer<uint?>.write = NetworkWriterExtensions.WriteUIntNullable;
			Writer<long>.write = NetworkWriterExtensions.WriteLong;
			Writer<long?>.write = NetworkWriterExtensions.WriteLongNullable;
			Writer<ulong>.write = NetworkWriterExtensions.WriteULong;
			Writer<ulong?>.write = NetworkWriterExtensions.WriteULongNullable;
			Writer<float>.write = NetworkWriterExtensions.WriteFloat;
			Writer<float?>.write = NetworkWriterExtensions.WriteFloatNullable;
			Writer<double>.write = NetworkWriterExtensions.WriteDouble;
			Writer<double?>.write = NetworkWriterExtensions.WriteDoubleNullable;
			Writer<decimal>.write = NetworkWriterExtensions.WriteDecimal;
			Writer<decimal?>.write = NetworkWriterExtensions.WriteDecimalNullable;
			Writer<string>.write = NetworkWriterExtensions.WriteString;
			// Both byte containers are registered: the segment form for payload fields and the
			// plain array form for byte[] values.
			Writer<ArraySegment<byte>>.write = NetworkWriterExtensions.WriteBytesAndSizeSegment;
			Writer<byte[]>.write = NetworkWriterExtensions.WriteBytesAndSize;
			Writer<Vector2>.write = NetworkWriterExtensions.WriteVector2;
			Writer<Vector2?>.write = NetworkWriterExtensions.WriteVector2Nullable;
			Writer<Vector3>.write = NetworkWriterExtensions.WriteVector3;
			Writer<Vector3?>.write = NetworkWriterExtensions.WriteVector3Nullable;
			Writer<Vector4>.write = NetworkWriterExtensions.WriteVector4;
			Writer<Vector4?>.write = NetworkWriterExtensions.WriteVector4Nullable;
			Writer<Vector2Int>.write = NetworkWriterExtensions.WriteVector2Int;
			Writer<Vector2Int?>.write = NetworkWriterExtensions.WriteVector2IntNullable;
			Writer<Vector3Int>.write = NetworkWriterExtensions.WriteVector3Int;
			Writer<Vector3Int?>.write = NetworkWriterExtensions.WriteVector3IntNullable;
			Writer<Color>.write = NetworkWriterExtensions.WriteColor;
			Writer<Color?>.write = NetworkWriterExtensions.WriteColorNullable;
			Writer<Color32>.write = NetworkWriterExtensions.WriteColor32;
			Writer<Color32?>.write = NetworkWriterExtensions.WriteColor32Nullable;
			Writer<Quaternion>.write = NetworkWriterExtensions.WriteQuaternion;
			Writer<Quaternion?>.write = NetworkWriterExtensions.WriteQuaternionNullable;
			Writer<Rect>.write = NetworkWriterExtensions.WriteRect;
			Writer<Rect?>.write = NetworkWriterExtensions.WriteRectNullable;
			Writer<Plane>.write = NetworkWriterExtensions.WritePlane;
			Writer<Plane?>.write = NetworkWriterExtensions.WritePlaneNullable;
			Writer<Ray>.write = NetworkWriterExtensions.WriteRay;
			Writer<Ray?>.write = NetworkWriterExtensions.WriteRayNullable;
			Writer<Matrix4x4>.write = NetworkWriterExtensions.WriteMatrix4x4;
			Writer<Matrix4x4?>.write = NetworkWriterExtensions.WriteMatrix4x4Nullable;
			Writer<Guid>.write = NetworkWriterExtensions.WriteGuid;
			Writer<Guid?>.write = NetworkWriterExtensions.WriteGuidNullable;
			// Network object references are registered here; the NetworkBehaviour writer is reused
			// for Portal and ItemObject further down.
			Writer<NetworkIdentity>.write = NetworkWriterExtensions.WriteNetworkIdentity;
			Writer<NetworkBehaviour>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
			Writer<Transform>.write = NetworkWriterExtensions.WriteTransform;
			Writer<GameObject>.write = NetworkWriterExtensions.WriteGameObject;
			Writer<Uri>.write = NetworkWriterExtensions.WriteUri;
			Writer<Texture2D>.write = NetworkWriterExtensions.WriteTexture2D;
			Writer<Sprite>.write = NetworkWriterExtensions.WriteSprite;
			// From here on, each message and game type is assigned its matching _Write_ method
			// from this class.
			Writer<ReadyMessage>.write = _Write_ReadyMessage;
			Writer<NotReadyMessage>.write = _Write_NotReadyMessage;
			Writer<AddPlayerMessage>.write = _Write_AddPlayerMessage;
			Writer<SceneMessage>.write = _Write_SceneMessage;
			Writer<SceneOperation>.write = _Write_SceneOperation;
			Writer<CommandMessage>.write = _Write_CommandMessage;
			Writer<RpcMessage>.write = _Write_RpcMessage;
			Writer<SpawnMessage>.write = _Write_SpawnMessage;
			Writer<ChangeOwnerMessage>.write = _Write_ChangeOwnerMessage;
			Writer<ObjectSpawnStartedMessage>.write = _Write_ObjectSpawnStartedMessage;
			Writer<ObjectSpawnFinishedMessage>.write = _Write_ObjectSpawnFinishedMessage;
			Writer<ObjectDestroyMessage>.write = _Write_ObjectDestroyMessage;
			Writer<ObjectHideMessage>.write = _Write_ObjectHideMessage;
			Writer<EntityStateMessage>.write = _Write_EntityStateMessage;
			Writer<NetworkPingMessage>.write = _Write_NetworkPingMessage;
			Writer<NetworkPongMessage>.write = _Write_NetworkPongMessage;
			// This type's serializer comes from a separate class rather than from a helper in this
			// file.
			Writer<Smooth.NetworkStateMirror>.write = Smooth.SyncProjectilesMessageFunctions.Serialize;
			Writer<MoveObjectUpdateMessage>.write = _Write_MoveObjectUpdateMessage;
			// The Vector3 array writer is registered separately from the message so the array type
			// can also be serialized on its own.
			Writer<UnityEngine.Vector3[]>.write = _Write_UnityEngine_Vector3_Array;
			Writer<PlayerProfileDataMessage>.write = _Write_PlayerProfileDataMessage;
			Writer<PlayerAppearance_Profile>.write = _Write_PlayerAppearance_Profile;
			Writer<ColorAdjustShader_Profile>.write = _Write_ColorAdjustShader_Profile;
			Writer<PlayerStats_Profile>.write = _Write_PlayerStats_Profile;
			Writer<StatStruct>.write = _Write_StatStruct;
			// Element writers such as AttributeStruct, SkillStruct and ItemData are registered
			// because the generic array helpers look them up per element.
			Writer<AttributeStruct[]>.write = _Write_AttributeStruct_Array;
			Writer<AttributeStruct>.write = _Write_AttributeStruct;
			Writer<PlayerCasting_SkillsProfile>.write = _Write_PlayerCasting_SkillsProfile;
			Writer<SkillStruct[]>.write = _Write_SkillStruct_Array;
			Writer<SkillStruct>.write = _Write_SkillStruct;
			Writer<ItemData[]>.write = _Write_ItemData_Array;
			Writer<ItemData>.write = _Write_ItemData;
			Writer<ServerMessage>.write = _Write_ServerMessage;
			Writer<KeyCode>.write = _Write_UnityEngine_KeyCode;
			Writer<CreepCondition>.write = _Write_CreepCondition;
			Writer<DamageWeight>.write = _Write_DamageWeight;
			Writer<DungeonKey_Type>.write = _Write_DungeonKey_Type;
			Writer<ItemStruct>.write = _Write_ItemStruct;
			Writer<GameCondition>.write = _Write_GameCondition;
			Writer<PlayerCondition>.write = _Write_PlayerCondition;
			Writer<VersusCondition>.write = _Write_VersusCondition;
			Writer<ZoneType>.write = _Write_ZoneType;
			Writer<PlayerAction>.write = _Write_PlayerAction;
			Writer<WeaponSheathCondition>.write = _Write_WeaponSheathCondition;
			Writer<SwingState>.write = _Write_SwingState;
			// A method taking NetworkBehaviour can be assigned to the Portal and ItemObject slots
			// through delegate parameter variance, since both types must derive from
			// NetworkBehaviour for this to compile.
			Writer<Portal>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
			Writer<ItemObject>.write = NetworkWriterExtensions.WriteNetworkBehaviour;
			Writer<MaxInventorySlotStruct>.write = _Write_MaxInventorySlotStruct;
			Writer<MovementLockType>.write = _Write_MovementLockType;
			Writer<System.Int32[]>.write = _Write_System_Int32_Array;
			Writer<PlayerAppearanceStruct>.write = _Write_PlayerAppearanceStruct;
			// The reader registrations follow the same order as the writers so each type's pair
			// can be checked side by side.
			Reader<byte>.read = NetworkReaderExtensions.ReadByte;
			Reader<byte?>.read = NetworkReaderExtensions.ReadByteNullable;
			Reader<sbyte>.read = NetworkReaderExtensions.ReadSByte;
			Reader<sbyte?>.read = NetworkReaderExtensions.ReadSByteNullable;
			Reader<char>.read = NetworkReaderExtensions.ReadChar;
			Reader<char?>.read = NetworkReaderExtensions.ReadCharNullable;
			Reader<bool>.read = NetworkReaderExtensions.ReadBool;
			Reader<bool?>.read = NetworkReaderExtensions.ReadBoolNullable;
			Reader<short>.read = NetworkReaderExtensions.ReadShort;
			Reader<short?>.read = NetworkReaderExtensions.ReadShortNullable;
			Reader<ushort>.read = NetworkReaderExtensions.ReadUShort;
			Reader<ushort?>.read = NetworkReaderExtensions.ReadUShortNullable;
			Reader<int>.read = NetworkReaderExtensions.ReadInt;
			Reader<int?>.read = NetworkReaderExtensions.ReadIntNullable;
			Reader<uint>.read = NetworkReaderExtensions.ReadUInt;
			Reader<uint?>.read = NetworkReaderExtensions.ReadUIntNullable;
			Reader<long>.read = NetworkReaderExtensions.ReadLong;
			Reader<long?>.read = NetworkReaderExtensions.ReadLongNullable;
			Reader<ulong>.read = NetworkReaderExtensions.ReadULong;
			Reader<ulong?>.read = NetworkReaderExtensions.ReadULongNullable;
			Reader<float>.read = NetworkReaderExtensions.ReadFloat;
			Reader<float?>.read = NetworkReaderExtensions.ReadFloatNullable;
			Reader<double>.read = NetworkReaderExtensions.ReadDouble;
			Reader<double?>.read = NetworkReaderExtensions.ReadDoubleNullable;
			Reader<decimal>.read = NetworkReaderExtensions.ReadDecimal;
			Reader<decimal?>.read = NetworkReaderExtensions.ReadDecimalNullable;
			Reader<string>.read = NetworkReaderExtensions.ReadString;
			// Here the byte[] reader is registered before the segment reader, the reverse of the
			// writer order; order does not matter because each assignment targets a different
			// slot.
			Reader<byte[]>.read = NetworkReaderExtensions.ReadBytesAndSize;
			Reader<ArraySegment<byte>>.read = NetworkReaderExtensions.ReadBytesAndSizeSegment;
			Reader<Vector2>.read = NetworkReaderExtensions.ReadVector2;
			Reader<Vector2?>.read = NetworkReaderExtensions.ReadVector2Nullable;
			Reader<Vector3>.read = NetworkReaderExtensions.ReadVector3;
			Reader<Vector3?>.read = NetworkReaderExtensions.ReadVector3Nullable;
			Reader<Vector4>.read = NetworkReaderExtensions.ReadVector4;
			Reader<Vector4?>.read = NetworkReaderExtensions.ReadVector4Nullable;
			Reader<Vector2Int>.read = NetworkReaderExtensions.ReadVector2Int;
			Reader<Vector2Int?>.read = NetworkReaderExtensions.ReadVector2IntNullable;
			Reader<Vector3Int>.read = NetworkReaderExtensions.ReadVector3Int;
			Reader<Vector3Int?>.read = NetworkReaderExtensions.ReadVector3IntNullable;
			Reader<Color>.read = NetworkReaderExtensions.ReadColor;
			Reader<Color?>.read = NetworkReaderExtensions.ReadColorNullable;
			Reader<Color32>.read = NetworkReaderExtensions.ReadColor32;
			Reader<Color32?>.read = NetworkReaderExtensions.ReadColor32Nullable;
			Reader<Quaternion>.read = NetworkReaderExtensions.ReadQuaternion;
			Reader<Quaternion?>.read = NetworkReaderExtensions.ReadQuaternionNullable;
			Reader<Rect>.read = NetworkReaderExtensions.ReadRect;
			Reader<Rect?>.read = NetworkReaderExtensions.ReadRectNullable;
			Reader<Plane>.read = NetworkReaderExtensions.ReadPlane;
			Reader<Plane?>.read = NetworkReaderExtensions.ReadPlaneNullable;
			Reader<Ray>.read = NetworkReaderExtensions.ReadRay;
			Reader<Ray?>.read = NetworkReaderExtensions.ReadRayNullable;
			Reader<Matrix4x4>.read = NetworkReaderExtensions.ReadMatrix4x4;
			Reader<Matrix4x4?>.read = NetworkReaderExtensions.ReadMatrix4x4Nullable;
			Reader<Guid>.read = NetworkReaderExtensions.ReadGuid;
			Reader<Guid?>.read = NetworkReaderExtensions.ReadGuidNullable;
			Reader<NetworkIdentity>.read = NetworkReaderExtensions.ReadNetworkIdentity;
			Reader<NetworkBehaviour>.read = NetworkReaderExtensions.ReadNetworkBehaviour;
			// This sync-var reader has no matching writer assignment in this method.
			Reader<NetworkBehaviour.NetworkBehaviourSyncVar>.read = NetworkReaderExtensions.ReadNetworkBehaviourSyncVar;
			Reader<Transform>.read = NetworkReaderExtensions.ReadTransform;
			Reader<GameObject>.read = NetworkReaderExtensions.ReadGameObject;
			Reader<Uri>.read = NetworkReaderExtensions.ReadUri;
			Reader<Texture2D>.read = NetworkReaderExtensions.ReadTexture2D;
			Reader<Sprite>.read = NetworkReaderExtensions.ReadSprite;
			Reader<ReadyMessage>.read = _Read_ReadyMessage;
			Reader<NotReadyMessage>.read = _Read_NotReadyMessage;
			Reader<AddPlayerMessage>.read = _Read_AddPlayerMessage;
			Reader<SceneMessage>.read = _Read_SceneMessage;
			Reader<SceneOperation>.read = _Read_SceneOperation;
			Reader<CommandMessage>.read = _Read_CommandMessage;
			Reader<RpcMessage>.read = _Read_RpcMessage;
			Reader<SpawnMessage>.read = _Read_SpawnMessage;
			Reader<ChangeOwnerMessage>.read = _Read_ChangeOwnerMessage;
			Reader<ObjectSpawnStartedMessage>.read = _Read_ObjectSpawnStartedMessage;
			Reader<ObjectSpawnFinishedMessage>.read = _Read_ObjectSpawnFinishedMessage;
			Reader<ObjectDestroyMessage>.read = _Read_ObjectDestroyMessage;
			Reader<ObjectHideMessage>.read = _Read_ObjectHideMessage;
			Reader<EntityStateMessage>.read = _Read_EntityStateMessage;
			Reader<NetworkPingMessage>.read = _Read_NetworkPingMessage;
			Reader<NetworkPongMessage>.read = _Read_NetworkPongMessage;
			// Reads through the same external class that supplied the writer above.
			Reader<Smooth.NetworkStateMirror>.read = Smooth.SyncProjectilesMessageFunctions.Deserialize;
			Reader<MoveObjectUpdateMessage>.read = _Read_MoveObjectUpdateMessage;
			Reader<UnityEngine.Vector3[]>.read = _Read_UnityEngine_Vector3_Array;
			Reader<PlayerProfileDataMessage>.read = _Read_PlayerProfileDataMessage;
			Reader<PlayerAppearance_Profile>.read = _Read_PlayerAppearance_Profile;
			Reader<ColorAdjustShader_Profile>.read = _Read_ColorAdjustShader_Profile;
			Reader<PlayerStats_Profile>.read = _Read_PlayerStats_Profile;
			Reader<StatStruct>.read = _Read_StatStruct;
			Reader<AttributeStruct[]>.read = _Read_AttributeStruct_Array;
			Reader<AttributeStruct>.read = _Read_AttributeStruct;
			Reader<PlayerCasting_SkillsProfile>.read = _Read_PlayerCasting_SkillsProfile;
			Reader<SkillStruct[]>.read = _Read_SkillStruct_Array;
			Reader<SkillStruct>.read = _Read_SkillStruct;
			Reader<ItemData[]>.read = _Read_ItemData_Array;
			Reader<ItemData>.read = _Read_ItemData;
			Reader<ServerMessage>.read = _Read_ServerMessage;
			Reader<KeyCode>.read = _Read_UnityEngine_KeyCode;
			Reader<CreepCondition>.read = _Read_CreepCondition;
			Reader<DamageWeight>.read = _Read_DamageWeight;
			Reader<DungeonKey_Type>.read = _Read_DungeonKey_Type;
			Reader<ItemStruct>.read = _Read_ItemStruct;
			Reader<GameCondition>.read = _Read_GameCondition;
			Reader<PlayerCondition>.read = _Read_PlayerCondition;
			Reader<VersusCondition>.read = _Read_VersusCondition;
			Reader<ZoneType>.read = _Read_ZoneType;
			Reader<PlayerAction>.read = _Read_PlayerAction;
			Reader<WeaponSheathCondition>.read = _Read_WeaponSheathCondition;
			Reader<SwingState>.read = _Read_SwingState;
			// The generic ReadNetworkBehaviour<T> is closed over each concrete type so the reader
			// returns a Portal or ItemObject directly rather than a base NetworkBehaviour.
			Reader<Portal>.read = NetworkReaderExtensions.ReadNetworkBehaviour<Portal>;
			Reader<ItemObject>.read = NetworkReaderExtensions.ReadNetworkBehaviour<ItemObject>;
			Reader<MaxInventorySlotStruct>.read = _Read_MaxInventorySlotStruct;
			Reader<MovementLockType>.read = _Read_MovementLockType;
			Reader<System.Int32[]>.read = _Read_System_Int32_Array;
			// Last registration; a new type needs both a Writer and a Reader entry here or generic
			// serialization will not find its helpers.
			Reader<PlayerAppearanceStruct>.read = _Read_PlayerAppearanceStruct;
		}
	}
}
