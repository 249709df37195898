using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ApiServer;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Accounts put straight into the API stand-in's store, as if they had signed up earlier.
static class Seed
{
    public const string Password = "Motdepasse1!";

    public static Store.Clinic Clinic(Store store)
    {
        // Locks the store because a running server may read it on its own threads.
        lock (store)
        {
            Store.User user = store.NewUser("clinique@test.fr", Password);
            // The clinic takes its user's Id, so clinic and account share one key in the store.
            Store.Clinic clinic = new Store.Clinic { Id = user.Id, User = user, Code = store.NewClinicCode() };
            user.Clinic = store.Clinics[clinic.Id] = clinic;
            // Name and value alternate in this array; the loop below reads them two at a time.
            string[] fields = { "name", "Clinique du Parc", "phone", "+33-102030405", "email", user.Email, "timezone", "Europe/Paris",
                "address_1", "1 rue du Parc", "zipCode", "75001", "city", "Paris", "registrationNumber", "123", "bankName", "Banque",
                "bankAccountName", "Clinique", "bankAccountIBAN", "FR7630006000011234567890189", "bankAccountBIC", "AGRIFRPP" };
            for (int i = 0; i < fields.Length; i += 2) clinic.Fields[fields[i]] = fields[i + 1];
            // Each seeded clinic gets one vet, which Owner later assigns to every appointment.
            Store.Vet vet = store.NewVet(clinic);
            vet.Fields["firstname"] = "Ana";
            vet.Fields["lastname"] = "Martin";
            return clinic;
        }
    }

    // An owner of that clinic with a dog and one appointment per given day from now (none: no appointment).
    public static Store.Owner Owner(Store store, Store.Clinic clinic, params double[] days)
    {
        lock (store)
        {
            Store.User user = store.NewUser("owner@test.fr", Password);
            // Like the clinic, the owner shares its user's Id.
            Store.Owner owner = new Store.Owner { Id = user.Id, User = user, Civility = 1, Clinic = clinic };
            user.Owner = store.Owners[owner.Id] = owner;
            owner.Fields["firstname"] = "Léa";
            owner.Fields["lastname"] = "Petit";
            owner.Fields["phone"] = "+33-601020304";
            // Each owner gets a single dog, and every appointment below is for it.
            Store.Animal dog = store.AddAnimal(new Store.Animal { Owner = owner, Weight = 12 });
            dog.Fields["name"] = "Rex";
            dog.Fields["species"] = "DOG";
            dog.Fields["sex"] = "1";
            // Each value is an offset in days from now, so 1 is tomorrow, -60 two months ago, and
            // 0.003 about four minutes ahead.
            foreach (double day in days)
            {
                Store.Consultation k = store.NewConsultation();
                k.Type = "CONSLT";
                k.Animal = dog;
                k.Owner = owner;
                k.Clinic = clinic;
                // Needs the vet created by Clinic; with no vet this index fails.
                k.Vet = clinic.Vets[0];
                k.ScheduledAt = DateTimeOffset.Now.AddDays(day);
            }
            return owner;
        }
    }

    public static string LogIn(App app, string email)
    {
        // Returns the screen after the last click, so callers can assert on the page reached after
        // login.
        return app.Do("type email " + email, "type password " + Password, "click Se connecter");
    }
}

public class SharedTests
{
    [Fact]
    public void Shared_DashboardTabsShowOnePageAtATime()
    {
        using (App app = new App())
        {
            Seed.Clinic(app.Store);
            app.Start(false);
            string screen = Seed.LogIn(app, "clinique@test.fr");
            // The active tab's button is shown disabled, so it cannot be clicked again.
            Assert.Contains("(Rendez-vous) [disabled]", screen);
            Assert.Contains("Demandes de rendez-vous", screen);
            screen = app.Do("click Compte");
            Assert.Contains("(Compte) [disabled]", screen);
            // The trailing newline checks that the appointments button lost its disabled mark once
            // another tab was chosen.
            Assert.Contains("(Rendez-vous)\n", screen);
            Assert.Contains("(Changer le mot de passe)", screen);
            // Only one page is visible at a time, so the appointment requests text is hidden.
            Assert.DoesNotContain("Demandes de rendez-vous", screen);
            screen = app.Do("click Rendez-vous");
            Assert.Contains("Demandes de rendez-vous", screen);
            Assert.DoesNotContain("(Changer le mot de passe)", screen);
        }
    }

    [Fact]
    public void Shared_SlidesAdvanceOnTheirOwnWithFades()
    {
        using (App app = new App())
        {
            app.Start(true);
            Assert.Contains("Consultez votre vétérinaire en vidéo.", app.Screen);
            // The first change comes 5 s after the start: the slide fades out, the next one in.
            EngineLoop.TickUntil(() => Time.time >= 5.3f);
            // At 5.3 s the first slide is partway through fading, with alpha neither near 0 nor
            // near 1.
            Assert.InRange(app.Console.Find("Diapositive 1").GetComponent<TMP_Text>().color.a, 0.1f, 0.9f);
            EngineLoop.TickUntil(() => Time.time >= 6.5f);
            Assert.DoesNotContain("Consultez", app.Console.Screen());
            Assert.Contains("Prenez rendez-vous en quelques clics.", app.Console.Screen());
            // The dot for the active slide is fully opaque and the others stay at 0.2.
            Assert.Equal(1f, app.Console.Find("Point 2").GetComponent<Image>().color.a);
            Assert.Equal(0.2f, app.Console.Find("Point 1").GetComponent<Image>().color.a);
            app.Do("click Suivant");
            // Two more clicks from the second slide bring the first one back, so the slides wrap
            // around.
            Assert.Contains("Consultez votre vétérinaire en vidéo.", app.Do("click Suivant"));
        }
    }

    [Fact]
    public void Shared_HeaderAndReturnButtonFollowTheScreen()
    {
        using (App app = new App())
        {
            Seed.Owner(app.Store, Seed.Clinic(app.Store));
            app.Start(true);
            // The start screen has no back button.
            Assert.DoesNotContain("(Retour)", app.Screen);
            string screen = app.Do("click Se connecter");
            // The screen title line changes with the screen, and the welcome header is gone.
            Assert.StartsWith("== Connexion ==", screen);
            Assert.DoesNotContain("Bienvenue", screen);
            Assert.Contains("(Retour)", screen);
            Assert.DoesNotContain("GalraVo", screen);
            screen = app.Do("click Retour");
            Assert.StartsWith("== Bienvenue ==", screen);
            Assert.DoesNotContain("(Retour)", screen);
            app.Do("click Se connecter");
            screen = Seed.LogIn(app, "owner@test.fr");
            // The dashboard ends with a footer line that the login screen lacks.
            Assert.EndsWith("GalraVo\n", screen);
            Assert.DoesNotContain("(Retour)", screen);
            // Back on the dashboard from another screen: no consultation has ended.
            screen = app.Do("click Prendre rendez-vous", "click Retour");
            Assert.StartsWith("== Accueil ==", screen);
            Assert.DoesNotContain("Votre consultation est terminée", screen);
        }
    }

    [Fact]
    public void Shared_PopUpsAskAndTell()
    {
        using (App app = new App())
        {
            // The extra argument makes startup show the update prompt before anything else.
            app.Start(false, "0.9");
            Assert.Contains("Une mise à jour est disponible", app.Screen);
            // The cancel button of this pop-up is labelled Ignorer.
            Assert.Contains("(Annuler) Ignorer", app.Screen);
            string screen = app.Do("click Télécharger");
            // Accepting the update asks the application to quit.
            Assert.True(Application.QuitRequested);
            Assert.DoesNotContain("Une mise à jour", screen);
            // Accepting runs no "Ignorer": the app quits without opening its login screen.
            Assert.DoesNotContain("Connexion", screen);
            // A pop-up that only informs has no accept button.
            Seed.Clinic(app.Store);
            app.Start(false);
            Seed.LogIn(app, "clinique@test.fr");
            // Two different passwords make the form refuse and show an informative pop-up.
            screen = app.Do("click Compte", "click Enregistrer", "type motDePasse a", "type motDePasse2 b", "click Confirmer");
            // This pop-up keeps only its cancel button, labelled OK.
            Assert.Contains("Les mots de passe ne sont pas identiques\n(Annuler) OK\n", screen);
            Assert.DoesNotContain("(Valider)", screen);
            screen = app.Do("click OK");
            Assert.DoesNotContain("Les mots de passe ne sont pas identiques", screen);
            // Closing it returns to the password form, which is still open.
            Assert.Contains("Saisissez deux fois votre mot de passe", screen);
        }
    }

    [Fact]
    public void Shared_RadioGroupKeepsOneChoice()
    {
        using (App app = new App())
        {
            app.Start(true);
            string screen = app.Do("click Créer un compte");
            // No civility is chosen at first.
            Assert.DoesNotContain("✓", screen);
            screen = app.Do("click M.", "click Mme");
            // The check mark sits on the line below the last button clicked.
            Assert.Contains("(Mme)\n    ✓", screen);
            // Only one mark exists, so clicking Mme cleared M.
            Assert.Single(Regex.Matches(screen, "✓"));
        }
    }

    [Fact]
    public void Shared_PasswordShownOnlyWhilePressed()
    {
        using (App app = new App())
        {
            app.Start(false);
            // A password field shows asterisks by default.
            Assert.Contains("password: [********]", app.Do("type password Secret1!"));
            GameObject eye = app.Console.Find("Afficher");
            PointerEventData press = new PointerEventData(EventSystem.current);
            // The reveal lasts only while the pointer is down on the eye button; OnPointerUp masks
            // the text again.
            eye.GetComponent<TogglePassword>().OnPointerDown(press);
            Assert.Contains("password: [Secret1!]", app.Console.Screen());
            eye.GetComponent<TogglePassword>().OnPointerUp(press);
            Assert.Contains("password: [********]", app.Console.Screen());
        }
    }

    [Fact]
    public void Shared_TabKeyMovesTheFocus()
    {
        using (App app = new App())
        {
            app.Start(false);
            // From no selection the first field is the starting point: focus goes to its neighbour.
            app.Do("key Tab");
            // With nothing selected, Tab treats the first field, email, as the current one and
            // moves focus to password.
            Assert.Equal("password", EventSystem.current.currentSelectedGameObject.name);
            app.Do("key Tab");
            Assert.Equal("Se connecter", EventSystem.current.currentSelectedGameObject.name);
            app.Do("type email a@b.fr", "key Tab");
            // Typing selects the email field, so Tab moves to password again.
            Assert.Equal("password", EventSystem.current.currentSelectedGameObject.name);
        }
    }

    [Fact]
    public void Shared_FileBrowserSamplesOpenAndSave()
    {
        // A fresh directory for each run, so files from earlier runs cannot affect the reads.
        string dir = Path.Combine(Path.GetTempPath(), "galravo-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "a.txt"), "Bonjour");
        File.WriteAllText(Path.Combine(dir, "b.txt"), " le monde");
        // Kept so the finally block can restore standard input even when an assertion fails.
        TextReader stdin = Console.In;
        using (App app = new App())
            try
            {
                Seed.Clinic(app.Store);
                app.Start(false);
                Seed.LogIn(app, "clinique@test.fr");
                app.Do("click Compte");
                // Each dialog reads the next line of standard input. The first line gives two
                // files separated by ';'. The blank second line answers the single-text dialog.
                // Then come the image save path, the same path to read it back, and the text save
                // path.
                Console.SetIn(new StringReader(dir + "/a.txt;" + dir + "/b.txt\n\n" + dir + "/out.png\n" + dir + "/out.png\n" + dir + "/out.txt\n"));
                // Both files are read and joined into one text.
                Assert.Contains("Bonjour le monde", app.Do("click Ouvrir des textes"));
                // After the blank answer, the joined text is still on screen.
                Assert.Contains("Bonjour le monde", app.Do("click Ouvrir un texte"));
                app.Do("click Enregistrer une image");
                // The saved image reads back as a 100 by 100 picture.
                Assert.Contains("{Image lue: picture 100x100}", app.Do("click Ouvrir une image"));
                app.Do("click Enregistrer un texte");
                // Saving a text writes the dialog sample's fixed text.
                Assert.Equal("Example text created by StandaloneFileBrowser", File.ReadAllText(Path.Combine(dir, "out.txt")));
            }
            finally
            {
                Console.SetIn(stdin);
            }
    }

    [Fact]
    public void Shared_SlowFramesForTenSecondsSendAUserReport()
    {
        // Kept so the finally block can restore the error stream even when an assertion fails.
        TextWriter stderr = Console.Error;
        StringWriter log = new StringWriter();
        using (App app = new App())
            try
            {
                app.Start(false);
                // Redirected only after Start, so the log holds just what the frames below write.
                Console.SetError(log);
                // 9 s at 5 fps, one fast frame, 9 s more: no report; then 2 s more: one report.
                Frames(45, 0.2f);
                // One fast frame breaks the slow run, so the next 9 s start a new count instead of
                // reaching 18 s.
                Frames(1, 0.02f);
                Frames(45, 0.2f);
                Assert.DoesNotContain("User report", log.ToString());
                // Ten more slow frames make 11 s since the fast one, past the 10 s limit. Exactly
                // one report is written.
                Frames(10, 0.2f);
                Assert.Single(Regex.Matches(log.ToString(), "User report: FramerateMonitor"));
            }
            finally
            {
                Console.SetError(stderr);
            }
    }

    [Fact]
    public void Shared_LiveClockAndAnimatedTexts()
    {
        using (App app = new App())
        {
            // An appointment about four minutes ahead, so it can be started right away.
            Seed.Owner(app.Store, Seed.Clinic(app.Store), 0.003);
            app.Start(false);
            // Matches a French weekday, the day of the month, a capitalised month name, the year
            // and the time to the second.
            Regex clock = new Regex(@"(Lundi|Mardi|Mercredi|Jeudi|Vendredi|Samedi|Dimanche) \d{1,2} \p{Lu}\p{Ll}+ \d{4} - \d\d:\d\d:\d\d");
            string before = clock.Match(Seed.LogIn(app, "clinique@test.fr")).Value;
            Assert.NotEqual("", before);
            // The clock follows wall time, not game time, so the test sleeps for real past the
            // next second before one tick.
            System.Threading.Thread.Sleep(1100);
            EngineLoop.Tick(0.05f);
            Assert.NotEqual(before, clock.Match(app.Console.Screen()).Value);
            // The vet's call screen: "Appel en cours" with 0 to 3 dots, every 0.25 s.
            app.Do("click Démarrer");
            // Over 1.5 s at 0.25 s per step, the four texts with 0 to 3 dots all show.
            Assert.Equal(4, Texts(app, "Statut", 1.5f).Count);
            // The owner's: "En attente de votre vétérinaire" with 0 to 3 dots, every second.
            app.Start(true);
            app.Do("click Se connecter");
            Seed.LogIn(app, "owner@test.fr");
            app.Do("click Démarrer la consultation");
            // At one step per second, 4.5 s covers all four states.
            HashSet<string> waiting = Texts(app, "En attente", 4.5f);
            Assert.Equal(4, waiting.Count);
            Assert.Contains("En attente de votre vétérinaire...", waiting);
        }
    }

    // The texts an object shows, frame by frame, over some seconds.
    static HashSet<string> Texts(App app, string name, float seconds)
    {
        TMP_Text text = app.Console.Find(name).GetComponent<TMP_Text>();
        HashSet<string> seen = new HashSet<string>();
        float end = Time.time + seconds;
        // Add runs on every frame, so each shown text is recorded. Ticking stops only at a frame
        // that repeats an earlier text once the time span is over, so a text still changing at the
        // end keeps it running.
        EngineLoop.TickUntil(() => !seen.Add(text.text) && Time.time >= end);
        return seen;
    }

    /// <summary>
    /// Ticks with a fixed delta, giving game time a known frame rate.
    /// </summary>
    static void Frames(int count, float delta)
    {
        for (int i = 0; i < count; i++) EngineLoop.Tick(delta);
    }
}
