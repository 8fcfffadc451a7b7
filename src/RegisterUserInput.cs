/*
 * Exposes one row's full-name, user-name and password fields and its admin checkbox.
 */
using Godot;

public partial class RegisterUserInput : HBoxContainer
{
	[Export] public LineEdit fullName;
	[Export] public LineEdit userName;
	[Export] public LineEdit password;
	[Export] public CheckBox isAdmin;
}
