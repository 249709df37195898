// The clinic app's panels, as prefab templates wired as the missing scene wired them.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the clinic app's panels on the interface manager: login, sign-up and password reset, then
/// a dashboard with six tabs. Each panel's component is added first, and its form fields, buttons
/// and templates are then assigned to it. The live consultation panel is built before the
/// appointment cards so their start button can open it, and a single password confirmation pop-up
/// is shared by the account, price and tariff-module components. Templates built here serve as the
/// prefabs that listers and pop-ups clone.
/// </summary>
public static class ClinicScene
{
    public static void Build(InterfaceManager im)
    {
        // Sign-up and reset both return to login; the manager shows login first and treats the
        // dashboard as the main panel.
        CustomPanel login = Ui.Panel("Connexion"), signup = Ui.Panel("Inscription"), reset = Ui.Panel("Mot de passe oublié");
        CustomPanel dashboard = Ui.Panel("Tableau de bord", true);
        im.firstPanel = login;
        im.truePanel = dashboard;
        signup.returnPanel = reset.returnPanel = login.gameObject;

        Connexion connexion = login.gameObject.AddComponent<Connexion>();
        Ui.Text(login.transform, "Titre", "Espace clinique");
        // Ui.Form must run before the next line, which reads the password field from the keys it
        // registered.
        Ui.Form(connexion, login.transform, "email", "password");
        Ui.Add<TogglePassword>("Afficher", connexion.inputsKeys["password"].transform);
        connexion.dashboardPanel = dashboard;
        // Login sends its request; the dashboard given above is where connexion leads.
        Ui.Button(login.transform, "Se connecter", connexion.PrepareRequest);
        Ui.Nav(login.transform, "Mot de passe oublié", reset);
        Ui.Nav(login.transform, "Créer un compte", signup);

        Inscription inscription = signup.gameObject.AddComponent<Inscription>();
        Ui.Text(signup.transform, "Titre", "Inscription de votre clinique");
        // Two Form calls fill one component's keys, with the confirmation field placed between the
        // account and address fields.
        Ui.Form(inscription, signup.transform, "name", "phone", "email", "password");
        inscription.secondPassword = Ui.Field(signup.transform, "confirmation", true);
        Ui.Form(inscription, signup.transform, "address_1", "address_2", "zipCode", "city", "registrationNumber",
            "bankName", "bankAccountName", "bankAccountIBAN", "bankAccountBIC");
        inscription.partnersDropdown = Ui.Dropdown(signup.transform, "partenaire");
        Ui.Button(signup.transform, "Valider l'inscription", inscription.PrepareRequest);
        // A successful sign-up triggers the Annuler button's navigation back to login.
        inscription.success.AddListener(Ui.Nav(signup.transform, "Annuler", login, true).LoadScreen);

        ReinitialiserMDPClinic resetForm = reset.gameObject.AddComponent<ReinitialiserMDPClinic>();
        Ui.Text(reset.transform, "Titre", "Réinitialiser votre mot de passe");
        Ui.Form(resetForm, reset.transform, "email");
        Ui.Button(reset.transform, "Envoyer", resetForm.PrepareRequest);
        // A successful reset request likewise navigates back to login.
        resetForm.success.AddListener(Ui.Nav(reset.transform, "Annuler", login, true).LoadScreen);

        Dashboard(dashboard, login);
    }

    static void Dashboard(CustomPanel dashboard, CustomPanel login)
    {
        Transform board = dashboard.transform;
        AddFirstVet firstVet = dashboard.gameObject.AddComponent<AddFirstVet>();
        // The date label sizes itself to its content and shows the current date and time.
        TMP_Text date = Ui.Text(board, "Date");
        date.gameObject.AddComponent<ContentSizeFitter>();
        date.gameObject.AddComponent<CurrentDateTime>();
        CheckTarifs check = dashboard.gameObject.AddComponent<CheckTarifs>();
        // Both warning objects are given to the price check, which shows or hides them.
        check.tarifsWarning = Ui.Text(board, "Alerte tarifs", "Vos tarifs sont à zéro : renseignez-les dans l'onglet Tarifs.").gameObject;
        check.drVetoWarning = Ui.Text(board, "Partenaire", "Clinique partenaire DRVETO").gameObject;
        // Logging out runs the clinic manager first, and the login panel is shown only from its
        // callback.
        Ui.Button(board, "Se déconnecter", () => ClinicManager.Instance.LogOut(() => InterfaceManager.Instance.ShowScreen(login)));
        // Six tabs are built, and the indices used below follow this order: 0 appointments, 1
        // vets, 2 clients, 3 history, 4 account, 5 prices.
        Transform[] tabs = Ui.Tabs(board, "Rendez-vous", "Vétérinaires", "Clients", "Historique", "Compte", "Tarifs");

        // One confirmation pop-up, built hidden, is shared by the account, the price editor and
        // every tariff module.
        ConfirmPassword confirm = Ui.Add<ConfirmPassword>("Confirmation du mot de passe", board, false);
        Ui.Text(confirm.transform, "Message", "Saisissez deux fois votre mot de passe pour confirmer.");
        confirm.pw1 = Ui.Field(confirm.transform, "motDePasse", true);
        confirm.pw2 = Ui.Field(confirm.transform, "motDePasse2", true);
        Ui.Button(confirm.transform, "Confirmer", confirm.Confirm);
        Ui.Button(confirm.transform, "Fermer", () => confirm.gameObject.SetActive(false));

        // Appointments: requests and upcoming ones, the assign pop-up, the live consultation.
        CustomPanel live = CallScene.Clinic(dashboard);
        ClinicConsultationLister lister = tabs[0].gameObject.AddComponent<ClinicConsultationLister>();
        Ui.Text(tabs[0], "Demandes", "Demandes de rendez-vous");
        lister.RDVrequestTransform = Ui.Go("Liste des demandes", tabs[0]).transform;
        Ui.Text(tabs[0], "À venir", "Rendez-vous à venir");
        lister.futureRDVTransform = Ui.Go("Liste à venir", tabs[0]).transform;
        RDVCard request = Ui.Card("Demande");
        Ui.Button(request.transform, "Planifier", request.RequestAssignScreen);
        Ui.Button(request.transform, "Refuser", request.CancelAppointment);
        // The request card's buttons are added before Ui.Fill, and the returned card becomes the
        // lister's template.
        lister.RDVrequestPrefab = Ui.Fill(request);
        RDVCard future = Ui.Card("Rendez-vous");
        future.buttons = Ui.Go("Actions", future.transform);
        // The start button's label is kept so the card can change it; starting opens the live
        // panel built above.
        future.startText = Ui.Button(future.buttons.transform, "Démarrer", () => future.StartConsultation(live)).GetComponentInChildren<TMP_Text>(true);
        future.editGameObject = Ui.Button(future.buttons.transform, "Modifier", future.RequestAssignScreen).gameObject;
        Ui.Button(future.buttons.transform, "Annuler le rendez-vous", future.CancelAppointment);
        lister.futureRDVPrefab = Ui.Fill(future);

        AssignConsultation assign = Ui.Add<AssignConsultation>("Planification", tabs[0], false);
        // The planning pop-up shows its own request card, filled like the lister's.
        assign.card = Ui.Fill(Ui.Card("Demande", assign.transform));
        assign.contactNameTextObject = Ui.Text(assign.transform, "Contact", "Client : {0}");
        assign.contactPhoneTextObject = Ui.Text(assign.transform, "Téléphone", "Téléphone : {0}");
        assign.calendar = Ui.Add<Calendar>("jour", assign.transform);
        // Twelve hours from 08 to 19 and quarter-hour minutes give 48 slots, the last at 19:45.
        assign.hours = Ui.Dropdown(assign.transform, "heure", "08", "09", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19");
        assign.minutes = Ui.Dropdown(assign.transform, "minute", "00", "15", "30", "45");
        assign.vets = Ui.Dropdown(assign.transform, "vétérinaire");
        Ui.Button(assign.transform, "Confirmer le rendez-vous", assign.AssignConsult);
        Ui.Button(assign.transform, "Annuler la consultation", assign.DeleteConsult);
        Ui.Button(assign.transform, "Fermer", () => assign.gameObject.SetActive(false));
        lister.assignConsultation = assign;

        // Vets: cards, the add/edit pop-up with photo and signature.
        VetPopUp vetPopUp = Ui.Add<VetPopUp>("Fiche vétérinaire", board, false);
        vetPopUp.windowTitleTextObject = Ui.Text(vetPopUp.transform, "Titre");
        vetPopUp.introText = Ui.Text(vetPopUp.transform, "Intro", "Ajoutez un premier vétérinaire pour commencer.");
        // Add and edit share one pop-up and its fields.
        AddVeterinaire add = vetPopUp.gameObject.AddComponent<AddVeterinaire>();
        EditVeterinaire edit = vetPopUp.gameObject.AddComponent<EditVeterinaire>();
        Ui.Form(add, vetPopUp.transform, "firstname", "lastname", "councilNumber");
        // The list copies the field values present now, so it holds the three fields Form just
        // registered.
        vetPopUp.fieldsToClean = new List<TMP_InputField>(add.inputsKeys.Values);
        ImageDisplayer photo = Ui.Displayer(vetPopUp.transform, "photo"), signature = Ui.Displayer(vetPopUp.transform, "signature");
        vetPopUp.imagesToClean = new List<ImageDisplayer> { photo, signature };
        add.imageKeys["photo"] = photo;
        add.imageKeys["signature"] = signature;
        // Both image values start as empty strings.
        add.valueKeys["photo"] = add.valueKeys["signature"] = "";
        // Edit receives the same dictionaries as add, not copies, so both read the same fields and
        // images.
        edit.inputsKeys = add.inputsKeys;
        edit.imageKeys = add.imageKeys;
        // The gallery picker fills only the photo; the signature comes from the drawing pad below.
        AndroidImageLoader gallery = vetPopUp.gameObject.AddComponent<AndroidImageLoader>();
        gallery.displayer = photo;
        Ui.Button(vetPopUp.transform, "Choisir une photo", gallery.AskForImage);
        // The signature pad: the drawing canvas and its button.
        GameObject pad = Ui.Go("Signature", vetPopUp.transform, false);
        GameObject drawing = Ui.Go("Dessin", pad.transform);
        // The pad's handler draws on its raw image and gives the result to the signature displayer
        // when validated.
        SignatureHandler signing = pad.AddComponent<SignatureHandler>();
        signing.displayer = signature;
        signing.image = drawing.AddComponent<RawImage>();
        signing.drawable = drawing.AddComponent<FreeDraw.Drawable>();
        Ui.Button(pad.transform, "Valider la signature", signing.Validate);
        Ui.Button(vetPopUp.transform, "Signer", () => pad.SetActive(true));
        // The save button's label is kept so the pop-up can relabel it for adding or editing.
        vetPopUp.buttonTextObject = Ui.Button(vetPopUp.transform, "Enregistrer", vetPopUp.Submit).GetComponentInChildren<TMP_Text>(true);
        vetPopUp.cancelButton = Ui.Button(vetPopUp.transform, "Fermer", vetPopUp.Close).gameObject;
        // Each form's success runs the matching pop-up callback.
        add.success.AddListener(vetPopUp.AddCallback);
        edit.success.AddListener(vetPopUp.EditCallback);
        firstVet.vetPopUp = vetPopUp;

        // Vet cards clone this template; editing a card opens the shared vet pop-up.
        VeterinairesLister vets = Ui.Add<VeterinairesLister>("Liste des vétérinaires", tabs[1]);
        VetoCard vetCard = EngineLoop.CreatePrefab("Vétérinaire").AddComponent<VetoCard>();
        vetCard.nameTextObject = Ui.Text(vetCard.transform, "Nom");
        vetCard.displayer = Ui.Displayer(vetCard.transform, "Photo");
        Ui.Button(vetCard.transform, "Modifier", vetCard.EditVet);
        Ui.Button(vetCard.transform, "Supprimer", vetCard.DeleteVet);
        vets.vetoCardPrefab = vetCard.gameObject;
        vets.editVeterinairePanel = vetPopUp;
        Ui.Button(vets.transform, "Ajouter un vétérinaire", vets.AddVet);

        // Clients: search fields and one row per animal.
        ClientsManager clients = Ui.Add<ClientsManager>("Recherche", tabs[2]);
        // The four search fields are stored under their keys in the manager's field map.
        foreach (string key in new[] { "lastname", "firstname", "phone", "name" })
            clients.fields[key] = Ui.Field(clients.transform, key);
        Ui.Button(clients.transform, "Rechercher", clients.Filter);
        clients.listTransform = Ui.Go("Liste des clients", clients.transform).transform;
        // One row per animal; the dog and cat labels are the objects it toggles.
        RowContact row = Ui.Fill(EngineLoop.CreatePrefab("Client").AddComponent<RowContact>());
        row.chien = Ui.Text(row.transform, "Chien", "Chien").gameObject;
        row.chat = Ui.Text(row.transform, "Chat", "Chat").gameObject;
        clients.rowContactPrefab = row;

        // History: date and vet filter, past consultations with their documents.
        HistoriqueInformations history = tabs[3].gameObject.AddComponent<HistoriqueInformations>();
        FilterModule filter = Ui.Add<FilterModule>("Filtre", tabs[3]);
        filter.from = Ui.Add<Calendar>("du", filter.transform);
        filter.to = Ui.Add<Calendar>("au", filter.transform);
        filter.selectListTransform = Ui.Go("Filtre vétérinaires", filter.transform).transform;
        // Each vet in the filter is a clickable entry that toggles its selection.
        VetoSelect select = EngineLoop.CreatePrefab("Vétérinaire").AddComponent<VetoSelect>();
        select.nameTextObject = Ui.Text(select.transform, "Nom");
        select.displayer = Ui.Displayer(select.transform, "Photo");
        Ui.MakeButton(select.gameObject, select.ToggleSelection);
        filter.selectPrefab = select;
        history.filterModule = filter;
        // Filtering runs on the history component, which reads the filter module it holds.
        Ui.Button(filter.transform, "Filtrer", history.ApplyFilter);
        RDVCard past = Ui.Card("Consultation passée");
        Ui.Button(past.transform, "Compte-rendu", past.OpenCR);
        Ui.Button(past.transform, "Ordonnance", past.OpenOrdonnance);
        Ui.Button(past.transform, "Facture", past.OpenFacture);
        // The history's template and list are set by member name.
        Ui.Set(history, "rdvPrefab", Ui.Fill(past));
        Ui.Set(history, "rdvListTransform", Ui.Go("Consultations", tabs[3]).transform);

        // Account: details sent after the password confirmation, password change.
        EditPassword password = Ui.Add<EditPassword>("Nouveau mot de passe", board, false);
        password.oldPw = Ui.Field(password.transform, "ancien", true);
        password.newPw1 = Ui.Field(password.transform, "nouveau", true);
        password.newPw2 = Ui.Field(password.transform, "nouveau2", true);
        Ui.Button(password.transform, "Valider le mot de passe", password.Confirm);
        Ui.Button(password.transform, "Fermer", () => password.gameObject.SetActive(false));
        EditClinic account = tabs[4].gameObject.AddComponent<EditClinic>();
        // The twelve account keys are the sign-up keys without the password, which is changed
        // separately.
        foreach (string key in new[] { "name", "phone", "email", "address_1", "address_2", "zipCode", "city", "registrationNumber",
            "bankName", "bankAccountName", "bankAccountIBAN", "bankAccountBIC" })
            account.inputsKeys[key] = Ui.Field(tabs[4], key);
        account.passwordConfirm = confirm;
        account.passwordEdit = password;
        Ui.Button(tabs[4], "Enregistrer", account.PrepareRequest);
        Ui.Button(tabs[4], "Changer le mot de passe", account.EditPassword);
        // The file browser's open and save samples.
        Transform files = Ui.Go("Fichiers", tabs[4]).transform;
        Text read = Ui.Add<Text>("Texte lu", files);
        // The two text samples write to the same label, so the last one opened is shown.
        Sample<CanvasSampleOpenFileText>(files, "Ouvrir un texte").output = read;
        Sample<CanvasSampleOpenFileTextMultiple>(files, "Ouvrir des textes").output = read;
        Sample<CanvasSampleOpenFileImage>(files, "Ouvrir une image").output = Ui.Add<RawImage>("Image lue", files);
        Sample<CanvasSampleSaveFileText>(files, "Enregistrer un texte");
        Sample<CanvasSampleSaveFileImage>(files, "Enregistrer une image");

        // Prices: one module per consultation type, entered with tax.
        EditTarifs prices = tabs[5].gameObject.AddComponent<EditTarifs>();
        prices.modulesDictionary = new Dictionary<string, TarifModule>();
        prices.passwordConfirm = confirm;
        string[] keys = { "priceConsultation", "pricePostoperative", "pricePrevention", "priceUrgency" };
        // Each index is cast to the consultation type enum, so the key order must follow that
        // enum; for example i = 2 pairs the type of value 2 with pricePrevention, and the module
        // is stored under that key.
        for (int i = 0; i < keys.Length; i++)
        {
            ConsultationType.TYPE type = (ConsultationType.TYPE)i;
            TarifModule module = Ui.Add<TarifModule>(ConsultationType.GetLabelFromType(type), tabs[5]);
            module.consultType = type;
            Ui.Text(module.transform, "Type", ConsultationType.GetLabelFromType(type));
            module.passwordConfirm = confirm;
            module.displayTarif = Ui.Text(module.transform, "Tarif");
            module.inputfield = Ui.Field(module.transform, keys[i]);
            prices.modulesDictionary[keys[i]] = module;
        }
        Ui.Button(tabs[5], "Enregistrer les tarifs", prices.UpdateTarifs);

        // The end-of-consultation pop-up is built hidden and handed to the first-vet component.
        EndConsultPopUp end = Ui.Fill(Ui.Add<EndConsultPopUp>("Consultation terminée", board, false));
        Ui.Button(end.transform, "Fermer", () => end.gameObject.SetActive(false));
        firstVet.endPopUp = end;
    }

    // A sample button (its Button comes with it) labelled with its name.
    static T Sample<T>(Transform parent, string name) where T : Component
    {
        // Only the label is added here, on top of what Ui.Add creates.
        T sample = Ui.Add<T>(name, parent);
        Ui.Text(sample.transform, "Label", name);
        return sample;
    }
}
