// The owner app's panels, as prefab templates wired as the missing scene wired them.
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class OwnerScene
{
    public static void Build(InterfaceManager im)
    {
        // All panels are created first, because the wiring below makes them point to each other
        // before any of their contents exist.
        CustomPanel first = Ui.Panel("Bienvenue"), login = Ui.Panel("Connexion"), signup = Ui.Panel("Inscription"), reset = Ui.Panel("Mot de passe oublié");
        CustomPanel dashboard = Ui.Panel("Accueil", true), addAnimal = Ui.Panel("Ajouter un animal", true), editAnimal = Ui.Panel("Modifier l'animal", true);
        CustomPanel booking = Ui.Panel("Prendre rendez-vous", true), urgency = Ui.Panel("Urgence", true), confirm = Ui.Panel("Confirmation", true);
        CustomPanel booked = Ui.Panel("Demande envoyée", true);
        // im starts on the welcome panel; truePanel is set to the dashboard.
        im.firstPanel = first;
        im.truePanel = dashboard;
        // Return targets: login and sign-up go back to welcome, reset goes back to login, the
        // three dashboard forms go back to the dashboard, and urgency and confirmation go back to
        // booking. "Demande envoyée" gets none.
        login.returnPanel = signup.returnPanel = first.gameObject;
        reset.returnPanel = login.gameObject;
        addAnimal.returnPanel = editAnimal.returnPanel = booking.returnPanel = dashboard.gameObject;
        urgency.returnPanel = confirm.returnPanel = booking.gameObject;

        SlidesManager slides = first.gameObject.AddComponent<SlidesManager>();
        slides.slidesTransform = Ui.Go("Diapositives", first.transform).transform;
        slides.slideDotsIndicator = Ui.Go("Points", first.transform);
        string[] texts = { "Consultez votre vétérinaire en vidéo.", "Prenez rendez-vous en quelques clics.", "Retrouvez compte-rendu et ordonnance." };
        // Three slides with a matching dot each. Only the first slide starts opaque and its dot
        // bright (alpha 1); the others start with alpha 0 and 0.2.
        for (int i = 0; i < texts.Length; i++)
        {
            Ui.Text(slides.slidesTransform, "Diapositive " + (i + 1), texts[i]).color = new Color(1, 1, 1, i == 0 ? 1 : 0);
            Ui.Add<Image>("Point " + (i + 1), slides.slideDotsIndicator.transform).color = new Color(1, 1, 1, i == 0 ? 1 : 0.2f);
        }
        // Transition time for the slides is set to 5.
        Ui.Set(slides, "transitionTime", 5f);
        Ui.Button(first.transform, "Suivant", slides.NextSlide);
        Ui.Nav(first.transform, "Se connecter", login);
        Ui.Nav(first.transform, "Créer un compte", signup);

        ConnexionOwner connexion = login.gameObject.AddComponent<ConnexionOwner>();
        Ui.Text(login.transform, "Titre", "Connexion");
        Ui.Form(connexion, login.transform, "email", "password");
        // Reads the "password" entry of inputsKeys, so it depends on the Form call just above
        // having filled it.
        Ui.Add<TogglePassword>("Afficher", connexion.inputsKeys["password"].transform);
        // After login, connexion is given both the dashboard and the add-animal panel as its
        // destinations.
        connexion.dashboardPanel = dashboard;
        connexion.addAnimalPanel = addAnimal;
        Ui.Button(login.transform, "Se connecter", connexion.PrepareRequest);
        Ui.Nav(login.transform, "Mot de passe oublié", reset);

        InscriptionOwner inscription = signup.gameObject.AddComponent<InscriptionOwner>();
        Ui.Text(signup.transform, "Titre", "Créer votre compte");
        // Civility is a radio group sending "1" or "2". Its value starts as "" until one is
        // chosen.
        inscription.buttonGroupKeys["civility"] = Ui.Radio(signup.transform, "civility", "M.", "1", "Mme", "2");
        inscription.valueKeys["civility"] = "";
        Ui.Form(inscription, signup.transform, "firstname", "lastname", "phone", "email", "password", "clinicCode");
        Ui.Button(signup.transform, "Valider l'inscription", inscription.PrepareRequest);
        // After a successful sign-up, or a successful reset below, the login panel is shown.
        inscription.success.AddListener(() => InterfaceManager.Instance.ShowScreen(login));

        ReinitialiserMDP resetForm = reset.gameObject.AddComponent<ReinitialiserMDP>();
        Ui.Text(reset.transform, "Titre", "Réinitialiser votre mot de passe");
        Ui.Form(resetForm, reset.transform, "email");
        Ui.Button(reset.transform, "Envoyer", resetForm.PrepareRequest);
        resetForm.success.AddListener(() => InterfaceManager.Instance.ShowScreen(login));

        AddAnimal adding = addAnimal.gameObject.AddComponent<AddAnimal>();
        AnimalForm(adding, addAnimal.transform);
        Ui.Button(addAnimal.transform, "Ajouter l'animal", adding.PrepareRequest);
        // On success the form calls LoadScreen of the same "Retour à l'accueil" button it shows,
        // so it reaches the dashboard the way that button does.
        adding.success.AddListener(Ui.Nav(addAnimal.transform, "Retour à l'accueil", dashboard).LoadScreen);

        // EditAnimal is internal to the scripts: the scene named it by its type.
        BasePatchInterface editing = (BasePatchInterface)editAnimal.gameObject.AddComponent(typeof(InterfaceManager).Assembly.GetType("EditAnimal"));
        AnimalForm(editing, editAnimal.transform);
        Ui.Button(editAnimal.transform, "Enregistrer", editing.PrepareRequest);
        // DeleteAnimal is bound by name at run time. It must be an instance method with no
        // parameters and no return value to fit UnityAction.
        Ui.Button(editAnimal.transform, "Supprimer l'animal", (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), editing, "DeleteAnimal"));
        editing.success.AddListener(Ui.Nav(editAnimal.transform, "Retour à l'accueil", dashboard).LoadScreen);

        // One icon prefab serves both animal lists, the dashboard's and the booking panel's. A
        // click on an icon goes to its OnSelected.
        AnimalIcon iconPrefab = Ui.Icon("Animal", null);
        Ui.MakeButton(iconPrefab.gameObject, iconPrefab.OnSelected);
        Dashboard(dashboard, first, addAnimal, editAnimal, booking, iconPrefab);

        ScheduleConsultation schedule = booking.gameObject.AddComponent<ScheduleConsultation>();
        schedule.animalsLister = Ui.Add<AnimalsLister>("Animaux", booking.transform);
        schedule.animalsLister.prefab = iconPrefab;
        RDVTypeLister types = Ui.Add<RDVTypeLister>("Types", booking.transform);
        // One icon per value 0 to 3 of ConsultationType.TYPE. Each icon holds the enum name as its
        // value, and a "✓" child stays hidden until the icon is selected.
        for (int i = 0; i < 4; i++)
        {
            ConsultationType.TYPE type = (ConsultationType.TYPE)i;
            Icon icon = Ui.Add<Icon>(ConsultationType.GetLabelFromType(type), types.transform);
            icon.Value = type.ToString();
            // icon is declared inside the loop, so each lambda captures its own icon and selects
            // that one.
            Ui.MakeButton(icon.gameObject, () => types.Select(icon));
            icon.selectObject = Ui.Text(icon.transform, "Choisi", "✓").gameObject;
            icon.selectObject.SetActive(false);
        }
        schedule.typeLister = types;
        // Choosing a type or an animal both call UpdateView on the booking form.
        types.selectCallback.AddListener(schedule.UpdateView);
        schedule.animalsLister.selectCallback.AddListener(schedule.UpdateView);
        Ui.Set(schedule, "scrollrect", Ui.Add<ScrollRect>("Défilement", booking.transform));
        Ui.Fill(schedule);
        // The button is kept so the booking form can reach it; a click runs the type check that
        // leads either to the urgency warning or to the confirmation.
        schedule.nextButton = Ui.Button(booking.transform, "Continuer", schedule.CheckConsultationTypeAndPrepareRequest);
        schedule.urgencyWarningScreen = urgency;
        schedule.confirmScreen = confirm;

        UrgencyWarningHandler warning = urgency.gameObject.AddComponent<UrgencyWarningHandler>();
        warning.confirmScreen = confirm;
        Ui.Text(urgency.transform, "Message", "En cas d'urgence vitale, appelez directement votre clinique.");
        Ui.Button(urgency.transform, "Appeler la clinique", warning.OpenPhoneCall);
        Ui.Button(urgency.transform, "Continuer", warning.SubmitData);

        ConfirmRendezVous confirmation = confirm.gameObject.AddComponent<ConfirmRendezVous>();
        // The form keeps the button's text, looked up including inactive children, not the button
        // itself.
        confirmation.button = Ui.Button(confirm.transform, "Confirmer", confirmation.SubmitConsultation).GetComponentInChildren<TMP_Text>(true);
        Ui.Fill(confirmation);
        confirmation.consultOKPanel = booked;
        // The payment component gets a UniWebView placed on a separate prefab object named
        // "Paiement".
        confirm.gameObject.AddComponent<GalraVoPayment>().webViewPrefab = EngineLoop.CreatePrefab("Paiement").AddComponent<UniWebView>();

        Ui.Text(booked.transform, "Message", "Votre demande de rendez-vous a bien été envoyée.");
        Ui.Nav(booked.transform, "Retour à l'accueil", dashboard);
    }

    /// <summary>
    /// Builds the fields shared by the add and edit forms. The radio values are DOG or CAT, sex 1
    /// for male and 0 for female, and sterilized 1 or 0.
    /// </summary>
    static void AnimalForm(BaseRequestInterface form, Transform parent)
    {
        Ui.Form(form, parent, "name");
        form.buttonGroupKeys["species"] = Ui.Radio(parent, "species", "Chien", "DOG", "Chat", "CAT");
        form.buttonGroupKeys["sex"] = Ui.Radio(parent, "sex", "Mâle", "1", "Femelle", "0");
        Ui.Form(form, parent, "breed", "coatColour", "weight", "mois", "annee");
        form.buttonGroupKeys["isSterilized"] = Ui.Radio(parent, "isSterilized", "Stérilisé", "1", "Non stérilisé", "0");
        // The chained assignment gives the three radio keys and the photo the same starting value
        // "".
        form.valueKeys["species"] = form.valueKeys["sex"] = form.valueKeys["isSterilized"] = form.valueKeys["photo"] = "";
        AndroidImageLoader gallery = parent.gameObject.AddComponent<AndroidImageLoader>();
        // One displayer is registered both as the form's "photo" image and as the gallery loader's
        // target.
        form.imageKeys["photo"] = gallery.displayer = Ui.Displayer(parent, "photo");
        Ui.Button(parent, "Choisir une photo", gallery.AskForImage);
    }

    static void Dashboard(CustomPanel dashboard, CustomPanel first, CustomPanel addAnimal, CustomPanel editAnimal, CustomPanel booking, AnimalIcon iconPrefab)
    {
        Transform board = dashboard.transform;
        // Four tabs, used below by index: 0 appointments, 1 animals, 2 history, 3 profile.
        Transform[] tabs = Ui.Tabs(board, "Rendez-vous", "Mes animaux", "Historique", "Profil");
        // The panel a started consultation opens, built by CallScene for the owner and tied to
        // this dashboard.
        CustomPanel live = CallScene.Owner(dashboard);

        // Upcoming appointments: the next one and its start button, the soon/resume pop-ups.
        RDVCard next = Ui.Fill(Ui.Card("Prochain rendez-vous", tabs[0]));
        GameObject startObject = Ui.Go("Démarrer la consultation", tabs[0]);
        Connect connect = startObject.AddComponent<Connect>();
        connect.consultCard = next;
        StartConsultCustomButton start = startObject.AddComponent<StartConsultCustomButton>();
        start.panelPrefab = live;
        start.bypass = true;
        // Starting is two steps: the start button sends connect's request, and only on its success
        // does start load the live panel. bypass is switched on.
        connect.success.AddListener(start.LoadScreen);
        ConsultationLister lister = Ui.Add<ConsultationLister>("Mes rendez-vous", tabs[0]);
        lister.nextConsult = next;
        // The lister gets the start object back as a button wired to connect, and manages it with
        // the next-appointment card.
        lister.startConsultButton = Ui.MakeButton(startObject, connect.PrepareRequest);
        RDVCard card = Ui.Card("Rendez-vous");
        // Each listed appointment is a copy of this card, carrying its own cancel button.
        card.cancelButton = Ui.Button(card.transform, "Annuler le rendez-vous", card.CancelAppointment).gameObject;
        lister.prefab = Ui.Fill(card);
        GameObject endPopUp = Ui.Go("Consultation terminée", board, false);
        Ui.Text(endPopUp.transform, "Message", "Votre consultation est terminée : compte-rendu et ordonnance sont dans l'historique.");
        Ui.Button(endPopUp.transform, "Fermer", () => endPopUp.SetActive(false));
        // The "Bientôt" and "Reprise" pop-ups differ only in their text, with {TYPE} and {ANIMAL}
        // inside it, and both join through the same connect request.
        StartingSoonPopUp soon = SoonPopUp(board, "Bientôt", "Votre consultation ({TYPE}) pour {ANIMAL} va bientôt commencer.", connect);
        Ui.Set(lister, "soonPopUp", soon);
        Ui.Set(lister, "reprisePopUp", SoonPopUp(board, "Reprise", "Votre consultation ({TYPE}) pour {ANIMAL} est en cours.", connect));
        Ui.Set(lister, "endPopUp", endPopUp);
        Ui.Set(lister, "noRDVText", Ui.Text(tabs[0], "Aucun rendez-vous", "Aucun rendez-vous à venir.").gameObject);
        // The end check shares the end pop-up with the lister and gets the "Bientôt" pop-up as its
        // start pop-up.
        CheckEndConsultation check = dashboard.gameObject.AddComponent<CheckEndConsultation>();
        Ui.Set(check, "endConsultPopUp", endPopUp);
        Ui.Set(check, "startConsultPopUp", soon.gameObject);
        Ui.Nav(tabs[0], "Prendre rendez-vous", booking);
        Ui.Button(tabs[0], "Appeler la clinique", dashboard.gameObject.AddComponent<CallClinic>().OpenPhoneCall);

        AnimalsLister animals = Ui.Add<AnimalsLister>("Liste des animaux", tabs[1]);
        animals.prefab = iconPrefab;
        // Opens the edit form with whatever animal the list reports as current when the button is
        // pressed.
        Ui.Button(tabs[1], "Modifier l'animal", () => InterfaceManager.Instance.ShowScreen(editAnimal, animals.GetCurrentAnimal()));
        Ui.Nav(tabs[1], "Ajouter un animal", addAnimal);

        ConsultationsHistory history = tabs[2].gameObject.AddComponent<ConsultationsHistory>();
        Ui.Text(tabs[2], "À venir", "À venir");
        history.futureConsultations = Ui.Go("Consultations à venir", tabs[2]).transform;
        Ui.Set(history, "noRDVText", Ui.Text(tabs[2], "Aucune consultation", "Aucune consultation à venir.").gameObject);
        Ui.Text(tabs[2], "Passées", "Passées");
        history.pastConsultations = Ui.Go("Consultations passées", tabs[2]).transform;
        RDVCard past = Ui.Card("Consultation passée");
        // The refund line lives in the past-consultation card, next to its report, prescription
        // and invoice buttons.
        past.refundGameObject = Ui.Text(past.transform, "Remise", "Une remise vous a été accordée.").gameObject;
        Ui.Button(past.transform, "Compte-rendu", past.OpenCR);
        Ui.Button(past.transform, "Ordonnance", past.OpenOrdonnance);
        Ui.Button(past.transform, "Facture", past.OpenFacture);
        history.pastConsultationPrefab = Ui.Fill(past);
        // Future consultations use a plain card with no extra buttons.
        history.futureConsultationPrefab = Ui.Fill(Ui.Card("Consultation à venir"));

        EditInformations profile = tabs[3].gameObject.AddComponent<EditInformations>();
        profile.buttonGroupKeys["civility"] = Ui.Radio(tabs[3], "civility", "M.", "1", "Mme", "2");
        // The profile form gets its civility group and four text fields directly, without the Form
        // call the other forms use.
        foreach (string key in new[] { "lastname", "firstname", "phone", "clinicCode" })
            profile.inputsKeys[key] = Ui.Field(tabs[3], key);
        Ui.Button(tabs[3], "Enregistrer", profile.PrepareRequest);
        // The email and password dialogs hang off the dashboard, not the profile tab. Each opens
        // through its Display button and is hidden again by its own "Fermer".
        EditEmailOwner email = Ui.Add<EditEmailOwner>("Nouvel email", board, false);
        email.email = Ui.Field(email.transform, "email");
        email.password = Ui.Field(email.transform, "password", true);
        Ui.Button(email.transform, "Valider l'email", email.Confirm);
        Ui.Button(email.transform, "Fermer", () => email.gameObject.SetActive(false));
        Ui.Button(tabs[3], "Changer d'email", email.Display);
        EditPasswordOwner password = Ui.Add<EditPasswordOwner>("Nouveau mot de passe", board, false);
        password.oldPw = Ui.Field(password.transform, "ancien", true);
        password.newPw1 = Ui.Field(password.transform, "nouveau", true);
        password.newPw2 = Ui.Field(password.transform, "nouveau2", true);
        Ui.Button(password.transform, "Valider le mot de passe", password.Confirm);
        Ui.Button(password.transform, "Fermer", () => password.gameObject.SetActive(false));
        Ui.Button(tabs[3], "Changer le mot de passe", password.Display);
        // Logout takes a callback; the welcome panel is shown only when it runs.
        Ui.Button(tabs[3], "Se déconnecter", () => OwnerManager.Instance.Logout(() => InterfaceManager.Instance.ShowScreen(first)));
    }

    /// <summary>
    /// Builds one consultation pop-up with its message, a "Rejoindre" button sending connect's
    /// request, and "Plus tard", which only hides it.
    /// </summary>
    static StartingSoonPopUp SoonPopUp(Transform board, string name, string text, Connect connect)
    {
        StartingSoonPopUp popUp = Ui.Add<StartingSoonPopUp>(name, board, false);
        Ui.Set(popUp, "infosText", Ui.Text(popUp.transform, "Message", text));
        Ui.Button(popUp.transform, "Rejoindre", connect.PrepareRequest);
        Ui.Button(popUp.transform, "Plus tard", () => popUp.gameObject.SetActive(false));
        return popUp;
    }
}
