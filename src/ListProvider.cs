using Godot;


public partial class ListProvider : PanelContainer
{
    /// <summary>
    /// Labels are looked up in _Ready, so GetData must not run before the node enters the tree.
    /// </summary>
    private Label id;
    private Label name;
    private Label phone;
    private Label email;

    public ItemDescriptionManager itemDescriptionManager;

    public override void _Ready()
    {
        id = GetNode<Label>("Organizer/ID/Value");
        name = GetNode<Label>("Organizer/Name/Value");
        phone = GetNode<Label>("Organizer/Phone/Value");
        email = GetNode<Label>("Organizer/Email/Value");
    }

    //Se traen los datos del proveedor contenidos en un nodo de la lista.
    public void GetData(string newID, string newName, string newPhone, string newEmail)
    {
        id.Text = newID;
        name.Text = newName;
        phone.Text = newPhone;
        email.Text = newEmail;
    }

    //Se traen los datos del proveedor contenidos en un nodo de la lista al menú correspondiente.
    public void GetProviderDetails()
    {
        // The ID label text is parsed back to an int, so GetData must have been called with a
        // numeric ID first or this throws.
        itemDescriptionManager.GetProviderData(int.Parse(id.Text));
        itemDescriptionManager.PopupCentered();
    }
}
