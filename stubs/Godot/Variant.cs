// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): values. Only the members that the
// scripts in src/ call, with the engine's signatures; the engine itself is not on these machines.
using System;
using System.Globalization;
using System.Linq;

namespace Godot;

public enum Error
{
	Ok = 0,
	FileNotFound = 7,
	FileCantOpen = 12,
	FileCorrupt = 16,
	DoesNotExist = 33,
	ParseError = 43,
}

/// <summary>A value of any of the types the scripts pass through Call, Set, ConfigFile and the collections.</summary>
public readonly struct Variant : IEquatable<Variant>
{
	internal readonly object Obj;

	/// <summary>
	/// Values keep the C# type they arrive with, so an int stays an int and a float stays a float.
	/// The engine holds every integer as 64-bit and every float as double.
	/// </summary>
	internal Variant(object obj)
	{
		Obj = obj is Collections.IUntyped typed ? typed.Untyped : obj;
	}

	internal static Variant FromObject(object obj) => obj is Variant v ? v : new Variant(obj);

	public static implicit operator Variant(bool from) => new(from);
	public static implicit operator Variant(int from) => new(from);
	public static implicit operator Variant(long from) => new(from);
	public static implicit operator Variant(float from) => new(from);
	public static implicit operator Variant(double from) => new(from);
	public static implicit operator Variant(string from) => new(from);
	/// <summary>
	/// A StringName becomes a plain string here, while the engine keeps a separate StringName type.
	/// </summary>
	public static implicit operator Variant(StringName from) => new(from?.ToString());
	public static implicit operator Variant(byte[] from) => new(from);
	public static implicit operator Variant(string[] from) => new(from);
	public static implicit operator Variant(Collections.Array from) => new(from);
	public static implicit operator Variant(Collections.Dictionary from) => new(from);

	public static explicit operator bool(Variant from) => (bool)from.ConvertTo(typeof(bool));
	public static explicit operator int(Variant from) => (int)from.ConvertTo(typeof(int));
	public static explicit operator float(Variant from) => (float)from.ConvertTo(typeof(float));
	public static explicit operator string(Variant from) => (string)from.ConvertTo(typeof(string));
	public static explicit operator byte[](Variant from) => (byte[])from.ConvertTo(typeof(byte[]));
	public static explicit operator string[](Variant from) => (string[])from.ConvertTo(typeof(string[]));
	public static explicit operator Collections.Array(Variant from) => (Collections.Array)from.ConvertTo(typeof(Collections.Array));
	public static explicit operator Collections.Dictionary(Variant from) => (Collections.Dictionary)from.ConvertTo(typeof(Collections.Dictionary));

	public string AsString() => (string)this;
	public Collections.Dictionary AsGodotDictionary() => (Collections.Dictionary)this;

	/// <summary>Converts to a C# type the way the engine's marshalling does for a script's parameter.</summary>
	internal object ConvertTo(Type type)
	{
		if (type == typeof(Variant)) return this;
		if (Obj == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
		if (type.IsInstanceOfType(Obj)) return Obj;
		if (type == typeof(string)) return ToString();
		if (type == typeof(StringName)) return new StringName(ToString());
		if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(Obj, CultureInfo.InvariantCulture));
		if (type == typeof(bool) && Obj is not string) return Convert.ToDouble(Obj, CultureInfo.InvariantCulture) != 0;
		if (Obj is Collections.Array array && type.IsGenericType) return Activator.CreateInstance(type, array);
		if (Obj is Collections.Dictionary dict && type.IsGenericType) return Activator.CreateInstance(type, dict);
		if (Obj is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
		{
			if (Obj is bool flag && type != typeof(bool)) return Convert.ChangeType(flag ? 1 : 0, type, CultureInfo.InvariantCulture);
			return Convert.ChangeType(Obj, type, CultureInfo.InvariantCulture);
		}
		throw new InvalidCastException($"Variant of {Obj.GetType().Name} cannot become {type.Name}");
	}

	public override string ToString() => Obj switch
	{
		null => "<null>",
		bool b => b ? "true" : "false",
		string s => s,
		string[] list => "[" + string.Join(", ", list.Select(s => "\"" + s + "\"")) + "]",
		byte[] bytes => "[" + string.Join(", ", bytes) + "]",
		_ => Obj.ToString(),
	};

	public bool Equals(Variant other) => Equals(Obj, other.Obj);
	public override bool Equals(object obj) => obj is Variant other && Equals(other);
	public override int GetHashCode() => Obj?.GetHashCode() ?? 0;
}

public sealed class StringName : IEquatable<StringName>
{
	private readonly string value;

	public StringName() : this("") { }
	public StringName(string name) { value = name ?? ""; }

	public static implicit operator StringName(string from) => from == null ? null : new StringName(from);
	public static implicit operator string(StringName from) => from?.value;

	public static bool operator ==(StringName left, StringName right) => left?.value == right?.value;
	public static bool operator !=(StringName left, StringName right) => !(left == right);
	public static bool operator ==(StringName left, string right) => left?.value == right;
	public static bool operator !=(StringName left, string right) => !(left == right);
	public static bool operator ==(string left, StringName right) => left == right?.value;
	public static bool operator !=(string left, StringName right) => !(left == right);

	public bool Equals(StringName other) => other is not null && other.value == value;
	public override bool Equals(object obj) => obj is StringName other && Equals(other);
	public override int GetHashCode() => value.GetHashCode();
	public override string ToString() => value;
}

public sealed class NodePath
{
	private readonly string path;

	public NodePath(string path) { this.path = path ?? ""; }

	public static implicit operator NodePath(string from) => new(from);
	public static implicit operator string(NodePath from) => from?.path;

	public override string ToString() => path;
}

public struct Vector2 : IEquatable<Vector2>
{
	public float X;
	public float Y;

	public Vector2(float x, float y) { X = x; Y = y; }

	public bool Equals(Vector2 other) => X == other.X && Y == other.Y;
	public override bool Equals(object obj) => obj is Vector2 other && Equals(other);
	public override int GetHashCode() => HashCode.Combine(X, Y);
	public override string ToString() => $"({X}, {Y})";
}

public struct Color
{
	public float R;
	public float G;
	public float B;
	public float A;

	public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportAttribute : Attribute
{
	/// <summary>
	/// The hint and hint string are dropped here. In the engine they shape how the editor shows the
	/// property.
	/// </summary>
	public ExportAttribute(PropertyHint hint = PropertyHint.None, string hintString = "") { }
}

/// <summary>
/// Only None is defined, unlike the engine's full list of hints.
/// </summary>
public enum PropertyHint { None = 0 }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportCategoryAttribute : Attribute
{
	public ExportCategoryAttribute(string name) { }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportGroupAttribute : Attribute
{
	public ExportGroupAttribute(string name, string prefix = "") { }
}

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public sealed class ExportSubgroupAttribute : Attribute
{
	public ExportSubgroupAttribute(string name, string prefix = "") { }
}
