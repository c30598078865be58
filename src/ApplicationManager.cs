/*
 * Each frame, the matching license manager, communication manager and software-information object
 * for Variables.Instance.CurrentExercise are activated, and the other two of each trio are
 * deactivated. The active one of each trio is then remembered. The remembered software information
 * is pushed to the main menu and the update-notification manager. OpenCurrentLicenseForm and
 * RefreshInputFile forward to whichever objects were selected last. Because the class runs under
 * ExecuteAlways, this switching also happens in the editor.
 */
using UnityEngine;
using LorreNix.Menu;
using LorreNix.QLM;

[ExecuteAlways]
public class ApplicationManager : MonoBehaviour
{
    [Header("Menu")]
    public MainMenu MainMenu;
    public UpdateNotificationManager UpdateNotifManager;

    [Header("Communication Manager Handler")]
    public CommunicationManagerHandler SOTCommunicationManager;
    public CommunicationManagerHandler CTSIBVRCommunicationManager;
    public CommunicationManagerHandler hCTSIBCommunicationManager;

    [Header("Software Informations")]
    public SoftwareInformations SOTSoftwareInformations;
    public SoftwareInformations CTSIBVRSoftwareInformations;
    public SoftwareInformations HCTSIBSoftwareInformations;

    [Header("QLM License Manager")]
    public QLMLicenseManager SOTLicenseManager;
    public QLMLicenseManager CTSIBVRLicenseManager;
    public QLMLicenseManager HCTSIBLicenseManager;

    private SoftwareInformations currentSoftwareInformations;
    private CommunicationManagerHandler currentCommunicationManager;
    private QLMLicenseManager currentQLMLicenseManager;

    /// <summary>
    /// The order matters: the three Enable calls must run before SetMenuInformations, or the menus
    /// would receive the previous frame's software information.
    /// </summary>
    void Update()
    {
        EnableCurrentQLMLicenseManager();
        EnableCurrentCommunicationmanager();
        EnableCurrentSoftwareInformations();

        SetMenuInformations();
    }

    private void SetMenuInformations()
    {
        MainMenu.softwareInformations = currentSoftwareInformations;
        UpdateNotifManager.softwareInformations = currentSoftwareInformations;
    }

    private void EnableCurrentCommunicationmanager()
    {        
        SOTCommunicationManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.SOT);
        CTSIBVRCommunicationManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.CTSIB_VR);
        hCTSIBCommunicationManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB);

        // activeSelf was just set above, so the first active handler wins. If the exercise matches
        // none of the three, all are inactive and the chain falls through to the hCTSIB handler
        // anyway.
        currentCommunicationManager = SOTCommunicationManager.gameObject.activeSelf ? SOTCommunicationManager : CTSIBVRCommunicationManager.gameObject.activeSelf ? CTSIBVRCommunicationManager : hCTSIBCommunicationManager;
    }

    private void EnableCurrentSoftwareInformations()
    {
        SOTSoftwareInformations.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.SOT);
        CTSIBVRSoftwareInformations.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.CTSIB_VR);
        HCTSIBSoftwareInformations.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB);

        currentSoftwareInformations = SOTSoftwareInformations.gameObject.activeSelf ? SOTSoftwareInformations : CTSIBVRSoftwareInformations.gameObject.activeSelf ? CTSIBVRSoftwareInformations : HCTSIBSoftwareInformations;
    }

    private void EnableCurrentQLMLicenseManager()
    {
        SOTLicenseManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.SOT);
        CTSIBVRLicenseManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.CTSIB_VR);
        HCTSIBLicenseManager.gameObject.SetActive(Variables.Instance.CurrentExercise == Variables.Exercises.hCTSIB);

        currentQLMLicenseManager = SOTLicenseManager.gameObject.activeSelf ? SOTLicenseManager : CTSIBVRLicenseManager.gameObject.activeSelf ? CTSIBVRLicenseManager : HCTSIBLicenseManager;
    }

    /// <summary>
    /// This uses the license manager chosen in the latest Update; before any Update has run, this
    /// private field is still null.
    /// </summary>
    public void OpenCurrentLicenseForm()
    {
        currentQLMLicenseManager.OpenLicenseForm();
    }

    /// <summary>
    /// This forwards to the communication handler selected for the current exercise in the last
    /// Update.
    /// </summary>
    public void RefreshInputFile()
    {
        currentCommunicationManager.RefreshInputFile();
    }
}
