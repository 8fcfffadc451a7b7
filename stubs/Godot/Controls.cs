// Stand-in for the Godot engine's C# API (GodotSharp 4.4.1): the controls and windows the scripts
// use, as plain properties. No drawing: the renderer is not on these machines.
using System;
using System.Collections.Generic;

namespace Godot;

public partial class CanvasItem : Node
{
	public bool Visible { get; set; } = true;
	public Color Modulate { get; set; } = new Color(1, 1, 1, 1);
}

public partial class Control : CanvasItem
{
	public string TooltipText { get; set; } = "";

	/// <summary>
	/// Does nothing here; in the engine it gives this control keyboard focus.
	/// </summary>
	public void GrabFocus() { }
}

public partial class Container : Control { }
public partial class BoxContainer : Container { }
public partial class VBoxContainer : BoxContainer { }
public partial class HBoxContainer : BoxContainer { }
public partial class MarginContainer : Container { }
public partial class PanelContainer : Container { }
public partial class ScrollContainer : Container { }
public partial class Panel : Control { }

public partial class TabContainer : Container
{
	public int CurrentTab { get; set; }
}

public partial class Label : Control
{
	public string Text { get; set; } = "";
}

public partial class RichTextLabel : Control
{
	public string Text { get; set; } = "";
}

public partial class LineEdit : Control
{
	public delegate void TextChangedEventHandler(string newText);

	public event TextChangedEventHandler TextChanged;

	public string Text { get; set; } = "";
	public string PlaceholderText { get; set; } = "";
	public bool Editable { get; set; } = true;

	public void Clear() => Text = "";
	/// <summary>
	/// Does nothing here; the engine selects the whole text.
	/// </summary>
	public void SelectAll() { }
}

public partial class TextEdit : Control
{
	public string Text { get; set; } = "";
}

public partial class BaseButton : Control
{
	public event Action Pressed;

	public bool Disabled { get; set; }
	public bool ButtonPressed { get; set; }
}

public partial class Button : BaseButton
{
	public string Text { get; set; } = "";
}

public partial class CheckBox : Button { }

public partial class OptionButton : Button
{
	private readonly List<(string text, int id)> items = new();

	public int Selected { get; set; } = -1;
	public int ItemCount => items.Count;

	public void AddItem(string label, int id = -1)
	{
		items.Add((label, id < 0 ? items.Count : id));
		if (Selected < 0) Selected = 0;
	}

	public void Clear()
	{
		items.Clear();
		Selected = -1;
	}

	public int GetItemId(int idx) => idx >= 0 && idx < items.Count ? items[idx].id : -1;
	public string GetItemText(int idx) => idx >= 0 && idx < items.Count ? items[idx].text : "";
}

/// <summary>Bounds limit the value only once code sets them: the scene's own are not written.</summary>
public partial class Range : Control
{
	private double value;
	private double? minValue;
	private double? maxValue;

	public double MinValue
	{
		get => minValue ?? 0;
		set { minValue = value; this.value = Clamp(this.value); }
	}

	public double MaxValue
	{
		get => maxValue ?? 100;
		set { maxValue = value; this.value = Clamp(this.value); }
	}

	public bool AllowGreater { get; set; }
	public bool AllowLesser { get; set; }

	public double Value
	{
		get => value;
		// No step rounding happens here. The engine rounds the value to Step, so a SpinBox at its
		// default step of 1 turns 2.4 into 2, while this keeps 2.4.
		set => this.value = Clamp(value);
	}

	public void SetValueNoSignal(double value) => this.value = Clamp(value);

	private double Clamp(double v)
	{
		if (maxValue.HasValue && !AllowGreater && v > maxValue.Value) v = maxValue.Value;
		if (minValue.HasValue && !AllowLesser && v < minValue.Value) v = minValue.Value;
		return v;
	}
}

public partial class SpinBox : Range
{
	public bool Editable { get; set; } = true;
	public string Prefix { get; set; } = "";
	public string Suffix { get; set; } = "";
}

public partial class TextureRect : Control
{
	public Texture2D Texture { get; set; }
}

public partial class Viewport : Node { }

/// <summary>A window starts hidden, as the scenes keep their pop-ups; Popup shows it.</summary>
public partial class Window : Viewport
{
	public bool Visible { get; set; }
	public string Title { get; set; } = "";

	public void Popup() => Visible = true;
	/// <summary>
	/// Only shows the window; the engine also sizes it and centers it in its parent.
	/// </summary>
	public void PopupCentered() => Visible = true;
}

public partial class AcceptDialog : Window
{
	public string DialogText { get; set; } = "";
}

public partial class ConfirmationDialog : AcceptDialog { }
public partial class FileDialog : ConfirmationDialog { }
