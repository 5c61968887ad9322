// Stand-in for the Easy Save 2 library: serializers of the Unity values. The sprite that
// ES2_Sprite writes needs Texture2D, Rect and Vector2; the other types are not saved by this game.
using System;
using UnityEngine;

public sealed class ES2_Vector2 : ES2Type
{
	public ES2_Vector2() : base(typeof(Vector2)) {}

	public override void Write(object data, ES2Writer writer)
	{
		var v = (Vector2)data;
		writer.writer.Write(v.x);
		writer.writer.Write(v.y);
	}

	public override object Read(ES2Reader reader)
	{
		return new Vector2(reader.reader.ReadSingle(), reader.reader.ReadSingle());
	}
}

public sealed class ES2_Rect : ES2Type
{
	public ES2_Rect() : base(typeof(Rect)) {}

	public override void Write(object data, ES2Writer writer)
	{
		var r = (Rect)data;
		writer.writer.Write(r.x);
		writer.writer.Write(r.y);
		writer.writer.Write(r.width);
		writer.writer.Write(r.height);
	}

	public override object Read(ES2Reader reader)
	{
		var r = reader.reader;
		return new Rect(r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
	}
}

/// <summary>
/// Kept as PNG bytes.
/// </summary>
public sealed class ES2_Texture2D : ES2Type
{
	public ES2_Texture2D() : base(typeof(Texture2D)) {}

	public override void Write(object data, ES2Writer writer)
	{
		var png = ((Texture2D)data).EncodeToPNG();
		writer.writer.Write(png.Length);
		writer.writer.Write(png);
	}

	public override object Read(ES2Reader reader)
	{
		var texture = new Texture2D(2, 2);
		texture.LoadImage(reader.reader.ReadBytes(reader.reader.ReadInt32()));
		return texture;
	}
}

/// <summary>
/// Registered by ES2Init for a type that this game never saves.
/// </summary>
public abstract class ES2UnsavedType : ES2Type
{
	/// <summary>
	/// Every type derived from this throws NotSupportedException on both Write and Read in this
	/// stub, unlike Easy Save 2, which saves and loads such types as Vector3, Quaternion and Color.
	/// </summary>
	public ES2UnsavedType(Type type) : base(type) {}

	public override void Write(object data, ES2Writer writer)
	{
		throw new NotSupportedException("ES2: " + type.Name + " is not saved by this game");
	}

	public override object Read(ES2Reader reader)
	{
		throw new NotSupportedException("ES2: " + type.Name + " is not saved by this game");
	}
}

public sealed class ES2_Vector3 : ES2UnsavedType { public ES2_Vector3() : base(typeof(Vector3)) {} }
public sealed class ES2_Vector4 : ES2UnsavedType { public ES2_Vector4() : base(typeof(Vector4)) {} }
public sealed class ES2_Quaternion : ES2UnsavedType { public ES2_Quaternion() : base(typeof(Quaternion)) {} }
public sealed class ES2_Mesh : ES2UnsavedType { public ES2_Mesh() : base(typeof(Mesh)) {} }
public sealed class ES2_Color : ES2UnsavedType { public ES2_Color() : base(typeof(Color)) {} }
public sealed class ES2_Color32 : ES2UnsavedType { public ES2_Color32() : base(typeof(Color32)) {} }
public sealed class ES2_Material : ES2UnsavedType { public ES2_Material() : base(typeof(Material)) {} }
public sealed class ES2_Bounds : ES2UnsavedType { public ES2_Bounds() : base(typeof(Bounds)) {} }
public sealed class ES2_Transform : ES2UnsavedType { public ES2_Transform() : base(typeof(Transform)) {} }
public sealed class ES2_BoxCollider : ES2UnsavedType { public ES2_BoxCollider() : base(typeof(BoxCollider)) {} }
public sealed class ES2_CapsuleCollider : ES2UnsavedType { public ES2_CapsuleCollider() : base(typeof(CapsuleCollider)) {} }
public sealed class ES2_SphereCollider : ES2UnsavedType { public ES2_SphereCollider() : base(typeof(SphereCollider)) {} }
public sealed class ES2_MeshCollider : ES2UnsavedType { public ES2_MeshCollider() : base(typeof(MeshCollider)) {} }
public sealed class ES2_Matrix4x4 : ES2UnsavedType { public ES2_Matrix4x4() : base(typeof(Matrix4x4)) {} }
public sealed class ES2_BoneWeight : ES2UnsavedType { public ES2_BoneWeight() : base(typeof(BoneWeight)) {} }
public sealed class ES2_SkinnedMeshRenderer : ES2UnsavedType { public ES2_SkinnedMeshRenderer() : base(typeof(SkinnedMeshRenderer)) {} }
public sealed class ES2_Enum : ES2UnsavedType { public ES2_Enum() : base(typeof(Enum)) {} }
