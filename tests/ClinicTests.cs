/*
 * Drives the clinic app end to end through the App harness. Each test first builds server state
 * with Api and Login, opens the app with Start(false), then sends text commands such as type,
 * click, pick, drag and wait through Do. It checks both the rendered Screen text and the server's
 * Store. The helpers Clinic, Owner, Clients and History seed accounts, vets, animals and
 * consultations over the API in a fixed order, so tests can address them as Users[1], Clinics[1]
 * or consultations 1 to 3. Shown and Part cut the screen text into the pieces a test compares.
 * RequestsManager.baseUrl and GALLERY_DIR are process-wide, and the tests that change them set
 * them back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using ApiServer;
using Xunit;

public class ClinicTests
{
    /// <summary>
    /// Sign-up form commands, one per '|' piece, passed to Do as an array. The phone is typed
    /// without its +33- prefix and the IBAN with spaces; C2 checks that both come out normalized in
    /// the store.
    /// </summary>
    const string SignUp = "type name Clinique du Parc|type phone 0102030405|type email parc@vet.fr|type password secret12|type confirmation secret12|"
        + "type address_1 1 rue des Lilas|type city Lyon|type bankName BNP|type bankAccountName Parc|type bankAccountIBAN FR76 3000 6000 0112 3456 7890 189|"
        + "type bankAccountBIC BNPAFRPP";
    // A clinic that signed up earlier (partner "Aucun"), with the given vets; returns its session.
    static string Clinic(App app, params string[] vets)
    {
        // Posts straight to the clinics route with the phone and IBAN already in stored form, so
        // the fields match what the sign-up form would send.
        app.Api("POST", "clinics", null, "{\"name\":\"Clinique du Parc\",\"phone\":\"+33-0102030405\",\"email\":\"parc@vet.fr\",\"password\":\"secret12\","
            + "\"address_1\":\"1 rue des Lilas\",\"city\":\"Lyon\",\"bankName\":\"BNP\",\"bankAccountName\":\"Parc\",\"bankAccountIBAN\":\"FR7630006000011234567890189\","
            + "\"bankAccountBIC\":\"BNPAFRPP\",\"howYouFoundUs\":\"Aucun\"}");
        string token = app.Login("parc@vet.fr", "secret12");
        // Each vet string must read "First Last": Split(' ')[0] is the first name and [1] the
        // last, so a third word is dropped and a single word throws.
        foreach (string vet in vets)
            app.Api("POST", "vets", token, "{\"firstname\":\"" + vet.Split(' ')[0] + "\",\"lastname\":\"" + vet.Split(' ')[1] + "\"}");
        return token;
    }

    // An owner signs up with the clinic's code and adds animals ("Rex DOG"), as the owner app does; returns its session.
    static string Owner(App app, string name, string phone, params string[] animals)
    {
        // First() takes the earliest clinic in the store, so a clinic must exist before any owner
        // is made, and every owner joins that one clinic.
        string code = app.Store.Clinics.Values.First().Code;
        // Civility "2" and the first name Alice are fixed, so every owner shows as "Mme <name>
        // Alice" in the clinic app's lists.
        app.Api("POST", "owners", null, "{\"civility\":\"2\",\"firstname\":\"Alice\",\"lastname\":\"" + name + "\",\"phone\":\"" + phone
            + "\",\"email\":\"" + name + "@mail.fr\",\"password\":\"secret12\",\"clinicCode\":\"" + code + "\"}");
        string token = app.Login(name + "@mail.fr", "secret12");
        // Each animal string is "Name SPECIES", split the same way as the vet names.
        foreach (string animal in animals)
            app.Api("POST", "animals", token, "{\"name\":\"" + animal.Split(' ')[0] + "\",\"species\":\"" + animal.Split(' ')[1] + "\"}");
        return token;
    }

    // The animals of the given ones that have a card or a row on screen.
    static string Shown(string screen, params string[] animals)
    {
        // Matches a name only as a whole indented line, "\n  Rex\n", so a name inside other text
        // is not counted. The result keeps the argument order, not the screen order: Shown(screen,
        // "Minou", "Rex") with both present gives "Minou Rex".
        return string.Join(" ", animals.Where(a => screen.Contains("\n  " + a + "\n")));
    }

    static string LogIn(App app)
    {
        // Returns the screen after the click, which is the dashboard when these credentials match
        // the ones Clinic posted.
        return app.Do("type email parc@vet.fr", "type password secret12", "click Se connecter");
    }

    [Fact]
    public void C1_StartChecksTheVersionThenRestoresTheSession()
    {
        using (App app = new App())
        {
            // With version "0.9" the update notice comes before anything else. Once Ignorer
            // dismisses it, the login page follows because no session is saved yet.
            app.Start(false, "0.9");
            Assert.Contains("Une mise à jour est disponible", app.Screen);
            app.Do("click Ignorer");
            Assert.Contains("== Connexion ==", app.Screen);
        }
    }

    [Fact]
    public void C2_ClinicSignUpWithPartnersAndBankChecks()
    {
        using (App app = new App())
        {
            app.Start(false);
            // The partner picker starts on Aucun and offers one other choice.
            Assert.Contains("partenaire: <Aucun> of Aucun | DRVETO", app.Do("click Créer un compte"));
            app.Do(SignUp.Split('|'));
            // Only the confirmation is wrong, so it is the only check that can fail.
            app.Do("type confirmation secret13", "pick partenaire DRVETO");
            Assert.Contains("La confirmation n'est pas identique à votre mot de passe.", app.Do("click Valider l'inscription"));
            // The rejected form leaves the store without any clinic.
            Assert.Empty(app.Store.Clinics);
            app.Do("click Fermer", "type confirmation secret12");
            Assert.Contains("== Connexion ==", app.Do("click Valider l'inscription"));
            Store.Clinic clinic = app.Store.Clinics.Values.Single();
            // Compares everything as one tuple so that a failure shows every field. The typed
            // 0102030405 is stored as +33-0102030405, and the spaced IBAN is stored without
            // spaces.
            Assert.Equal(("parc@vet.fr", "DRVETO", "+33-0102030405", "FR7630006000011234567890189", "BNPAFRPP"),
                (clinic.User.Email, clinic.Partner, clinic.Fields["phone"], clinic.Fields["bankAccountIBAN"], clinic.Fields["bankAccountBIC"]));
        }
    }

    // The sign-up form's checks in order (confirmation, required fields, password, IBAN, BIC); IBAN and BIC are sent without spaces.
    [Theory]
    [InlineData("password", "abcdefg1", null)]
    [InlineData("password", "abcdef1", "Votre mot de passe doit faire plus de 8 caractères.")]
    [InlineData("password", "abcdefgh", "Votre mot de passe doit contenir au moins 1 chiffre.")]
    [InlineData("city", "", "Vous devez remplir tous les champs obligatoires.")]
    [InlineData("bankAccountIBAN", "FR76 1234 5678 90", null)]
    [InlineData("bankAccountIBAN", "FR76 1234 5678 9", "Votre IBAN n'est pas valide.")]
    [InlineData("bankAccountIBAN", "fr7630006000011234567890189", "Votre IBAN n'est pas valide.")]
    [InlineData("bankAccountIBAN", "FR76123456789012345678901234567890", null)]
    [InlineData("bankAccountIBAN", "FR761234567890123456789012345678901", "Votre IBAN n'est pas valide.")]
    [InlineData("bankAccountBIC", "BNPA FR PP XXX", null)]
    [InlineData("bankAccountBIC", "BNPAFRP", "Votre BIC n'est pas valide.")]
    [InlineData("bankAccountBIC", "BNPA1RPP", "Votre BIC n'est pas valide.")]
    public void C2_SignUpChecksPasswordIbanAndBic(string field, string value, string error)
    {
        // Password rows: 8 characters with a digit pass, 7 fail, and none without a digit pass.
        // IBAN rows: lowercase "fr" fails. BIC rows: 11 letters typed with spaces pass, while 7
        // letters or a digit among the country letters fail.
        using (App app = new App())
        {
            app.Start(false);
            app.Do("click Créer un compte");
            app.Do(SignUp.Split('|'));
            // When the password is under test, the confirmation repeats it so only the password
            // rules can fail. All other rows keep the matching secret12.
            app.Do("type " + field + " " + value, "type confirmation " + (field == "password" ? value : "secret12"));
            string screen = app.Do("click Valider l'inscription");
            // An accepted value is compared with its spaces removed: "FR76 1234 5678 90" becomes
            // FR761234567890 (14 characters) and passes, one digit fewer fails, 34 characters pass
            // and 35 fail. The password is read from user 1 and every other field from clinic 1.
            if (error != null)
            {
                // Carriage returns are dropped so the panel's title, status and message lines
                // match on any platform.
                Assert.Contains("Erreur\n400\n" + error, screen.Replace("\r", ""));
                Assert.Empty(app.Store.Clinics);
            }
            else
                Assert.Equal(value.Replace(" ", ""), field == "password" ? app.Store.Users[1].Password : app.Store.Clinics[1].Fields[field]);
        }
    }

    [Fact]
    public void C3_LoginPromptsTheFirstVetThenLogsOut()
    {
        using (App app = new App())
        {
            // The clinic has no vet yet, so the dashboard must prompt for a first one.
            string clinic = Clinic(app);
            app.Start(false);
            string screen = LogIn(app);
            Assert.Contains("== Tableau de bord ==", screen);
            Assert.Contains("Ajouter un premier vétérinaire", screen);
            // The first-vet prompt has no close button, so it cannot be dismissed without adding a
            // vet.
            Assert.DoesNotContain("(Fermer)", screen);
            Assert.Contains("== Connexion ==", app.Do("click Se déconnecter"));
            // Logging out removes only the app's session. The one left is the helper's API login,
            // which is used below to add a vet.
            Assert.Single(app.Store.Sessions);
            // A restart after logout lands on the login page again, so no session was kept on the
            // device.
            app.Start(false);
            Assert.Contains("== Connexion ==", app.Screen);
            // The vet is added over the API while the app sits on the login page; the next login
            // reads it and no longer shows the prompt.
            app.Api("POST", "vets", clinic, "{\"firstname\":\"Jeanne\",\"lastname\":\"Martin\"}");
            screen = LogIn(app);
            Assert.Contains("== Tableau de bord ==", screen);
            Assert.DoesNotContain("premier vétérinaire", screen);
        }
    }

    [Fact]
    public void C4_PasswordResetIsRequestedForTheEmail()
    {
        using (App app = new App())
        {
            Clinic(app);
            app.Start(false);
            app.Do("click Mot de passe oublié", "type email parc@vet.fr");
            Assert.Contains("Email de réinitialisation envoyé", app.Do("click Envoyer"));
            // The server records each address a reset was asked for, and exactly one request was
            // made here.
            Assert.Equal(new[] { "parc@vet.fr" }, app.Store.PasswordResets);
            Assert.Contains("== Connexion ==", app.Do("click Valider"));
        }
    }

    [Fact]
    public void C5_AccountDetailsAfterPasswordConfirmationThenPasswordChange()
    {
        using (App app = new App())
        {
            Clinic(app, "Jeanne Martin");
            app.Start(false);
            LogIn(app);
            // The account form shows the phone without its +33- prefix.
            string screen = app.Do("click Compte");
            Assert.Contains("phone: [0102030405]", screen);
            Assert.Contains("email: [parc@vet.fr]", screen);
            app.Do("type city Villeurbanne", "type bankAccountIBAN FR76 1234 5678 90");
            // Saving asks for the password twice before anything is sent.
            Assert.Contains("Saisissez deux fois votre mot de passe", app.Do("click Enregistrer"));
            app.Do("type motDePasse secret12", "type motDePasse2 secret21");
            Assert.Contains("Les mots de passe ne sont pas identiques", app.Do("click Confirmer"));
            app.Do("click OK", "type motDePasse2 secret12");
            Assert.Contains("Vos modifications ont bien été enregistrées.", app.Do("click Confirmer"));
            Store.Clinic clinic = app.Store.Clinics[1];
            // The untouched phone is sent back in its prefixed form, and the new IBAN loses its
            // spaces: FR76 1234 5678 90 becomes FR761234567890.
            Assert.Equal(("Villeurbanne", "FR761234567890", "+33-0102030405"), (clinic.Fields["city"], clinic.Fields["bankAccountIBAN"], clinic.Fields["phone"]));

            app.Do("click OK", "click Changer le mot de passe", "type ancien secret12", "type nouveau nouveau1", "type nouveau2 nouveau2");
            Assert.Contains("Les mots de passe ne sont pas identiques", app.Do("click Valider le mot de passe"));
            app.Do("click OK", "type nouveau2 nouveau1");
            // The password form closes once the change succeeds, so its ancien field is gone from
            // the screen.
            Assert.DoesNotContain("ancien:", app.Do("click Valider le mot de passe"));
            Assert.Equal("nouveau1", clinic.User.Password);
        }
    }

    [Fact]
    public void C6_PricesEnteredWithTaxAreSentWithout()
    {
        using (App app = new App())
        {
            Clinic(app, "Jeanne Martin");
            app.Start(false);
            // All prices start at zero, and the dashboard flags that.
            Assert.Contains("Vos tarifs sont à zéro", LogIn(app));
            // Prices are typed with tax, and the comma in 10,5 is read as a decimal point.
            app.Do("click Tarifs", "type priceConsultation 60", "type priceUrgency 10,5", "click Enregistrer les tarifs", "type motDePasse secret12", "type motDePasse2 secret12");
            string screen = app.Do("click Confirmer");
            // Prices holds four values in a fixed order, with the consultation first and the
            // urgency last. Each is divided by 1.2: 60 gives 50 and 10.5 gives 8.75, and the two
            // untouched prices stay 0.
            Assert.Equal(new[] { 50m, 0m, 0m, 8.75m }, app.Store.Clinics[1].Prices.Values);
            // The screen turns the stored 50 back into 60.00 with tax, always with two decimals
            // and a point.
            Assert.Contains("60.00€TTC*\n  priceConsultation: [60.00]", screen);
            Assert.Contains("10.50€TTC*\n  priceUrgency: [10.50]", screen);
            Assert.DoesNotContain("Vos tarifs sont à zéro", screen);
        }
    }

    // A price is taken with 20 % tax and sent without, rounded to the cent; a comma is a decimal point; text sends nothing.
    [Theory]
    [InlineData("10", "8.33", "10.00")]
    [InlineData("12.5", "10.42", "12.50")]
    [InlineData("0,6", "0.5", "0.60")]
    [InlineData("0", "0", "0.00")]
    [InlineData("douze", null, "Valeur non valide")]
    public void C6_PriceTaxConversion(string typed, string stored, string shown)
    {
        using (App app = new App())
        {
            Clinic(app, "Jeanne Martin");
            app.Start(false);
            LogIn(app);
            // A valid price leads to the password step. "douze" is refused before that step, so
            // the screen after Enregistrer is the one compared.
            string screen = app.Do("click Tarifs", "type priceConsultation " + typed, "click Enregistrer les tarifs");
            if (stored != null)
                screen = app.Do("type motDePasse secret12", "type motDePasse2 secret12", "click Confirmer");
            Assert.Contains(shown, screen);
            // A refused value leaves the price at 0. For 12.5: 12.5 / 1.2 = 10.4166…, stored as
            // 10.42.
            Assert.Equal(decimal.Parse(stored ?? "0", CultureInfo.InvariantCulture), app.Store.Clinics[1].Prices["priceConsultation"]);
            // The zero-price warning shows exactly when the stored consultation price is 0,
            // including after the refused text.
            Assert.Equal((stored ?? "0") == "0", screen.Contains("Vos tarifs sont à zéro"));
        }
    }

    [Fact]
    public void C7_VetsAddEditDeleteWithPhotoAndSignature()
    {
        using (App app = new App())
        {
            // A fresh, empty temp directory becomes the gallery that the picture picker reads
            // through GALLERY_DIR.
            string gallery = Directory.CreateTempSubdirectory("gallery").FullName;
            Environment.SetEnvironmentVariable("GALLERY_DIR", gallery);
            Clinic(app);
            app.Start(false);
            LogIn(app);
            app.Do("type firstname Jeanne", "type lastname Martin", "type councilNumber 12345");
            // With the gallery empty, choosing a photo reports that instead of returning a
            // picture.
            Assert.Contains("No image in the gallery.", app.Do("click Choisir une photo"));
            // A blank 40x30 texture encoded as PNG is enough for the picker to load.
            File.WriteAllBytes(Path.Combine(gallery, "photo.png"), new UnityEngine.Texture2D(40, 30).EncodeToPNG());
            Assert.Contains("{photo: picture 40x30}", app.Do("click Annuler", "click Choisir une photo"));
            // After Signer and a drag across the drawing area, the button that validates the
            // signature is on screen.
            Assert.Contains("(Valider la signature)", app.Do("click Signer", "drag Dessin -40 0 40 10"));
            Assert.Contains("{signature: picture 100x100}", app.Do("click Valider la signature"));
            Assert.DoesNotContain("Ajouter un premier vétérinaire", app.Do("click Enregistrer"));
            Store.Vet vet = app.Store.Vets.Values.Single();
            Assert.Equal("12345", vet.Fields["councilNumber"]);
            // The photo and signature are stored as base64 images. Decoding the signature and
            // finding a pixel with red 0 shows that a dark stroke was drawn on it.
            Assert.NotEmpty(vet.Fields["photo"]);
            UnityEngine.Texture2D drawn = new UnityEngine.Texture2D(1, 1);
            Assert.True(drawn.LoadImage(Convert.FromBase64String(vet.Fields["signature"])));
            Assert.Contains(drawn.GetPixels32(), p => p.r == 0);

            // The list shows the photo at 256x256, not at the 40x30 it was picked at.
            Assert.Contains("Dr. Jeanne Martin\n  {Photo: picture 256x256}", app.Do("click Vétérinaires"));
            string screen = app.Do("click Modifier");
            Assert.Contains("Modifier mon vétérinaire", screen);
            Assert.Contains("lastname: [Martin]", screen);
            app.Do("type lastname Martin-Durand");
            Assert.Contains("Dr. Jeanne Martin-Durand", app.Do("click Enregistrer"));
            // The edit changes the same vet record, which is still held here.
            Assert.Equal("Martin-Durand", vet.Fields["lastname"]);

            // Deleting asks for a confirmation; Valider then removes the vet from both the store
            // and the list.
            Assert.Contains("Valider la suppression de ce vétérinaire ?", app.Do("click Supprimer"));
            screen = app.Do("click Valider");
            Assert.Contains("Vos modifications ont bien été enregistrées.", screen);
            Assert.DoesNotContain("Dr. Jeanne", screen);
            Assert.Empty(app.Store.Vets);
            // GALLERY_DIR is process-wide, so it is cleared for the other tests.
            Environment.SetEnvironmentVariable("GALLERY_DIR", null);
        }
    }

    // Two owners of the clinic: Alice Durand with Rex and Minou, Alice Bernard with Tom; the clinic app is logged in.
    static void Clients(App app)
    {
        // The clinic comes first because Owner reads the clinic code from the store.
        Clinic(app, "Jeanne Martin");
        Owner(app, "Durand", "0611223344", "Rex DOG", "Minou CAT");
        Owner(app, "Bernard", "0699887766", "Tom CAT");
        app.Start(false);
        LogIn(app);
    }

    [Fact]
    public void C8_ClientsListAndFilter()
    {
        using (App app = new App())
        {
            Clients(app);
            // Each animal gets its own row, repeating its owner's civility, names and phone.
            // Species DOG and CAT are shown as Chien and Chat.
            Assert.Contains("Mme Durand Alice\n  0611223344\n  Rex\n  Chien\n  Mme Durand Alice\n  0611223344\n  Minou\n  Chat\n  Mme Bernard Alice\n  0699887766\n  Tom\n  Chat\n",
                app.Do("click Clients"));
            string screen = app.Do("type name min", "click Rechercher");
            // "min" matches Minou only. Its row is followed straight by the text that Upcoming
            // also ends at, so no other row is listed.
            Assert.Contains("(Rechercher)\n  Mme Durand Alice\n  0611223344\n  Minou\n  Chat\nGalraVo", screen);
        }
    }

    // The filled search fields make the query, joined with "&"; each value must be contained, case ignored.
    [Theory]
    [InlineData("", "", "", "", "Rex Minou Tom")]
    [InlineData("dur", "", "", "", "Rex Minou")]
    [InlineData("", "", "0699", "", "Tom")]
    [InlineData("DUR", "", "", "rex", "Rex")]
    [InlineData("", "ali", "06", "o", "Minou Tom")]
    [InlineData("bern", "", "", "rex", "")]
    public void C8_ClientsFilterQuery(string lastname, string firstname, string phone, string name, string shown)
    {
        using (App app = new App())
        {
            Clients(app);
            string screen = app.Do("click Clients", "type lastname " + lastname, "type firstname " + firstname, "type phone " + phone, "type name " + name, "click Rechercher");
            // Examples: "ali", "06" and "o" together keep Minou and Tom, both owned by an Alice
            // with an 06 phone, while Rex has no o. "DUR" with "rex" shows that case is ignored.
            // "bern" with "rex" matches no row.
            Assert.Equal(shown, Shown(screen, "Rex", "Minou", "Tom"));
        }
    }

    // The requests list (cards waiting for a day) and the upcoming list of the appointments tab.
    static string Requests(string screen) { return Part(screen, "Demandes de rendez-vous", "Rendez-vous à venir"); }
    static string Upcoming(string screen) { return Part(screen, "Rendez-vous à venir", "GalraVo"); }
    static string Part(string screen, string from, string to)
    {
        // Cuts from the first from-heading up to the next to-heading after it. So Requests holds
        // only the request cards, and Upcoming holds the cards up to the closing text.
        int i = screen.IndexOf(from);
        return screen.Substring(i, screen.IndexOf(to, i + from.Length) - i);
    }

    [Fact]
    public void C9_AppointmentRequestsAssignedAndCancelled()
    {
        using (App app = new App())
        {
            string clinic = Clinic(app, "Jeanne Martin", "Paul Roux");
            // The consultation price is set through the clinic route, which needs the password.
            // The 50 without tax shows as 60€ on the paid request.
            app.Api("PATCH", "clinics/1", clinic, "{\"password\":\"secret12\",\"priceConsultation\":\"50\"}");
            string owner = Owner(app, "Durand", "0611223344", "Rex DOG", "Minou CAT");
            // Rex's PREVNT request is free and shows at once; Minou's CONSLT request stays hidden
            // until it is paid.
            app.Api("POST", "consultations", owner, "{\"type\":\"PREVNT\",\"animalId\":\"1\"}");
            app.Api("POST", "consultations", owner, "{\"type\":\"CONSLT\",\"animalId\":\"2\"}");
            app.Start(false);
            string screen = LogIn(app);
            Assert.Contains("Rex\n  {Photo: picture 64x64}\n  (Planifier)\n  (Refuser)\n  (en attente de validation)\n  Conseil.", Requests(screen));
            Assert.DoesNotContain("Minou", screen);
            // The paid request shows at the next poll, 30 s after the last one.
            app.Store.MarkPaid(2);
            // The two settle spans, 15 then 16, add up to 31, which is past the 30 s poll.
            app.Console.Settle(1f, 15f);
            Assert.DoesNotContain("Minou", app.Console.Screen());
            app.Console.Settle(1f, 16f);
            Assert.Contains("Minou\n  {Photo: picture 64x64}\n  (Planifier)\n  (Refuser)\n  (en attente de validation)\n  Consultation.\n  (en attente de validation)\n  Clinique du Parc.\n  60€.",
                Requests(app.Console.Screen()));

            DateTime day = DateTime.Today.AddDays(1);
            screen = app.Do("click Planifier");
            Assert.Contains("Client : Mme Durand Alice\n  Téléphone : 0611223344", screen);
            Assert.Contains("vétérinaire: <Jeanne Martin> of Jeanne Martin | Paul Roux", screen);
            // The day is typed as yyyy-MM-dd and the time picked as 14 and 30. The stored time is
            // therefore tomorrow at 14:30 local time, with Paul Roux as the vet.
            screen = app.Do("type jour " + day.ToString("yyyy-MM-dd"), "pick heure 14", "pick minute 30", "pick vétérinaire Paul Roux", "click Confirmer le rendez-vous");
            Store.Consultation minou = app.Store.Consultations[2];
            Assert.Equal((day.AddHours(14.5), "Roux"), (minou.ScheduledAt.Value.LocalDateTime, minou.Vet.Fields["lastname"]));
            Assert.DoesNotContain("Minou", Requests(screen));
            // The scheduled card moves to the upcoming list, with its day written in French long
            // format.
            Assert.Contains("Minou\n  {Photo: picture 64x64}\n  (Démarrer)\n  (Modifier)\n  (Annuler le rendez-vous)\n  " + day.ToString("dddd d MMMM yyyy", new CultureInfo("fr-FR"))
                + " 14:30\n  Consultation.\n  Paul Roux.", Upcoming(screen));

            // Refuser cancels the request after a confirmation, just as Annuler le rendez-vous
            // does below for the booked one.
            Assert.Contains("Confirmer l'annulation de la consultation ?", app.Do("click Refuser"));
            Assert.DoesNotContain("Rex", Requests(app.Do("click Valider")));
            app.Do("click Annuler le rendez-vous", "click Valider");
            Assert.DoesNotContain("Minou", app.Screen);
            // Refused and cancelled appointments both stay in the store, each with a cancel time.
            Assert.All(app.Store.Consultations.Values, k => Assert.NotNull(k.CanceledAt));

            // The next opening shows its own client, and a vet added meanwhile.
            app.Api("POST", "consultations", Owner(app, "Lefevre", "0799887766", "Tom CAT"), "{\"type\":\"PREVNT\",\"animalId\":\"3\"}");
            // The vet added through the app and the new request both appear only after the wait of
            // 31, which passes a poll.
            app.Do("click Vétérinaires", "click Ajouter un vétérinaire", "type firstname Nora", "type lastname Petit", "click Enregistrer", "click Rendez-vous", "wait 31");
            screen = app.Do("click Planifier");
            // The planning dialog takes its client from the card just opened and its vet list from
            // the current vets, not from the earlier opening.
            Assert.Contains("Client : Mme Lefevre Alice\n  Téléphone : 0799887766", screen);
            Assert.Contains("of Jeanne Martin | Paul Roux | Nora Petit", screen);
        }
    }

    // Rex seen by Jeanne Martin and Minou by Paul Roux today (finished as the live routes finish them), Tom booked only;
    // the clinic app opens its history tab.
    static string History(App app)
    {
        string clinic = Clinic(app, "Jeanne Martin", "Paul Roux");
        string owner = Owner(app, "Durand", "0611223344", "Rex DOG", "Minou CAT", "Tom CAT");
        // Consultations 1 to 3 are for animals 1 to 3. Math.Min(id, 2) gives Rex vet 1 (Jeanne)
        // and gives both Minou and Tom vet 2 (Paul).
        for (int id = 1; id <= 3; id++)
        {
            app.Api("POST", "consultations", owner, "{\"type\":\"PREVNT\",\"animalId\":\"" + id + "\"}");
            // The route's field is spelled scheduldedAt. All three are set to now, so they fall on
            // today.
            app.Api("PATCH", "consultations/" + id, clinic, "{\"scheduldedAt\":\"" + DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz") + "\",\"vetId\":\"" + Math.Min(id, 2) + "\"}");
            // Tom's consultation is never finished, so the history never lists him.
            if (id < 3)
                app.Api("PATCH", "live/finish/" + id, clinic, "{\"reportReasons\":\"Toux\",\"reportRecommandations\":\"Sirop\",\"discount\":\"0\"}");
        }
        app.Start(false);
        LogIn(app);
        return app.Do("click Historique");
    }

    [Fact]
    public void C14_HistoryWithDateAndVetFilter()
    {
        using (App app = new App())
        {
            string screen = History(app);
            // The date filter starts on today.
            Assert.Contains("du: " + DateTime.Today.ToString("yyyy-MM-dd"), screen);
            Assert.Contains("(Vétérinaire) Dr. Jeanne Martin", screen);
            Assert.Contains("Minou\n  {Photo: picture 64x64}\n  (Compte-rendu)\n  (Ordonnance)\n  (Facture)", screen);
            Assert.Contains("Conseil.\n  Jeanne Martin.", screen);
            Assert.Equal("Minou Rex", Shown(screen, "Minou", "Rex", "Tom"));
            // Clicking a vet's button unselects that vet. With Jeanne off, only Minou, seen by
            // Paul, is left.
            Assert.Equal("Minou", Shown(app.Do("click Dr. Jeanne Martin", "click Filtrer"), "Minou", "Rex"));
            string tomorrow = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            // With both ends on tomorrow, today's consultations are left out.
            Assert.Equal("", Shown(app.Do("type du " + tomorrow, "type au " + tomorrow, "click Filtrer"), "Minou", "Rex"));
        }
    }

    // The filter asks for the days between the two dates (in either order) and the selected vets; none selected is no vet filter.
    [Theory]
    [InlineData(0, 0, "", "Minou Rex")]
    [InlineData(0, -3, "", "Minou Rex")]
    [InlineData(-3, -1, "", "")]
    [InlineData(2, 1, "", "")]
    [InlineData(0, 0, "Paul", "Rex")]
    [InlineData(-1, 1, "Jeanne", "Minou")]
    [InlineData(0, 0, "Jeanne Paul", "Minou Rex")]
    public void C14_HistoryFilterQuery(int from, int to, string unselected, string shown)
    {
        using (App app = new App())
        {
            History(app);
            // Each name becomes the text of its button, "Dr. Paul Roux" or "Dr. Jeanne Martin".
            foreach (string vet in unselected.Split(' ', StringSplitOptions.RemoveEmptyEntries))
                app.Do("click Dr. " + vet + (vet == "Paul" ? " Roux" : " Martin"));
            // From and to are day offsets from today. (0, -3) is a reversed range that still
            // covers today, while (2, 1) and (-3, -1) miss today and show nothing.
            string screen = app.Do("type du " + DateTime.Today.AddDays(from).ToString("yyyy-MM-dd"),
                "type au " + DateTime.Today.AddDays(to).ToString("yyyy-MM-dd"), "click Filtrer");
            Assert.Equal(shown, Shown(screen, "Minou", "Rex"));
        }
    }

    [Fact]
    public void C15_ReportPrescriptionAndInvoicePdfsAreOpened()
    {
        using (App app = new App())
        {
            History(app);
            // A plain click takes the first card's button, and a #2 click takes the second card's.
            // The expected file names carry each consultation's reference.
            app.Do("click Compte-rendu#2", "click Ordonnance#2", "click Facture");
            foreach (string file in new[] { "Compte-rendu GV000001", "Ordonnance GV000001", "Facture GV000002" })
            {
                byte[] pdf = File.ReadAllBytes(Path.Combine(UnityEngine.Application.persistentDataPath, file + ".pdf"));
                Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf, 0, 4));
            }
        }
    }

    [Fact]
    public void C16_RequestAndFormErrorsAreShown()
    {
        using (App app = new App())
        {
            Clinic(app, "Jeanne Martin");
            app.Start(false);
            app.Do("type email parc@vet.fr", "type password faux1234");
            // The panel shows the failed action as its title, followed by the HTTP status and the
            // server's message.
            Assert.Contains("Connexion impossible\n401\nEmail ou mot de passe incorrect.\n(Fermer)", app.Do("click Se connecter"));
            app.Do("click Fermer", "click Mot de passe oublié", "type email inconnu@vet.fr");
            Assert.Contains("Réinitialisation impossible\n404\nAucun compte n'utilise cet email.", app.Do("click Envoyer"));
            app.Do("click Fermer", "click Retour", "click Créer un compte");
            app.Do(SignUp.Split('|'));
            // Signing up again with the existing clinic's email is refused with 409.
            Assert.Contains("Inscription impossible\n409\nCet email est déjà utilisé.", app.Do("click Valider l'inscription"));
            app.Do("click Fermer", "click Retour");
            LogIn(app);
            app.Do("click Compte", "click Changer le mot de passe", "type ancien secret12", "type nouveau court1", "type nouveau2 court1");
            Assert.Contains("Erreur\n400\nVotre mot de passe doit faire plus de 8 caractères.", app.Do("click Valider le mot de passe"));
            // The refused change left the stored password untouched.
            Assert.Equal("secret12", app.Store.Users[1].Password);
            // No answer at all (offline): the panel shows this failure, not the one before, and requests go on.
            string[] change = { "click Fermer", "click Changer le mot de passe", "type ancien secret12", "type nouveau longsecret1", "type nouveau2 longsecret1", "click Valider le mot de passe" };
            // Nothing answers on port 9 of the loopback address, so the request fails with no HTTP
            // status and the panel shows 0.
            RequestsManager.baseUrl = "http://127.0.0.1:9/api/";
            Assert.Contains("Un problème est survenu\n0\n(Fermer)", app.Do(change));
            // baseUrl is static, so it is pointed back at the test server both for the retry and
            // for the other tests.
            RequestsManager.baseUrl = app.Server.Url + "/api/";
            app.Do(change);
            // The retry after the failure still goes through and changes the password.
            Assert.Equal("longsecret1", app.Store.Users[1].Password);
        }
    }

    // The error table is keyed by method + path (query included) and, within a route, by "code : message".
    [Theory]
    [InlineData("POST", "auth/login", 500, "Server error", "Connexion impossible\n500\n(Fermer)")]
    [InlineData("POST", "auth/resetPassword", 422, "Missing field email", "Réinitialisation impossible\n422\nVeuillez saisir votre email.")]
    [InlineData("GET", "clients", 401, "Unauthorized", "Recherche impossible\n401\n(Fermer)")]
    [InlineData("GET", "clients?name=Rex", 401, "Unauthorized", "Un problème est survenu\n401\n(Fermer)")]
    [InlineData("PATCH", "clinics/1", 403, "Wrong password", "Un problème est survenu\n403\n(Fermer)")]
    public void C16_ErrorPanelLooksUpRouteAndCode(string method, string path, int status, string message, string shown)
    {
        // Rows: on a known route, an unknown code keeps the route's title but shows no message
        // (500 on login), while a known code gets its French text (422). The same route with a
        // query, clients?name=Rex, falls back to the generic title.
        using (App app = new App())
        {
            app.Start(false);
            // The body has the server's error shape, an errors object holding a code and a
            // message.
            string body = "{\"errors\":{\"code\":" + status + ",\"message\":\"" + message + "\"}}";
            // ShowError is called directly, with no real request; the helper's method and full URL
            // act as the route key.
            InterfaceManager.Instance.ShowError(new RequestError
            {
                err = new Proyecto26.RequestException("HTTP " + status, status, body),
                helper = new Proyecto26.RequestHelper { Method = method, Uri = RequestsManager.baseUrl + path }
            });
            Assert.Contains(shown, app.Console.Screen());
        }
    }
}
