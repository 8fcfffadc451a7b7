// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): objects, nodes and the scene tree.
// Calls by name find C# members as the engine's generated bindings do; where the engine prints an
// error and returns, this prints the same kind of line and returns.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Godot;

public partial class GodotObject
{
	private static long lastId;
	private readonly long instanceId = Interlocked.Increment(ref lastId);

	public virtual void _Notification(int what) { }

	public Variant Call(StringName method, params Variant[] args)
	{
		MethodInfo target = FindMethod(method, args.Length);
		if (target == null)
		{
			GD.PrintErr($"ERROR: Invalid call. Nonexistent function '{method}' in base '{GetType().Name}'.");
			return default;
		}
		ParameterInfo[] parameters = target.GetParameters();
		object[] values = parameters.Select((p, i) => i < args.Length ? args[i].ConvertTo(p.ParameterType) : p.DefaultValue).ToArray();
		object result;
		try
		{
			result = target.Invoke(this, values);
		}
		catch (TargetInvocationException e) when (e.InnerException != null)
		{
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			throw;
		}
		return target.ReturnType == typeof(void) ? default : Variant.FromObject(result);
	}

	public Variant CallDeferred(StringName method, params Variant[] args)
	{
		MessageQueue.Push(() => Call(method, args));
		return default;
	}

	public void Set(StringName property, Variant value)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		if (GetType().GetProperty(property, flags) is { } prop)
			prop.SetValue(this, value.ConvertTo(prop.PropertyType));
		else if (GetType().GetField(property, flags) is { } field)
			field.SetValue(this, value.ConvertTo(field.FieldType));
		else
			GD.PrintErr($"ERROR: Invalid set of property '{property}' on '{GetType().Name}'.");
	}

	public Error EmitSignal(StringName signal, params Variant[] args)
	{
		string name = PascalCase(signal);
		for (Type type = GetType(); type != null; type = type.BaseType)
		{
			FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
			{
				var handler = (Delegate)field.GetValue(this);
				ParameterInfo[] parameters = field.FieldType.GetMethod("Invoke").GetParameters();
				handler?.DynamicInvoke(parameters.Select((p, i) => args[i].ConvertTo(p.ParameterType)).ToArray());
				return Error.Ok;
			}
		}
		GD.PrintErr($"ERROR: Can't emit non-existing signal \"{signal}\".");
		return Error.DoesNotExist;
	}

	private MethodInfo FindMethod(string name, int argCount)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		foreach (string candidate in new[] { name, PascalCase(name) })
		{
			MethodInfo found = GetType().GetMethods(flags).FirstOrDefault(m => m.Name == candidate
				&& m.GetParameters().Length >= argCount
				&& m.GetParameters().Skip(argCount).All(p => p.IsOptional));
			if (found != null) return found;
		}
		return null;
	}

	private static string PascalCase(string snake) =>
		string.Concat(snake.Split('_').Select(part => part.Length == 0 ? "" : char.ToUpperInvariant(part[0]) + part.Substring(1)));

	public override string ToString() => $"<{GetType().Name}#{instanceId}>";
}

/// <summary>The engine's queue of deferred calls; await continuations of node code land here too.</summary>
internal static class MessageQueue
{
	private static readonly ConcurrentQueue<Action> queue = new();

	public static void Push(Action call) => queue.Enqueue(call);

	public static void Clear() => queue.Clear();

	public static void Flush()
	{
		for (int i = 0; i < 100000 && queue.TryDequeue(out Action call); i++)
			call();
	}
}

internal sealed class FrameSynchronizationContext : SynchronizationContext
{
	public override void Post(SendOrPostCallback d, object state) => MessageQueue.Push(() => d(state));
	public override void Send(SendOrPostCallback d, object state) => d(state);
}

public partial class Node : GodotObject
{
	public const long NotificationWMCloseRequest = 1006;

	private readonly System.Collections.Generic.List<Node> children = new();
	private Node parent;
	private SceneTree tree;
	private bool isReady;
	private bool? processing;
	private bool queuedForDeletion;
	internal bool madeByLookup;

	public StringName Name { get; set; } = "";
	public string SceneFilePath { get; set; } = "";

	public virtual void _Ready() { }
	public virtual void _Process(double delta) { }

	public SceneTree GetTree() => tree;
	public Node GetParent() => parent;
	public bool IsInsideTree() => tree != null;
	public bool IsQueuedForDeletion() => queuedForDeletion;

	public void AddChild(Node node, bool forceReadableName = false)
	{
		if (node == null || node.parent != null)
		{
			GD.PrintErr("ERROR: Can't add child, it is null or already has a parent.");
			return;
		}
		// Siblings may share a name here. The engine renames a newly added child whose name is
		// already taken, so its sibling names stay unique.
		if (string.IsNullOrEmpty(node.Name)) node.Name = node.GetType().Name;
		node.parent = this;
		children.Add(node);
		if (tree != null)
		{
			node.EnterTree(tree);
			node.PropagateReady();
		}
	}

	public void RemoveChild(Node node)
	{
		if (node == null || node.parent != this)
		{
			GD.PrintErr("ERROR: Cannot remove child, it is not a child of this node.");
			return;
		}
		children.Remove(node);
		node.parent = null;
		node.ExitTree();
	}

	public void MoveChild(Node childNode, int toIndex)
	{
		if (childNode == null)
		{
			GD.PrintErr("ERROR: Parameter \"p_child\" is null.");
			return;
		}
		if (childNode.parent != this)
		{
			GD.PrintErr("ERROR: Child is not a child of this node.");
			return;
		}
		children.Remove(childNode);
		if (toIndex < 0) toIndex += children.Count + 1;
		children.Insert(Math.Clamp(toIndex, 0, children.Count), childNode);
	}

	/// <summary>
	/// An out-of-range index throws here; the engine prints an error and returns null.
	/// </summary>
	public Node GetChild(int idx, bool includeInternal = false) => children[idx < 0 ? children.Count + idx : idx];
	public int GetChildCount(bool includeInternal = false) => children.Count;
	public Collections.Array<Node> GetChildren(bool includeInternal = false)
	{
		var list = new Collections.Array<Node>();
		foreach (Node child in children) list.Add(child);
		return list;
	}

	public void QueueFree()
	{
		queuedForDeletion = true;
		SceneTree.queuedForDeletion.Add(this);
	}

	public void SetProcess(bool enable) => processing = enable;
	public bool IsProcessing() => processing ?? OverridesProcess();

	public void PropagateNotification(int what)
	{
		_Notification(what);
		foreach (Node child in children.ToList()) child.PropagateNotification(what);
	}

	public T GetNode<T>(NodePath path) where T : class
	{
		string text = path;
		Node node = this;
		if (text.StartsWith("/root"))
		{
			node = tree.Root;
			text = text.Substring("/root".Length);
		}
		string[] parts = text.Split('/', StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < parts.Length; i++)
		{
			bool last = i == parts.Length - 1;
			if (parts[i] == ".") continue;
			if (parts[i] == "..")
			{
				node = node.parent;
				continue;
			}
			Node next = node.children.FirstOrDefault(c => c.Name == parts[i]);
			Type wanted = last ? typeof(T) : typeof(Node);
			if (next == null)
			{
				// A missing node is created here, of the requested type, and added under the path.
				// The engine instead prints a "Node not found" error, and GetNode<T> returns null.
				next = (Node)Activator.CreateInstance(wanted);
				next.Name = parts[i];
				next.madeByLookup = true;
				node.AddChild(next);
			}
			else if (last && next is not T && next.madeByLookup && next.GetType() == typeof(Node))
			{
				next = node.Replace(next, (Node)Activator.CreateInstance(wanted));
			}
			node = next;
		}
		return (T)(object)node;
	}

	/// <summary>Puts a node in the place of a plain one that a look-up made, keeping its children.</summary>
	private Node Replace(Node old, Node replacement)
	{
		int index = children.IndexOf(old);
		replacement.Name = old.Name;
		replacement.madeByLookup = true;
		foreach (Node child in old.children.ToList())
		{
			old.RemoveChild(child);
			replacement.AddChild(child);
		}
		RemoveChild(old);
		AddChild(replacement);
		MoveChild(replacement, index);
		return replacement;
	}

	internal System.Collections.Generic.IEnumerable<Node> SelfAndDescendants()
	{
		yield return this;
		foreach (Node child in children.ToList())
			foreach (Node node in child.SelfAndDescendants())
				yield return node;
	}

	internal void EnterTree(SceneTree newTree)
	{
		tree = newTree;
		foreach (Node child in children.ToList()) child.EnterTree(newTree);
	}

	private void ExitTree()
	{
		tree = null;
		foreach (Node child in children.ToList()) child.ExitTree();
	}

	internal void PropagateReady()
	{
		foreach (Node child in children.ToList())
			if (child.tree != null) child.PropagateReady();
		if (!isReady && tree != null)
		{
			isReady = true;
			_Ready();
		}
	}

	internal void Free()
	{
		// Free only detaches the node from its parent and the tree, so the object stays usable.
		// The engine deletes it, and later use of that instance fails.
		parent?.RemoveChild(this);
		ExitTree();
	}

	private bool OverridesProcess() =>
		GetType().GetMethod(nameof(_Process), new[] { typeof(double) }).DeclaringType != typeof(Node);
}

public partial class SceneTree : GodotObject
{
	internal static readonly System.Collections.Generic.List<Node> queuedForDeletion = new();
	private static readonly FrameSynchronizationContext frameContext = new();
	private string pendingScene;

	public Window Root { get; } = new Window { Name = "root", Visible = true };
	public Node CurrentScene { get; set; }

	/// <summary>Stand-in member: set once Quit was called; the host stops running frames then.</summary>
	public bool HasQuit { get; private set; }

	/// <summary>Stand-in member: a new tree, as a new start of the engine makes it, on this thread.</summary>
	public SceneTree()
	{
		MessageQueue.Clear();
		queuedForDeletion.Clear();
		SynchronizationContext.SetSynchronizationContext(frameContext);
		Root.EnterTree(this);
	}

	public Error ChangeSceneToFile(string path)
	{
		// Any path is accepted and Ok returned, with loading put off to the next RunFrame. The
		// engine loads the scene at once and returns an error if it cannot be loaded.
		pendingScene = path;
		return Error.Ok;
	}

	public Error ReloadCurrentScene() => ChangeSceneToFile(CurrentScene.SceneFilePath);

	public void Quit(int exitCode = 0) => HasQuit = true;

	/// <summary>Stand-in member: loads a scene and makes it the current one, as the engine does at start.</summary>
	public void StartScene(string path)
	{
		Node scene = GD.Load<PackedScene>(path).Instantiate();
		Root.AddChild(scene);
		CurrentScene = scene;
	}

	/// <summary>
	/// Stand-in member: runs one frame: _Process on the nodes that process, the deferred calls and
	/// await continuations, then frees the queued nodes, then makes a pending scene change.
	/// </summary>
	public void RunFrame(double delta = 1.0 / 60)
	{
		SynchronizationContext.SetSynchronizationContext(frameContext);
		foreach (Node node in Root.SelfAndDescendants().ToList())
			if (node.IsInsideTree() && !node.IsQueuedForDeletion() && node.IsProcessing())
				node._Process(delta);
		MessageQueue.Flush();
		foreach (Node node in queuedForDeletion.ToList()) node.Free();
		queuedForDeletion.Clear();
		if (pendingScene != null)
		{
			string path = pendingScene;
			pendingScene = null;
			CurrentScene?.Free();
			StartScene(path);
		}
	}
}
