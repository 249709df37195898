/*
 * Drives the owner app through the same App harness, started with Start(true). Setup creates a
 * clinic, its vet, the owner Alice and her dog Rex through the server routes and keeps their
 * tokens and ids in a World. Book puts a consultation on the calendar the way the clinic would,
 * and SignIn logs Alice in through the welcome and login pages. Tests then read the screen text,
 * the Store and files under the persistent data path. The Rules tests parse Consultation JSON
 * directly, and the final test calls the picture manager, ticking EngineLoop until callbacks
 * arrive instead of going through Do.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using ApiServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OwnerTests
{
    const string Email = "alice@mail.fr", Password = "motdepasse1";
    /// <summary>
    /// Holds the tokens of the clinic and of Alice, plus the ids of the vet and of Rex as the
    /// routes return them.
    /// </summary>
    class World { public string Clinic, Owner; public int Vet, Rex; }

    // The clinic (with its vet) and its client Alice with her dog Rex, signed up through the server's routes.
    static World Setup(App app, string phone = "+33-0102030405")
    {
        World w = new World();
        // Prices are given without tax, 25 for a consultation and 40 for an urgency, and Alice
        // sees them as 30.00€ and 48.00€. The phone parameter lets O9 vary the number the app
        // dials.
        string code = (string)app.Api("POST", "clinics", null, new { email = "clinique@vet.fr", password = "secret123", name = "Clinique du Parc", phone, priceConsultation = "25", priceUrgency = "40" })["clinicCode"];
        w.Clinic = app.Login("clinique@vet.fr", "secret123");
        w.Vet = (int)app.Api("POST", "vets", w.Clinic, new { firstname = "Paul", lastname = "Durand" })["id"];
        // Alice's phone is sent with its +33- prefix, and she joins the clinic through the code
        // returned above.
        app.Api("POST", "owners", null, new { civility = "2", firstname = "Alice", lastname = "Martin", phone = "+33-0601020304", email = Email, password = Password, clinicCode = code });
        w.Owner = app.Login(Email, Password);
        w.Rex = (int)app.Api("POST", "animals", w.Owner, new { name = "Rex", species = "DOG", sex = "1", birthDate = "2018-05-01" })["id"];
        return w;
    }

    // A booking by Alice for Rex (paid at once when it has a price), given a time that many minutes from now by the clinic.
    static int Book(App app, World w, string type, double minutes)
    {
        // A CONSLT booking is marked paid in the store right after the request; any other type is
        // left unpaid.
        int id = (int)app.Api("POST", "consultations", w.Owner, new { type, animalId = w.Rex.ToString() })["consultationId"];
        if (type == "CONSLT") app.Store.MarkPaid(id);
        // Negative minutes give a time already passed; for example, -20 gives a consultation due
        // 20 minutes ago.
        string at = DateTimeOffset.Now.AddMinutes(minutes).ToString("yyyy-MM-ddTHH:mm:sszzz");
        app.Api("PATCH", "consultations/" + id, w.Clinic, new { scheduldedAt = at, vetId = w.Vet.ToString() });
        return id;
    }

    static string SignIn(App app)
    {
        // The owner app opens on the welcome slides, whose Se connecter leads to the login form
        // with its own Se connecter button.
        return app.Start(true).Do("click Se connecter", "type email " + Email, "type password " + Password, "click Se connecter");
    }

    static string Stdout(Action action)
    {
        // Console output goes to a buffer while the action runs and is restored in finally, even
        // if the action throws. The URLs the app would open are read from that buffer.
        TextWriter old = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    [Fact]
    public void O1_StartRestoresTheSavedSessionElseShowsTheSlides()
    {
        using (App app = new App())
        {
            // Setup logs in only through the API, so the app has no saved session and shows the
            // slides.
            Setup(app);
            app.Start(true);
            Assert.Contains("== Bienvenue ==\n  Consultez votre vétérinaire en vidéo.", app.Screen);
            Assert.Contains("Prenez rendez-vous en quelques clics.", app.Do("click Suivant"));
            Assert.Contains("== Accueil ==", SignIn(app));
            // After a real sign-in, a restart goes straight to the home page, because the session
            // was saved on the device.
            app.Start(true);
            Assert.StartsWith("== Accueil ==", app.Screen);
            Assert.Contains("(Prendre rendez-vous)", app.Screen);
        }
    }

    [Fact]
    public void O2_SignUpWithClinicCodeLoginLogoutAndPasswordReset()
    {
        using (App app = new App())
        {
            // A clinic with no vet or owner is enough to get a code.
            string code = (string)app.Api("POST", "clinics", null, new { email = "clinique@vet.fr", password = "secret123", name = "Clinique du Parc" })["clinicCode"];
            app.Start(true).Do("click Créer un compte", "click Mme", "type firstname Alice", "type lastname Martin", "type phone 0601020304",
                "type email " + Email, "type password " + Password, "type clinicCode " + code, "click Valider l'inscription");
            Assert.StartsWith("== Connexion ==", app.Screen);
            Store.Owner owner = app.Store.Owners.Values.Single();
            // Mme maps to civility 2, and the phone gets the +33- prefix.
            Assert.Equal((2, "+33-0601020304", code), (owner.Civility, owner.Fields["phone"], owner.Clinic.Code));

            // No animal yet: the add-animal page comes first.
            app.Do("type email " + Email, "type password " + Password, "click Se connecter");
            Assert.StartsWith("== Ajouter un animal ==", app.Screen);
            app.Do("click Retour à l'accueil", "click Profil", "click Se déconnecter");
            Assert.StartsWith("== Bienvenue ==", app.Screen);
            // Logging out removes the session on the server and the saved ownerId in PlayerPrefs.
            Assert.Empty(app.Store.Sessions);
            Assert.False(PlayerPrefs.HasKey("ownerId"));

            app.Do("click Se connecter", "click Mot de passe oublié", "type email " + Email, "click Envoyer");
            Assert.Contains("Email de réinitialisation envoyé", app.Screen);
            Assert.StartsWith("== Connexion ==", app.Do("click Valider"));
            Assert.Equal(new[] { Email }, app.Store.PasswordResets);
        }
    }

    [Fact]
    public void O3_AnimalsListAddWithGalleryPhotoEditDelete()
    {
        // Each run uses its own gallery directory; finally removes it and clears GALLERY_DIR.
        string gallery = Path.Combine(Path.GetTempPath(), "galravo-gallery-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(gallery);
        File.WriteAllBytes(Path.Combine(gallery, "minou.png"), new Texture2D(64, 48).EncodeToPNG());
        Environment.SetEnvironmentVariable("GALLERY_DIR", gallery);
        try
        {
            using (App app = new App())
            {
                World w = Setup(app);
                SignIn(app);
                app.Do("click Mes animaux", "click Ajouter un animal", "type name Minou", "click Chat", "click Femelle",
                    "type mois 3", "type annee 2021");
                // A file that is no picture: the alert is shown and the loading screen goes away.
                File.WriteAllText(Path.Combine(gallery, "abimee.png"), "?");
                // The picker must drop its loading screen even when the file cannot be read.
                Assert.DoesNotContain("Chargement...", app.Do("click Choisir une photo"));
                File.Delete(Path.Combine(gallery, "abimee.png"));
                app.Do("click Choisir une photo");
                Assert.Contains("{photo: picture 64x48}", app.Screen);
                app.Do("click Ajouter l'animal", "click Mes animaux");
                Store.Animal minou = app.Store.Animals.Values.Single(a => a.Fields["name"] == "Minou");
                // Chat and Femelle are stored as CAT and "0", and month 3 with year 2021 as the
                // first of March 2021.
                Assert.Equal(("CAT", "0", new DateTime(2021, 3, 1)), (minou.Fields["species"], minou.Fields["sex"], minou.BirthDate.Value));
                // Rex has no photo (the placeholder); Minou's uploaded one is shown and kept in the cache.
                Assert.Contains("(Animal) Rex\n    Rex\n    {Photo: picture 64x64}\n  (Animal) Minou\n    Minou\n    {Photo: picture 256x256}", app.Screen);
                // Only animals with a photo get a cached <id>.png under the persistent data path.
                Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, minou.Id + ".png")));
                Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, w.Rex + ".png")));

                app.Do("click Minou", "click Modifier l'animal");
                Assert.Contains("name: [Minou]", app.Screen);
                app.Do("type name Minette", "type weight 4.5", "click Stérilisé", "click Enregistrer");
                // The weight is stored as a number and the sterilized switch as "1".
                Assert.Equal(("Minette", 4.5m, "1"), (minou.Fields["name"], minou.Weight, minou.Fields["isSterilized"]));

                app.Do("click Mes animaux", "click Minette", "click Modifier l'animal", "click Supprimer l'animal", "click Mes animaux");
                Assert.DoesNotContain("Minette", app.Screen);
                // Deleting Minette leaves only Rex in the store.
                Assert.Equal(new[] { w.Rex }, app.Store.Animals.Keys);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("GALLERY_DIR", null);
            Directory.Delete(gallery, true);
        }
    }

    [Fact]
    public void O4_ProfileEmailAndPasswordChange()
    {
        using (App app = new App())
        {
            Setup(app);
            SignIn(app);
            app.Do("click Profil");
            // The profile shows the phone without its prefix.
            Assert.Contains("lastname: [Martin]\n  firstname: [Alice]\n  phone: [0601020304]", app.Screen);
            app.Do("type phone 0611111111", "click M.", "click Enregistrer");
            Assert.Contains("Vos modifications ont bien été enregistrées.", app.Screen);
            Store.Owner owner = app.Store.Owners.Values.Single();
            // M. maps to civility 1, and the new phone is stored with the prefix.
            Assert.Equal((1, "+33-0611111111"), (owner.Civility, owner.Fields["phone"]));

            app.Do("click OK", "click Changer d'email", "type email alice@autre.fr", "type password faux12345", "click Valider l'email");
            Assert.Contains("403", app.Screen);
            // A wrong password was refused with 403; #2 clicks the second Fermer button on screen.
            app.Do("click Fermer#2", "type password " + Password, "click Valider l'email");
            Assert.Equal("alice@autre.fr", owner.User.Email);
            // A successful change closes the email form.
            Assert.DoesNotContain("Valider l'email", app.Screen);

            app.Do("click Changer le mot de passe", "type ancien " + Password, "type nouveau nouveau123", "type nouveau2 nouveau124", "click Valider le mot de passe");
            Assert.Contains("Les mots de passe ne sont pas identiques", app.Screen);
            app.Do("click OK", "type nouveau2 nouveau123", "click Valider le mot de passe");
            Assert.Equal("nouveau123", owner.User.Password);
        }
    }

    [Fact]
    public void O5_BookingUrgencyWarningFreeAndPaid()
    {
        using (App app = new App())
        {
            Setup(app);
            SignIn(app);
            app.Do("click Prendre rendez-vous", "click Urgence");
            // The urgency price is shown with tax: 40 × 1.2 = 48.00.
            Assert.Contains("Animal concerné : Rex.\n  Type de consultation : Urgence.\n  Votre clinique : Clinique du Parc.\n  Tarif : 48.00€.", app.Screen);
            app.Do("click Continuer");
            Assert.StartsWith("== Urgence ==", app.Screen);
            Assert.Contains("OpenURL: tel://0102030405", Stdout(() => app.Do("click Appeler la clinique")));
            Assert.Contains("(Confirmer) Procéder au paiement", app.Do("click Continuer"));

            // Free: confirmed at once.
            app.Do("click Retour", "click Conseil", "click Continuer");
            Assert.Contains("(Confirmer) Envoyer ma demande de rendez-vous", app.Screen);
            Assert.StartsWith("== Demande envoyée ==", app.Do("click Confirmer"));
            // A Conseil is sent as PREVNT at price 0 and goes through without any payment.
            Assert.Equal(("PREVNT", 0m), app.Store.Consultations.Values.Select(k => (k.Type, k.Price)).Single());

            // Paid: the payment page answers unpaid.
            app.Do("click Retour à l'accueil", "click Prendre rendez-vous", "click Consultation", "click Continuer");
            // The consultation price is shown with tax: 25 × 1.2 = 30.00.
            Assert.Contains("Tarif : 30.00€.", app.Screen);
            app.Do("click Confirmer");
            Assert.Contains("Paiement échoué pour raison : 402 - Payment not received", app.Screen);
            Assert.DoesNotContain("Chargement...", app.Screen);
            // The failed payment leaves the second consultation unpaid and the loading screen
            // gone.
            Assert.Null(app.Store.Consultations[2].PaidAt);

            // Paid on the page this time (the billing stand-in only takes the test's payment).
            app.Do("click Annuler");
            // The button is clicked through its onClick, and the loop is ticked only until the
            // third consultation exists and no work is pending. That lets the test mark it paid
            // before the page checks again.
            app.Console.Find("Confirmer").GetComponent<Button>().onClick.Invoke();
            // The Store is read under its own lock.
            Assert.True(EngineLoop.TickUntil(() => { lock (app.Store) return app.Store.Consultations.Count == 3 && EngineLoop.PendingWork == 0; }));
            app.Store.MarkPaid(3);
            Assert.StartsWith("== Demande envoyée ==", app.Do("wait 1"));
            // The stored price stays without tax, at 25.
            Assert.Equal(25m, app.Store.Consultations[3].Price);
        }
    }

    [Fact]
    public void O6_UpcomingNextStartSoonResumeAndCancel()
    {
        using (App app = new App())
        {
            World w = Setup(app);
            // One booking is 10 minutes ahead, inside the start window, and the other is two days
            // ahead.
            int soon = Book(app, w, "PREVNT", 10), later = Book(app, w, "PREVNT", 2 * 24 * 60);
            // The expected date is the scheduled time in local time, in French full format.
            string day = app.Store.Consultations[soon].ScheduledAt.Value.LocalDateTime.ToString("f", new System.Globalization.CultureInfo("fr-FR"));
            SignIn(app);
            Assert.Contains("{Photo: picture 64x64}\n  " + day + "\n  Conseil.\n  Paul Durand.", app.Screen);
            Assert.Contains("Votre consultation (Conseil) pour Rex va bientôt commencer.\n  (Rejoindre)", app.Screen);
            Assert.DoesNotContain("(Démarrer la consultation) [disabled]", app.Screen);

            // Plus tard dismisses the prompt, and #2 cancels the second card's booking, the later
            // one.
            app.Do("click Plus tard", "click Annuler le rendez-vous#2");
            Assert.Contains("Confirmer l'annulation de la consultation ?", app.Screen);
            app.Do("click Valider");
            Assert.NotNull(app.Store.Consultations[later].CanceledAt);
            Assert.Null(app.Store.Consultations[soon].CanceledAt);

            // The vet starts the call: the next poll offers to resume it.
            app.Api("PATCH", "live/call/" + soon, w.Clinic);
            // A wait of 31 passes the next poll.
            app.Do("wait 31");
            Assert.Contains("Votre consultation (Conseil) pour Rex est en cours.", app.Screen);
            Assert.Contains("(Démarrer la consultation) Reprendre la consultation", app.Screen);
            Assert.StartsWith("== Consultation ==", app.Do("click Démarrer la consultation"));
        }
    }

    // Open from 15 minutes before (10 minutes: see above), and still once the time has passed.
    [Theory]
    [InlineData(16, false)]
    [InlineData(-30, true)]
    public void O6_StartOpensFifteenMinutesBefore(double minutes, bool open)
    {
        using (App app = new App())
        {
            World w = Setup(app);
            Book(app, w, "PREVNT", minutes);
            SignIn(app);
            // At 16 minutes ahead the start button is disabled and no prompt shows. At 30 minutes
            // late the button is enabled and the prompt still shows.
            Assert.Equal(!open, app.Screen.Contains("(Démarrer la consultation) [disabled]"));
            Assert.Equal(open, app.Screen.Contains("va bientôt commencer"));
        }
    }

    [Theory]
    [InlineData("consult?12", 12)]
    [InlineData("galravo://consult?12", 12)]
    [InlineData("consult", 0)]
    [InlineData("consult?1?2", 0)]
    public void O6_DeepLinkOnlyTakesConsultAndItsId(string url, int id)
    {
        using (App app = new App())
        {
            app.Start(true).Do("link " + url);
            // Only "consult" with exactly one ?-part is taken, with or without the app's URL
            // scheme prefix. A missing id or two ?-parts leave consultID at 0.
            Assert.Equal(id, ProcessDeepLinkMngr.Instance.consultID);
        }
    }

    [Fact]
    public void O7_HistoryWithReportPrescriptionAndInvoice()
    {
        using (App app = new App())
        {
            World w = Setup(app);
            // The booking is 20 minutes in the past and paid. The clinic then calls it and
            // finishes it with a report, a prescription and a discount.
            int id = Book(app, w, "CONSLT", -20);
            app.Api("PATCH", "live/call/" + id, w.Clinic);
            app.Api("PATCH", "live/finish/" + id, w.Clinic, new { reportReasons = "Toux", reportExamination = "RAS", reportHypotheses = "Rhume",
                reportTakeActions = "Repos", reportRecommandations = "Sirop 5 ml", discount = "500" });
            SignIn(app);
            app.Do("click Historique");
            // With nothing ahead, the history lists Rex among the past consultations.
            Assert.Contains("Aucune consultation à venir.\n  Passées\n  Rex", app.Screen);
            Assert.Contains("Une remise vous a été accordée.", app.Screen);
            Assert.Contains("Consultation.\n  Paul Durand.\n  Clinique du Parc.\n  25€.", app.Screen);
            app.Do("click Compte-rendu", "click Ordonnance", "click Facture");
            foreach (string document in new[] { "Compte-rendu", "Ordonnance", "Facture" })
            {
                string file = Path.Combine(Application.persistentDataPath, document + " " + app.Store.Consultations[id].Reference + ".pdf");
                Assert.StartsWith("%PDF", File.ReadAllText(file));
            }
        }
    }

    [Theory]
    [InlineData("+33-0102030405", "tel://0102030405")]
    [InlineData("+33-612345678", "tel://0612345678")]
    public void O9_CallTheClinic(string phone, string url)
    {
        using (App app = new App())
        {
            Setup(app, phone);
            SignIn(app);
            // The +33- prefix becomes a leading 0 only when the number lacks one: 612345678 gives
            // 0612345678, and 0102030405 stays as it is.
            Assert.Contains("OpenURL: " + url + "\n", Stdout(() => app.Do("click Appeler la clinique")));
        }
    }

    static Consultation Parse(string fields)
    {
        // Wraps the given fields in a fixed consultation JSON with animal, vet, owner and clinic.
        // The fields string is the tail of the object and must not begin with a comma.
        return Consultation.FromJSONObject(new JSONObject("{\"type\":\"CONSLT\",\"animal\":{\"id\":1,\"name\":\"Rex\",\"photo\":null}," +
            "\"vet\":{\"id\":3,\"firstname\":\"Paul\",\"lastname\":\"Durand\"},\"owner\":{\"id\":2,\"civility\":1,\"firstname\":\"A\",\"lastname\":\"B\",\"phone\":\"0\"}," +
            "\"clinic\":{\"name\":\"C\"}," + fields + "}"), 7);
    }

    [Theory]
    [InlineData(null, null, null, null, Consultation.STATUS.REQUESTED)]
    [InlineData("2030-01-02T10:00:00+01:00", null, null, null, Consultation.STATUS.SCHEDULED)]
    [InlineData("2030-01-02T10:00:00+01:00", "2030-01-02T10:01:00+01:00", null, null, Consultation.STATUS.STARTED)]
    [InlineData("2030-01-02T10:00:00+01:00", "2030-01-02T10:01:00+01:00", "2030-01-02T10:20:00+01:00", null, Consultation.STATUS.HANGED)]
    [InlineData("2030-01-02T10:00:00+01:00", null, null, "2030-01-02T10:30:00+01:00", Consultation.STATUS.FINISHED)]
    public void Rules_ConsultationStatusFromItsTimestamps(string scheduled, string started, string hungUp, string finished, Consultation.STATUS status)
    {
        // Null dates are written as JSON null, and all others are quoted.
        Func<string, string> date = d => d == null ? "null" : "\"" + d + "\"";
        Consultation c = Parse($"\"scheduldedAt\":{date(scheduled)},\"startedAt\":{date(started)},\"hungUpAt\":{date(hungUp)},\"finishedAt\":{date(finished)},\"price\":0");
        // A set start date gives STARTED, and a hang-up on top of it gives HANGED. A finish gives
        // FINISHED even without a start, a day alone gives SCHEDULED, and no dates give REQUESTED.
        Assert.Equal(status, c.status);
        // The vet is read only with a day set.
        Assert.Equal(scheduled == null ? null : "Paul", c.vetFirstname);
    }

    [Theory]
    [InlineData("25", "0", 30f, 30f)]
    [InlineData("10.99", "0", 13.19f, 13.19f)]
    [InlineData("\"12.50\"", "\"5\"", 15f, 10f)]
    [InlineData("null", "null", 0f, 0f)]
    [InlineData("-5", "0", -5f, -5f)]
    public void Rules_ConsultationPriceWithTaxAndRefund(string price, string refund, float withTax, float paid)
    {
        Consultation c = Parse($"\"scheduldedAt\":null,\"price\":{price},\"paymentRefundAmount\":{refund}");
        // The price with tax is rounded to cents: 10.99 × 1.2 = 13.188 gives 13.19. Quoted numbers
        // are read too, so "12.50" gives 15, and a refund of "5" leaves 10 paid. null counts as 0,
        // and -5 comes back as -5.
        Assert.Equal(withTax, c.GetTTCPrice(), 3);
        Assert.Equal(paid, c.GetTTCPrice() - c.refundAmount, 3);
    }

    [Fact]
    public void Rules_AnimalPicturesShareOneDownloadAndStayCachedUntilForced()
    {
        using (App app = new App())
        {
            World w = Setup(app);
            // Rex's photo is set over the API as a 32x16 PNG in base64.
            app.Api("PATCH", "animals/" + w.Rex, w.Owner, new { photo = Convert.ToBase64String(new Texture2D(32, 16).EncodeToPNG()) });
            app.Start(true);
            JSONObject login = JSONObject.Create();
            login.AddField("email", Email);
            login.AddField("password", Password);
            bool logged = false;
            // Logs in through the request layer rather than the screens, then ticks until the
            // callback has run.
            OwnerRequests.Connexion(login, x => logged = true);
            Assert.True(EngineLoop.TickUntil(() => logged));

            Texture2D first = null, second = null, cached = null, forced = null;
            // Both requests are made before any tick, so they share one download and receive the
            // same texture.
            AnimalPicturesManager.Instance.RequestAnimalPicture(w.Rex, t => first = t);
            AnimalPicturesManager.Instance.RequestAnimalPicture(w.Rex, t => second = t);
            Assert.True(EngineLoop.TickUntil(() => first != null && second != null));
            Assert.Same(first, second);
            Assert.Equal((32, 16), (first.width, first.height));
            // The download is cached as <id>.png in the persistent data path.
            string file = Path.Combine(Application.persistentDataPath, w.Rex + ".png");
            Assert.True(File.Exists(file));

            // A new photo on the server: the cache answers at once with the old one until a forced load.
            app.Api("PATCH", "animals/" + w.Rex, w.Owner, new { photo = Convert.ToBase64String(new Texture2D(8, 8).EncodeToPNG()) });
            // Without force, the cached texture is answered at once, with no tick needed, even
            // though the server now has a new photo.
            AnimalPicturesManager.Instance.RequestAnimalPicture(w.Rex, t => cached = t);
            Assert.Same(first, cached);
            // Forcing the request downloads the 8x8 photo and rewrites the cached file.
            AnimalPicturesManager.Instance.RequestAnimalPicture(w.Rex, t => forced = t, true);
            Assert.True(EngineLoop.TickUntil(() => forced != null));
            Texture2D saved = new Texture2D(2, 2);
            saved.LoadImage(File.ReadAllBytes(file));
            Assert.Equal((8, 8), (forced.width, saved.width));

            // An animal without photo is answered with none each time it is asked for.
            int milo = (int)app.Api("POST", "animals", w.Owner, new { name = "Milo", species = "CAT", sex = "0", birthDate = "2020-01-01" })["id"];
            int answers = 0;
            // A null answer adds 1 and a picture adds 10, so totals of 1 and then 2 show that both
            // requests got null.
            AnimalPicturesManager.Instance.RequestAnimalPicture(milo, t => answers += t == null ? 1 : 10);
            Assert.True(EngineLoop.TickUntil(() => answers == 1));
            AnimalPicturesManager.Instance.RequestAnimalPicture(milo, t => answers += t == null ? 1 : 10);
            Assert.True(EngineLoop.TickUntil(() => answers == 2));
        }
    }
}
