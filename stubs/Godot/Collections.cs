// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): Godot.Collections. The typed
// collections wrap an untyped one, as the engine's do, so either form passes through a Variant.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Godot.Collections;

internal interface IUntyped
{
	object Untyped { get; }
}

public sealed class Array : IEnumerable<Variant>
{
	private readonly List<Variant> items = new();

	public Array() { }

	public Variant this[int index]
	{
		get => items[index];
		set => items[index] = value;
	}

	public int Count => items.Count;

	public void Add(Variant item) => items.Add(item);

	public IEnumerator<Variant> GetEnumerator() => items.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public override string ToString() => "[" + string.Join(", ", items) + "]";
}

public sealed class Array<T> : IEnumerable<T>, IUntyped
{
	private readonly Array underlying;

	public Array() : this(new Array()) { }
	public Array(Array array) { underlying = array; }

	object IUntyped.Untyped => underlying;

	public static implicit operator Variant(Array<T> from) => new(from);

	public T this[int index]
	{
		get => (T)underlying[index].ConvertTo(typeof(T));
		set => underlying[index] = Variant.FromObject(value);
	}

	public int Count => underlying.Count;

	public void Add(T item) => underlying.Add(Variant.FromObject(item));

	public IEnumerator<T> GetEnumerator() => underlying.Select(v => (T)v.ConvertTo(typeof(T))).GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public override string ToString() => underlying.ToString();
}

/// <summary>Keeps its keys in the order they were first added, as the engine's does.</summary>
public sealed class Dictionary : IEnumerable<KeyValuePair<Variant, Variant>>
{
	private readonly List<Variant> keys = new();
	private readonly System.Collections.Generic.Dictionary<Variant, Variant> values = new();

	public Dictionary() { }

	public Variant this[Variant key]
	{
		get => values[key];
		set
		{
			if (!values.ContainsKey(key)) keys.Add(key);
			values[key] = value;
		}
	}

	public ICollection<Variant> Keys => keys.ToList();
	public int Count => keys.Count;

	/// <summary>
	/// Overwrites an existing key here, whereas the engine's Add throws ArgumentException when the
	/// key is already present.
	/// </summary>
	public void Add(Variant key, Variant value) => this[key] = value;

	public IEnumerator<KeyValuePair<Variant, Variant>> GetEnumerator() =>
		keys.Select(k => new KeyValuePair<Variant, Variant>(k, values[k])).GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

	public override string ToString() => "{ " + string.Join(", ", this.Select(p => $"{p.Key}: {p.Value}")) + " }";
}

public sealed class Dictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IUntyped
{
	private readonly Dictionary underlying;

	public Dictionary() : this(new Dictionary()) { }
	public Dictionary(Dictionary dictionary) { underlying = dictionary; }

	object IUntyped.Untyped => underlying;

	public static implicit operator Variant(Dictionary<TKey, TValue> from) => new(from);

	public TValue this[TKey key]
	{
		get => (TValue)underlying[Variant.FromObject(key)].ConvertTo(typeof(TValue));
		set => underlying[Variant.FromObject(key)] = Variant.FromObject(value);
	}

	public int Count => underlying.Count;

	/// <summary>
	/// Overwrites an existing key, as the untyped Add does here, whereas the engine throws for a
	/// key that is already present.
	/// </summary>
	public void Add(TKey key, TValue value) => this[key] = value;

	public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() => underlying
		.Select(p => new KeyValuePair<TKey, TValue>((TKey)p.Key.ConvertTo(typeof(TKey)), (TValue)p.Value.ConvertTo(typeof(TValue))))
		.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
