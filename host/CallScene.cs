// The live consultation panels of both apps, and the report the vet writes, as prefab templates.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.ProceduralImage;
using UnityEngine.Video;

/// <summary>
/// Builds the consultation screens of both apps as template panels. Call puts what both sides share
/// on the panel's object: the call manager, call app, call UI, state handler, the two video images,
/// the waiting screen, the picture roaster, the screenshot taker, the interrupted-call pop-up and a
/// video library read from a CSV resource. Clinic then looks those parts up again to add the vet's
/// controls, the annotation editor, the library templates and the report, and it ties hang-up and
/// pause events to what is shown. Owner only adds a camera switch and a way back. List builds each
/// autocompleted entry list of the report.
/// </summary>
public static class CallScene
{
    /// <summary>
    /// Returns the vet's live panel; the dashboard it receives is where a pause and the report lead
    /// back to.
    /// </summary>
    public static CustomPanel Clinic(CustomPanel dashboard)
    {
        CustomPanel live = Ui.Panel("Consultation en direct");
        // Call must run first: the roaster, screenshot taker and library looked up below are
        // created there.
        CallManager call = Call(live, false);
        Transform panel = live.transform;
        CallApp app = call.app;
        PicturesRoaster roaster = live.GetComponentInChildren<PicturesRoaster>();
        // On the clinic side Call puts the taker on the remote image, the owner's camera as seen
        // by the vet.
        ScreenshotTaker taker = call.ui.uRemoteVideoImage.GetComponent<ScreenshotTaker>();
        // Passing true finds the library even while its object is inactive.
        VideoLibrary library = live.GetComponentInChildren<VideoLibrary>(true);
        // The remote image's parent is the call view, hidden after the hang-up while the report
        // stays.
        GameObject view = call.ui.uRemoteVideoImage.transform.parent.gameObject;

        // During the call: pictures of the owner's camera, the video library, pause and hang-up.
        GameObject controls = Ui.Go("Commandes", panel);
        // The status label that carries the Funny component.
        Ui.Text(controls.transform, "Statut").gameObject.AddComponent<Funny>();
        ScreenshotButton shot = Ui.Add<ScreenshotButton>("Prendre une photo", controls.transform);
        shot.icon = shot.gameObject.AddComponent<Image>();
        shot.text = Ui.Text(shot.transform, "Label", "Prendre une photo");
        shot.clickEvent.AddListener(taker.Screenshot);
        ButtonPointer pointer = Ui.Add<ButtonPointer>("Pointeur", controls.transform);
        pointer.icon = pointer.gameObject.AddComponent<Image>();
        pointer.text = Ui.Text(pointer.transform, "Label", "Pointeur : OFF");
        // The cast holds because Call always adds the call app of that type and stores it in
        // call.app; every click sends the point (0, 0).
        pointer.clickEvent.AddListener(() => ((GalraVoCallApp)app).SendPointer(new Vector2(0, 0)));
        Ui.Button(controls.transform, "Vidéothèque", library.ToggleVideoLibrary);
        Ui.Button(controls.transform, "Pause", call.Pause);
        // One button runs both the hang-up and the switch to the report.
        Ui.Button(controls.transform, "Raccrocher", call.HangUp, call.SwitchToCompteRendu);
        // Pausing the call brings the dashboard back instead of leaving the panel open.
        call.pauseEvent.AddListener(() => InterfaceManager.Instance.ShowScreen(dashboard));

        roaster.roasterTransform = Ui.Go("Miniatures", roaster.transform).transform;
        // The template each taken picture is cloned from; its tick stays hidden until the picture
        // is added to the report.
        TakenPicture picture = EngineLoop.CreatePrefab("Photo").AddComponent<TakenPicture>();
        picture.rawImage = picture.gameObject.AddComponent<RawImage>();
        picture.contourImage = Ui.Add<ProceduralImage>("Contour", picture.transform);
        picture.tick = Ui.Text(picture.transform, "Label", "✓ au compte-rendu").gameObject;
        picture.tick.SetActive(false);
        roaster.picturePrefab = picture.gameObject;
        roaster.previewImage = Ui.Add<RawImage>("Aperçu", roaster.transform);
        roaster.previewImage.gameObject.AddComponent<AspectRatioFitter>();
        roaster.bgPreviewImage = Ui.Add<Image>("Fond", roaster.transform);
        roaster.button = Ui.Button(roaster.transform, "Afficher sur l'écran client", roaster.HandleClick);
        // The button starts disabled and stays so until the roaster itself enables it.
        roaster.button.interactable = false;
        roaster.image = roaster.button.GetComponent<Image>();
        roaster.displayOnScreenText = roaster.button.GetComponentInChildren<TMP_Text>(true);
        // Colour channels run from 0 to 1; the preview background is a mid grey, 0.5 on each
        // channel.
        roaster.blueQuariTia = new Color(0.16f, 0.5f, 0.73f);
        roaster.bgPreview = new Color(0.5f, 0.5f, 0.5f);
        roaster.callApp = app;
        PictureEditor editor = Ui.Add<PictureEditor>("Annotation", panel, false);
        editor.roaster = roaster;
        editor.rawImage = Ui.Add<RawImage>("Image", editor.transform);
        // The crop widget: the picture, 480x640 from its bottom-left corner, with the zone's corners as handles.
        RectTransform zone = (RectTransform)Ui.Go("Zone", editor.transform).transform;
        // With the pivot at (0, 0), positions inside the zone are measured from its bottom-left
        // corner.
        zone.sizeDelta = new Vector2(480, 640);
        zone.pivot = new Vector2(0, 0);
        zone.gameObject.AddComponent<RawImage>();
        editor.imageCropper = zone.gameObject.AddComponent<PositionUpdater>();
        editor.parent = zone;
        editor.bottomLeft = Ui.Go("Coin bas gauche", zone).transform;
        // The starting handles sit at a quarter and three quarters of each side: 120/480 and
        // 360/480 across, 160/640 and 480/640 up, so the first crop is the central 240 by 320
        // area.
        editor.bottomLeft.localPosition = new Vector3(120, 160, 0);
        editor.topRight = Ui.Go("Coin haut droit", zone).transform;
        editor.topRight.localPosition = new Vector3(360, 480, 0);
        editor.inputField = Ui.Field(editor.transform, "annotation");
        Ui.Button(editor.transform, "Valider l'annotation", editor.Validate);
        Ui.Button(editor.transform, "Fermer", editor.Close);
        roaster.pictureEditor = editor;

        // Dog and cat videos get separate containers, switched by the two selector buttons below.
        library.videosObjectChien = Ui.Go("Vidéos chiens", library.transform);
        library.videosTransformChien = library.videosObjectChien.transform;
        library.videosObjectChat = Ui.Go("Vidéos chats", library.transform);
        library.videosTransformChat = library.videosObjectChat.transform;
        VideoThumbnail thumbnail = EngineLoop.CreatePrefab("Vidéo").AddComponent<VideoThumbnail>();
        thumbnail.text = Ui.Text(thumbnail.transform, "Label");
        thumbnail.rawImage = Ui.Add<RawImage>("Miniature", thumbnail.transform);
        thumbnail.contourImage = Ui.Add<ProceduralImage>("Contour", thumbnail.transform);
        thumbnail.obscur = Ui.Go("Voile", thumbnail.transform);
        library.thumbnailPrefab = thumbnail;
        library.buttonSelectorChien = Ui.Button(library.transform, "Chiens", () => library.ShowAnimalPanel(true));
        library.buttonSelectorChat = Ui.Button(library.transform, "Chats", () => library.ShowAnimalPanel(false));
        library.button = Ui.Button(library.transform, "Lancer la vidéo", library.PlayCurrent);
        // Playing stays disabled until a thumbnail is chosen.
        library.button.interactable = false;
        Ui.Text(library.transform, "Fermer X", "Fermer X").gameObject.AddComponent<CloseLibrary>().callback.AddListener(library.ToggleVideoLibrary);
        library.local = true;

        // The report, written during the call and finished after the hang-up.
        CompteRenduManager report = live.gameObject.AddComponent<CompteRenduManager>();
        Transform sheet = Ui.Go("Compte-rendu", panel).transform;
        // Each List call builds an autocompleted entry list; the discard drops the autocomplete
        // when nothing else needs it.
        report.motifs = List(sheet, "Motifs", "motif", "motifs", out _);
        report.examen = Ui.Field(sheet, "examen");
        report.diasgnostics = List(sheet, "Hypothèses", "hypothese", "hypotheses", out _);
        Autocomplete medicines;
        // The medicine autocomplete is kept because the dosage watcher below needs it.
        report.medicine = List(sheet, "Médicaments", "medicament", "medicines", out medicines);
        report.recommandations = Ui.Field(sheet, "recommandations");
        // The watcher sits on the medicine list, reads the dosage resource and writes to the
        // recommendations field.
        PosologiesWatcher dosages = report.medicine.gameObject.AddComponent<PosologiesWatcher>();
        dosages.textList = Resources.Load<TextAsset>("posologies");
        dosages.list = report.medicine;
        dosages.autocomplete = medicines;
        dosages.textObject = report.recommandations;
        report.roaster = roaster.roasterTransform;
        report.picturesRoaster = roaster;
        report.editor = editor;
        // Ui.Set assigns the manager's dashboard by its member name rather than through a public
        // field.
        Ui.Set(report, "dashboard", dashboard);
        report.namesCATChien = new List<string>();
        report.videosCATChien = new List<string>();
        report.namesCATChat = new List<string>();
        report.videosCATChat = new List<string>();
        // Reads the library that Call filled. Dog and cat titles and clip paths are split into
        // parallel lists, so each title shares its index with its clip; for example the third dog
        // title pairs with the third dog path.
        foreach (VideoData video in library.libraryData.library)
        {
            (video.isChien ? report.namesCATChien : report.namesCATChat).Add(video.title);
            (video.isChien ? report.videosCATChien : report.videosCATChat).Add(video.clipPath);
        }

        // After the hang-up: the care to take (its autocomplete needs the consultation) and the end.
        GameObject after = Ui.Go("Fin de consultation", sheet, false);
        // Passing no resource makes List build the dog-or-cat autocomplete for this entry list.
        report.CAT = List(after.transform, "Conduite à tenir", "conduite", null, out _);
        FindCompteRenduManager finish = Ui.Add<FindCompteRenduManager>("Facturation", after.transform);
        Ui.Fill(finish);
        finish.field = Ui.Field(finish.transform, "remise");
        finish.field.onValueChanged.AddListener(finish.TextFieldChanged);
        finish.slider = Ui.Add<Slider>("curseur", finish.transform);
        // Slider's minimum is 0 by default, so with whole numbers the discount runs from 0 to 20
        // in steps of 1.
        finish.slider.maxValue = 20;
        finish.slider.wholeNumbers = true;
        finish.slider.onValueChanged.AddListener(finish.SliderChanged);
        Ui.Button(finish.transform, "Aperçu du compte-rendu", finish.ReportPreview);
        Ui.Button(finish.transform, "Aperçu de l'ordonnance", finish.PrescriptionPreview);
        Ui.Button(finish.transform, "Terminer la consultation", report.FinishCall);
        // On hang-up the controls and the call view are hidden, the post-call section is shown,
        // and the roaster is switched to report mode.
        call.hangUpEvent.AddListener(() => controls.SetActive(false));
        call.hangUpEvent.AddListener(() => view.SetActive(false));
        call.hangUpEvent.AddListener(() => after.SetActive(true));
        call.hangUpEvent.AddListener(() => roaster.SetCR(true));

        // The report saver and its care list, the HTML export and the screen's PDF.
        CATManager cat = Ui.Add<CATManager>("Conduites", after.transform);
        cat.dropdown = Ui.Dropdown(cat.transform, "conduites", "Choisir une conduite");
        // Adds each video title once: FindIndex returns -1 when no option has that text, so a
        // title found in both the dog and cat lists gives a single option.
        foreach (VideoData video in library.libraryData.library)
            if (cat.dropdown.options.FindIndex(o => o.text == video.title) < 0) cat.dropdown.options.Add(new TMP_Dropdown.OptionData(video.title));
        cat.dropdown.onValueChanged.AddListener(cat.AddEntry);
        cat.entriesTransform = Ui.Go("Liste", cat.transform).transform;
        CATentry catEntry = EngineLoop.CreatePrefab("Conduite").AddComponent<CATentry>();
        catEntry.text = Ui.Text(catEntry.transform, "Libellé");
        Ui.Button(catEntry.transform, "Retirer", catEntry.RequestDelete);
        cat.entryPrefab = catEntry;
        // The saver shares the report's exam and recommendations fields and the care list, so a
        // saved draft holds what the vet typed there.
        CompteRenduSaver saver = Ui.Add<CompteRenduSaver>("Brouillon", after.transform);
        saver.examenText = report.examen;
        saver.recommendationsText = report.recommandations;
        saver.diagnosticText = Ui.Field(saver.transform, "diagnostic");
        saver.catManager = cat;
        saver.picturesRoaster = roaster;
        Ui.Button(saver.transform, "Sauver le brouillon", saver.Save);
        Ui.Button(saver.transform, "Reprendre le brouillon", saver.Load);
        OpenCR export = Ui.Add<OpenCR>("Export", after.transform);
        export.roaster = roaster;
        // The export reads the text components of the input fields, including two fields it owns.
        export.motifPrecision = Ui.Field(export.transform, "precisionMotif").textComponent;
        export.examenClinique = report.examen.textComponent;
        export.diagnostique = saver.diagnosticText.textComponent;
        export.recommandations = report.recommandations.textComponent;
        export.informationsSup = Ui.Field(export.transform, "informations").textComponent;
        Ui.Button(export.transform, "Exporter en HTML", export.Open);
        PDFGeneration pdf = Ui.Add<PDFGeneration>("Écran", after.transform);
        // The screen is captured into an 800 by 600 texture with a 24-bit depth buffer.
        pdf.rt = new RenderTexture(800, 600, 24);
        Ui.Button(pdf.transform, "Exporter l'écran en PDF", pdf.SaveTexture);
        return live;
    }

    public static CustomPanel Owner(CustomPanel dashboard)
    {
        CustomPanel live = Ui.Panel("Consultation");
        CallManager call = Call(live, true);
        // The camera component is found on the panel because Call adds it only when owner is true.
        Ui.Button(live.transform, "Changer de caméra", live.GetComponent<CameraGalraVo>().NextCamera);
        // Leaving the call leads back to the owner's dashboard.
        Ui.Nav(live.transform, "Quitter l'appel", dashboard);
        return live;
    }

    // What both sides share: the call, the two videos, the waiting screen, the pictures, the
    // videos and the interrupted-call pop-up.
    static CallManager Call(CustomPanel live, bool owner)
    {
        // Every call component shares the panel's object, so GetComponent on the panel reaches
        // each of them.
        GameObject root = live.gameObject;
        CallManager call = root.AddComponent<CallManager>();
        GalraVoCallApp app = root.AddComponent<GalraVoCallApp>();
        CallAppUi ui = root.AddComponent<CallAppUi>();
        CallStateHandler state = root.AddComponent<CallStateHandler>();
        // The app and the UI hold each other, and the manager holds both; these links are set
        // before any other wiring.
        app.ui = ui;
        ui.app = app;
        call.app = app;
        call.ui = ui;
        // The state handler's members are set by name; only the owner side gives it the camera
        // component.
        Ui.Set(state, "isMobile", owner);
        Ui.Set(state, "callApp", app);
        Ui.Set(state, "callManager", call);
        if (owner) Ui.Set(state, "galraVoCam", root.AddComponent<CameraGalraVo>());
        else Ui.Fill(call);

        // The call's view (the clinic hides it after the hang-up, the report stays).
        Transform view = Ui.Go("Appel", live.transform).transform;
        // The same image is the vet's video on the owner side and the client's video on the clinic
        // side.
        ui.uRemoteVideoImage = Ui.Add<RawImage>(owner ? "Vidéo du vétérinaire" : "Vidéo du client", view);
        ui.uLocalVideoImage = Ui.Add<RawImage>("Ma vidéo", view);
        // Each side adjusts a different image: the owner its own video, the clinic the remote one,
        // each linked to the state handler.
        if (owner) Ui.Set(ui.uLocalVideoImage.gameObject.AddComponent<IOSAdjust>(), "stateHandler", state);
        else Ui.Set(ui.uRemoteVideoImage.gameObject.AddComponent<ImageAdjusterGalraVo>(), "stateHandler", state);
        PicturesRoaster roaster = Ui.Add<PicturesRoaster>("Photos", live.transform);
        roaster.pictureImage = Ui.Add<RawImage>("Photo partagée", Ui.Go("Partage", view, false).transform);
        // Both sides capture the owner's camera: the owner from its local image, the clinic from
        // the remote one. Only the clinic's taker is local and holds the call app.
        ScreenshotTaker taker = (owner ? ui.uLocalVideoImage : ui.uRemoteVideoImage).gameObject.AddComponent<ScreenshotTaker>();
        taker.local = !owner;
        taker.callApp = owner ? null : app;
        taker.picturesRoaster = roaster;
        Ui.Set(taker, "stateHandler", state);

        call.loader = Ui.Go("Attente", view);
        // The waiting text differs per side, and only the owner's rolls.
        call.waitingGameObject = Ui.Text(call.loader.transform, "En attente", owner ? "En attente de votre vétérinaire" : "En attente du client...").gameObject;
        if (owner) call.waitingGameObject.AddComponent<RollingText>();
        // The ready message and start button stay hidden until the waiting ends; starting hides
        // the whole loader.
        call.readyGameObject = Ui.Go("Prêt", call.loader.transform, false);
        Ui.Text(call.readyGameObject.transform, "Message", owner ? "Votre vétérinaire est prêt." : "Le client est connecté.");
        call.startButton = Ui.Button(call.readyGameObject.transform, owner ? "Rejoindre l'appel" : "Démarrer", call.HideLoader);

        HangUpPopUp hangUp = Ui.Add<HangUpPopUp>("Appel interrompu", view, false);
        Ui.Set(hangUp, "message", Ui.Text(hangUp.transform, "Message"));
        Ui.Set(hangUp, "countdown", Ui.Text(hangUp.transform, "Décompte"));
        Ui.Set(hangUp, "refreshButton", Ui.Button(hangUp.transform, "Actualiser", hangUp.Hide));
        // The pause notice is created hidden and is handed to the interrupted-call pop-up, which
        // holds it.
        GameObject pause = Ui.Text(view, "Pause", "La consultation est en pause : votre interlocuteur va revenir.").gameObject;
        pause.SetActive(false);
        Ui.Set(hangUp, "pauseObject", pause);
        call.connectionHangedUpWaiter = hangUp;

        // The flag given for the library's object is the owner flag.
        VideoLibrary library = Ui.Add<VideoLibrary>("Vidéothèque", view, owner);
        library.callApp = app;
        library.videoPlayer = Ui.Add<VideoPlayer>("Vidéo", view, false);
        Ui.Button(library.videoPlayer.transform, "Arrêter la vidéo", library.RequestStopVideo);
        library.libraryData = ScriptableObject.CreateInstance<VideoDataLibrary>();
        library.libraryData.library = new List<VideoData>();
        // Each line of the videos resource must hold at least three comma-separated cells: a kind,
        // a title and a clip path. Only the exact kind "chien" marks a dog video; for example
        // "chien,Walk,clips/walk" gives a dog entry titled Walk, and any other kind gives a cat
        // entry.
        foreach (string line in Resources.Load<TextAsset>("videos").text.Split('\n'))
        {
            string[] cells = line.Trim().Split(',');
            library.libraryData.library.Add(new VideoData { isChien = cells[0] == "chien", title = cells[1], clipPath = cells[2] });
        }
        return call;
    }

    // A list of chosen entries typed with an autocomplete of the lines of a resource; the CAT
    // list (no resource) takes the dog or cat list of the consultation's animal.
    static DisplayedList List(Transform parent, string name, string field, string resource, out Autocomplete autocomplete)
    {
        // The list's title label is its name, and its toggle button's label shows whether the
        // entries are unfolded.
        DisplayedList list = Ui.Add<DisplayedList>(name, parent);
        list.entries = new List<SelectedEntry>();
        Ui.Text(list.transform, "Titre", name);
        list.expansionStatusIndicator = Ui.Button(list.transform, "Déplier", list.ToggleList).GetComponentInChildren<TMP_Text>(true);
        list.expandedList = Ui.Go("Entrées", list.transform);
        list.layoutToRefresh = (RectTransform)list.transform;
        // Each chosen entry is cloned from this template, which carries a remove button and a
        // label.
        SelectedEntry entry = EngineLoop.CreatePrefab("Entrée").AddComponent<SelectedEntry>();
        Ui.Button(entry.transform, "Retirer", entry.RemoveEntry);
        Ui.Text(entry.transform, "Libellé");
        list.templatePrefab = entry.gameObject;

        // With no resource the care list takes two resources, one for dogs and one for cats; any
        // other list loads the single named resource.
        if (resource == null)
        {
            CATAutocomplete cat = list.gameObject.AddComponent<CATAutocomplete>();
            cat.chienTextAsset = Resources.Load<TextAsset>("catChien");
            cat.chatTextAsset = Resources.Load<TextAsset>("catChat");
            autocomplete = cat;
        }
        else
        {
            autocomplete = list.gameObject.AddComponent<Autocomplete>();
            autocomplete.textAsset = Resources.Load<TextAsset>(resource);
        }
        // The out parameter cannot be captured by the lambda below, so a local copy is used.
        Autocomplete typed = autocomplete;
        typed.inputField = Ui.Field(list.transform, field);
        typed.viewport = (RectTransform)Ui.Go("Suggestions", list.transform).transform;
        typed.viewport.gameObject.AddComponent<ScrollRect>();
        typed.listTransform = Ui.Go("Liste", typed.viewport).transform;
        // At most five suggestions are shown, and suggesting starts from the first typed
        // character.
        typed.maxChildrenCount = 5;
        typed.minLength = 1;
        AutoCompleteEntry suggestion = EngineLoop.CreatePrefab("Suggestion").AddComponent<AutoCompleteEntry>();
        suggestion.gameObject.AddComponent<Image>();
        suggestion.text = Ui.Text(suggestion.transform, "Label");
        typed.prefabEntry = suggestion.gameObject;
        CategoryEntry category = EngineLoop.CreatePrefab("Catégorie").AddComponent<CategoryEntry>();
        category.gameObject.AddComponent<Image>();
        category.text = Ui.Text(category.transform, "Label");
        category.viewport = Ui.Go("Sous-liste", category.transform, false);
        category.listTransform = category.viewport.transform;
        // A category's sub-list clones the same suggestion template as the top list.
        category.prefabEntry = suggestion.gameObject;
        typed.prefabCategory = category.gameObject;
        typed.inputField.onValueChanged.AddListener(typed.TextChanged);
        // Selecting the input shows the suggestion viewport; typing sends each change to the
        // autocomplete.
        typed.inputField.onSelect.AddListener(text => typed.EnableViewport(true));
        return list;
    }
}
