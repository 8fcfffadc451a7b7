/*
 * Runs a step-by-step activation wizard on a panel. At step 0 it checks a two-part key, and at
 * step 1 it takes the owner name and organization and shows a product ID. AddIndex and ReduceIndex
 * move currentIndex forward or back, and AdjustContent matches the tabs and back button to it.
 * EndActivation saves the collected values to an encrypted config file and switches global state
 * from demo to activated.
 */
using Godot;

public partial class ActivationScreen : Panel
{
    private string firstDigit, secondDigit;
    private string ownerName;
    private string ownerOrganization;
    private string fullKey;
    /// <summary>
    /// Current wizard step, from 0 to 2; it is also used directly as the content tab index.
    /// </summary>
    private int currentIndex;

    // ==========================================
    // REFERENCIAS DE INTERFAZ
    // ==========================================
    [Export] private TabContainer content;
    [Export] private LineEdit firstDigitsInput;
    [Export] private LineEdit secondDigitsInput;
    [Export] private LineEdit nameInput;
    [Export] private LineEdit organizationInput;
    [Export] private Label productIDLabel;
    [Export] private Button backButton;
    [Export] private TabContainer buttonNavigation;

    // ==========================================
    // REFERENCIAS DEL SISTEMA Y DEMO
    // ==========================================
    [Export] private MainProgram mainProgram;
    [Export] private DemoLimiter demoLimiter; 

    #region Activation
    public void AddIndex()
    {
        if (currentIndex == 0)
        {
            GD.Print("Verifying key");
            if (GlobalManager.VerifyKey(firstDigitsInput.Text, secondDigitsInput.Text))
            {
                // The key is stored as both parts joined by a hyphen, and only after they pass
                // verification.
                fullKey = firstDigitsInput.Text + "-" + secondDigitsInput.Text;
                currentIndex++;
                AdjustContent();
            }
            else
            {
                mainProgram.eventWindow.ShowError("ACTV_ERR_KEY", "ACTV_ERR_KEY_DESC");
            }
        }
        else if (currentIndex == 1)
        {
            // Only the name is required; an empty organization is accepted.
            if (nameInput.Text != string.Empty)
            {
                currentIndex++;
                ownerName = nameInput.Text;
                ownerOrganization = organizationInput.Text;

                GlobalManager.registeredOwner = ownerName;
                GlobalManager.registeredOrganization = ownerOrganization;
                GlobalManager.productKey = fullKey;
                productIDLabel.Text = GlobalManager.GetPID(true);
                AdjustContent();
            }
            else
            {
                mainProgram.eventWindow.ShowWarning("ACTV_ERR_NAME", "ACTV_ERR_NAME_DESC");
            }
        }
    }

    public void ReduceIndex()
    {
        // At the first step the back button acts as cancel instead of stepping back.
        if (currentIndex == 0)
        {
            CancelActivation();
        }
        else
        {
            currentIndex--;
            AdjustContent();
        }
    }

    private void AdjustContent()
    {
        switch (currentIndex)
        {
            case 0: backButton.Text = "ACT_CANCEL"; break;
            case 1: backButton.Text = "ACT_BACK"; break;
            // Step 2 moves buttonNavigation forward one tab from wherever it is, instead of
            // setting a fixed tab.
            case 2: buttonNavigation.CurrentTab++; break;
        }
        content.CurrentTab = currentIndex;
    }

    public void EndActivation()
    {
        // This relies on AddIndex having already filled fullKey, ownerName and ownerOrganization.
        WriteBootFile();
        GlobalManager.productKey = fullKey;
        
        GlobalManager.isDemoMode = false;
        GlobalManager.isTrialActive = false;
        GlobalManager.isActivated = true;

        demoLimiter.DisableDemo();

        Visible = false;
    }
    
    private void WriteBootFile()
    {
        ConfigFile config = new ConfigFile();

        config.SetValue("Boot", "cd-key", fullKey);
        config.SetValue("Boot", "owner", ownerName);
        config.SetValue("Boot", "organization", ownerOrganization);
        config.SetValue("Boot", "hash", GlobalManager.HashDate(false, ""));

        config.SaveEncryptedPass("user://boot.bin", "MES-Boot");
    }
    #endregion

    public void CancelActivation()
    {
        // Only the inputs are cleared; currentIndex and the stored fields keep their values.
        Visible = false;
        firstDigitsInput.Text = "";
        secondDigitsInput.Text = "";
        nameInput.Text = "";
        organizationInput.Text = "";
    }
}
