/*
 * Runs a provider-management screen with register, update, delete and list sections, moving text
 * between exported input widgets and GlobalManager's provider records. Update and delete each take
 * two steps: a search looks up an ID, copies the record's fields into edit widgets and switches
 * that section's TabContainer to tab 1, then the confirm action writes through GlobalManager and
 * the matching cancel method returns to tab 0 and empties the inputs. updateProviderOriginalID
 * carries the searched ID from SearchProviderModify to UpdateProvider, so the search must run
 * first. Outcomes are reported through mainProgram.eventWindow using message keys.
 */
using Godot;
using System;

public partial class ProvidersMenu : MarginContainer{
	public PackedScene providerListing = (PackedScene)GD.Load("res://Prefabs/ListProvider.tscn");

	[ExportCategory("RegisterProviders")]
	[Export]
	private SpinBox registerProviderID;
	[Export]
	private LineEdit registerProviderName;
	[Export]
	private LineEdit registerProviderPhone;
	[Export]
	private LineEdit registerProviderAddress;
	[Export]
	private LineEdit registerProviderEmail;
	[Export]
	private LineEdit registerProviderBanking;
	[Export]
	private TextEdit registerProviderNotes;

	[ExportCategory("UpdateProviders")]
	private Int64 updateProviderOriginalID;
	[Export]
	private TabContainer updateProviderMenu;
	[Export]
	public LineEdit updateProviderSearchInput;
	[Export]
	private SpinBox updateProviderID;
	[Export]
	private LineEdit updateProviderName;
	[Export]
	private LineEdit updateProviderPhone;
	[Export]
	private LineEdit updateProviderAddress;
	[Export]
	private LineEdit updateProviderEmail;
	[Export]
	private LineEdit updateProviderBanking;
	[Export]
	private TextEdit updateProviderNotes;

	[ExportCategory("DeleteProviders")]
	[Export]
	private TabContainer deleteProviderMenu;
	[Export]
	private LineEdit deleteProviderSearchInput;
	[Export]
	private SpinBox deleteProviderID;
	[Export]
	private LineEdit deleteProviderName;
	[Export]
	private LineEdit deleteProviderPhone;
	[Export]
	private LineEdit deleteProviderAddress;
	[Export]
	private LineEdit deleteProviderEmail;
	[Export]
	private LineEdit deleteProviderBanking;
	[Export]
	private TextEdit deleteProviderNotes;

	[ExportCategory("Misc")]
	[Export]
	private MainProgram mainProgram;
	[Export]
	private Node providerListMenu;
	public byte[] imageBuffer;

	//Register Providers

	public void RegisterProvider(){
		// A record is written only when no provider exists under this ID; otherwise the critical
		// error is shown and the typed fields are kept. SpinBox.Value is a double, so a whole
		// value such as 42 is passed as the text "42".
		if(!GlobalManager.DoesProviderExist(registerProviderID.Value.ToString())){
			GlobalManager.RegisterProviderToDataBase(
				registerProviderID.Value.ToString(), 
				registerProviderName.Text,
				registerProviderPhone.Text,
				registerProviderEmail.Text,
				registerProviderNotes.Text,
				registerProviderAddress.Text,
				registerProviderBanking.Text
				);

            // Only ID, name, phone, email and notes are reset here, so address and banking keep
            // their text.
            registerProviderID.Value = 0;
            registerProviderName.Text = "";
            registerProviderPhone.Text = "";
            registerProviderEmail.Text = "";
            registerProviderNotes.Text = "";

			mainProgram.eventWindow.ShowMessage("MSG_TITLE_4", "MSG_DESC_4");
		} else {
			mainProgram.eventWindow.ShowCritical("ERR_TITLE_1", "ERR_DESC_3");
		}
	}

	public void RegisterProviderClearFields(){
        registerProviderID.Value = 0;
        registerProviderName.Text = "";
        registerProviderPhone.Text = "";
        registerProviderEmail.Text = "";
        registerProviderNotes.Text = "";
    }

	//Update Providers

	public void SearchProviderModify(){
		if(GlobalManager.DoesProviderExist(updateProviderSearchInput.Text)){
			// Int64.Parse throws if the text is not a whole number within Int64 range; it runs
			// only after DoesProviderExist has accepted the same text.
			updateProviderOriginalID = Int64.Parse(updateProviderSearchInput.Text);

            // Fields are read by position: 0 ID, 1 name, 2 phone, 3 email, 4 notes, 5 address, 6
            // banking.
            string[] searchResult = GlobalManager.GetProvider(updateProviderSearchInput.Text);
			updateProviderID.Value = Int64.Parse(searchResult[0]);
			updateProviderName.Text = searchResult[1];
            updateProviderPhone.Text = searchResult[2];
            updateProviderEmail.Text = searchResult[3];
            updateProviderNotes.Text = searchResult[4];
            updateProviderAddress.Text = searchResult[5];
            updateProviderBanking.Text = searchResult[6];

			// Tab 1 holds the edit form; CancelUpdateProvider switches back to tab 0.
			updateProviderMenu.CurrentTab = 1;
		} else {
			mainProgram.eventWindow.ShowWarning("ERR_TITLE_3", "ERR_DESC_4");
		}
	}

	public void UpdateProvider(){
		// If the original ID no longer exists, nothing is written, no message is shown and the
		// form stays on the edit tab.
		if(GlobalManager.DoesProviderExist(updateProviderOriginalID.ToString())){
			GlobalManager.UpdateProviderToDataBase(
				updateProviderOriginalID.ToString(),
			    updateProviderID.Value.ToString(),
				updateProviderName.Text,
				updateProviderPhone.Text,
				updateProviderEmail.Text,
                updateProviderNotes.Text,
                updateProviderAddress.Text,
                updateProviderBanking.Text
			);

			// Runs after the write, because the write reads its values from these widgets.
			CancelUpdateProvider();
            mainProgram.eventWindow.ShowMessage("MSG_TITLE_5", "MSG_DESC_5");
        }
	}

	public void UpdateProviderClearFields(){
		updateProviderID.Value = 0;
		updateProviderName.Text = "";
		updateProviderPhone.Text = "";
		updateProviderEmail.Text = "";
        updateProviderNotes.Text = "";
    }

	public void CancelUpdateProvider(){
		updateProviderMenu.CurrentTab = 0;
		updateProviderSearchInput.Text = "";
		UpdateProviderClearFields();
	}

	//Delete Providers

	public void SearchProviderDelete(){
		if (GlobalManager.DoesProviderExist(deleteProviderSearchInput.Text)){
			string[] provider = GlobalManager.GetProvider(deleteProviderSearchInput.Text);
			deleteProviderID.Value = Int64.Parse(provider[0]);
			deleteProviderName.Text = provider[1];
            deleteProviderPhone.Text = provider[2];
            deleteProviderEmail.Text = provider[3];
            deleteProviderNotes.Text = provider[4];

            deleteProviderMenu.CurrentTab = 1;
		} else {
            mainProgram.eventWindow.ShowWarning("ERR_TITLE_3", "ERR_DESC_4");
        }
	}

	public void DeleteProvider(){
		// The ID comes from the SpinBox filled by SearchProviderDelete, not from the search text,
		// and no existence check is made at this point.
		GlobalManager.DeleteProviderFromDataBase(deleteProviderID.Value.ToString());

        CancelDeleteProvider();
        mainProgram.eventWindow.ShowMessage("MSG_TITLE_6", "MSG_DESC_6");
    }

    public void DeleteProviderClearFields()
    {
        deleteProviderID.Value = 0;
        deleteProviderName.Text = "";
        deleteProviderPhone.Text = "";
        deleteProviderEmail.Text = "";
        deleteProviderNotes.Text = "";
    }

	public void CancelDeleteProvider(){
        deleteProviderMenu.CurrentTab = 0;
		deleteProviderSearchInput.Text = "";
		DeleteProviderClearFields();
	}

	public void ListAllProviders(){
		string[][] items = GlobalManager.GetAllProviders();

		// QueueFree removes the old rows at the end of the frame, so for the rest of this call
		// they remain children alongside the new rows.
		foreach(Node child in providerListMenu.GetChildren()){
			child.QueueFree();
		}

		foreach (string[] item in items){
			// Each record becomes a row from the prefab, added to the tree before GetData receives
			// the record's first four fields; an empty result leaves the list empty.
			ListProvider itemInstance = (ListProvider)providerListing.Instantiate();

			providerListMenu.AddChild(itemInstance);

			itemInstance.itemDescriptionManager = mainProgram.itemDescriptionWindow;
			itemInstance.GetData(item[0], item[1], item[2], item[3]);
        }
	}
}
