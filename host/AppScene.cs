// The scene the Unity editor held: the canvas with InterfaceManager and its pop-ups; each app adds
// its panels as prefab templates.
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Sets the player's identity, then builds the whole interface as a template canvas in code: the
/// interface manager, error handling, header, return button, loading modal, generic pop-up and
/// error panel. The owner or clinic builder then adds its panels, and the canvas is cloned into the
/// live one.
/// </summary>
public static class AppScene
{
    // What the player build sets: names (and so the data folder), platform and version.
    public static void Setup(bool owner)
    {
        // The owner flag picks both the product name and the reported platform: the owner build
        // passes as a mobile Android player, the clinic build as a desktop Linux player.
        Application.companyName = "GalraVo";
        Application.productName = owner ? "GalraVo" : "GalraVo Clinique";
        Application.platform = owner ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
        Application.isMobilePlatform = owner;
        // Keeps only the text before the first '+', so an informational version such as
        // 1.4.0+build5 becomes 1.4.0; a value without '+' stays whole.
        Application.version = typeof(AppScene).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion.Split('+')[0];
    }

    // Builds the scene and starts it; returns the live canvas.
    public static Transform Build(bool owner)
    {
        // Copies each file at the top level of the StreamingAssets folder beside the binary into
        // the streaming-assets path, overwriting older copies; subfolders are not copied.
        foreach (string page in Directory.GetFiles(Path.Combine(System.AppContext.BaseDirectory, "StreamingAssets")))
            File.Copy(page, Path.Combine(Application.streamingAssetsPath, Path.GetFileName(page)), true);

        GameObject canvas = EngineLoop.CreatePrefab("Canvas");
        InterfaceManager im = canvas.AddComponent<InterfaceManager>();
        canvas.AddComponent<GraphicRaycaster>();
        ErrorHandler errors = canvas.AddComponent<ErrorHandler>();
        canvas.AddComponent<TabNavigation>().findFirstSelectable = true;
        canvas.AddComponent<FramerateMonitor>();
        canvas.AddComponent<UserReportingConfigureOnly>();
        if (owner) canvas.AddComponent<ProcessDeepLinkMngr>();
        Ui.Add<EventSystem>("EventSystem", canvas.transform);
        im.isOwner = owner;
        im.loadingPanel = Ui.Panel("Démarrage");
        Ui.Text(im.loadingPanel.transform, "Titre", "GalraVo");
        im.panelsTransform = Ui.Go("Panels", canvas.transform).transform;

        im.headerGO = Ui.Add<FadingObject>("Entête", canvas.transform);
        im.headerGO.duration = 0.3f;
        Ui.Text(im.headerGO.transform, "Titre", "GalraVo");
        im.returnGO = Ui.Add<FadingObject>("Retour", canvas.transform);
        im.returnGO.duration = 0.3f;
        Ui.MakeButton(im.returnGO.gameObject, im.SeekReturn);

        im.loadingModal = Ui.Go("Chargement", canvas.transform, false);
        Ui.Text(im.loadingModal.transform, "Texte", "Chargement...");

        GenericPopUp popUp = Ui.Add<GenericPopUp>("PopUp", canvas.transform, false);
        popUp.titleTextObject = Ui.Text(popUp.transform, "Message");
        popUp.cancelButtonTextObject = Ui.Button(popUp.transform, "Annuler", popUp.CloseModal).GetComponentInChildren<TMP_Text>(true);
        popUp.validButtonTextObject = Ui.Button(popUp.transform, "Valider", popUp.ValidModal).GetComponentInChildren<TMP_Text>(true);
        im.genericPopUp = popUp;

        ErrorPanel errorPanel = Ui.Add<ErrorPanel>("Erreur", canvas.transform, false);
        errorPanel.errorTitlesTextObjects = new[] { Ui.Text(errorPanel.transform, "Titre") };
        errorPanel.errorCodeTextObject = Ui.Text(errorPanel.transform, "Code");
        errorPanel.errorMessageTextObject = Ui.Text(errorPanel.transform, "Détail");
        // The CSV asset is assigned before the private parse below is invoked on the panel.
        errorPanel.errorsCSVfile = Resources.Load<TextAsset>("errors");
        // The editor's "Parse csv" menu made the error table from the CSV.
        typeof(ErrorPanel).GetMethod("ParseCSVFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(errorPanel, null);
        Ui.Button(errorPanel.transform, "Fermer", () => errorPanel.gameObject.SetActive(false));
        errors.errorPanel = errorPanel;

        // The app's own panels join the template before it is cloned, so they are part of the live
        // copy.
        if (owner) OwnerScene.Build(im);
        else ClinicScene.Build(im);
        // Instantiate clones the template with every component and field set above, and references
        // between its own objects point into the clone; the clone's transform is returned.
        return Object.Instantiate(canvas).transform;
    }
}
