// The live call (vet side in the clinic app, owner side in the owner app, the other peer played over the relay),
// the pictures, the video library, the report and its exports; then the rules they rest on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class CallTests
{
    // As the apps do it: the clinic signs up (a consultation at `price` before tax) and adds a vet, the owner signs up
    // with the clinic's code, adds a dog and books; the booking is paid and the clinic schedules it now.
    static int Book(App app, string price = "25", bool hungUp = false)
    {
        string code = (string)app.Api("POST", "clinics", null, "{\"name\":\"Clinique du Lac\",\"phone\":\"0102030405\",\"email\":\"clinique@lac.fr\"," +
            "\"password\":\"motdepasse1\",\"priceConsultation\":\"" + price + "\"}")["clinicCode"];
        string clinic = app.Login("clinique@lac.fr", "motdepasse1");
        JsonNode vet = app.Api("POST", "vets", clinic, "{\"firstname\":\"Jean\",\"lastname\":\"Morel\"}")["id"];
        app.Api("POST", "owners", null, "{\"civility\":2,\"firstname\":\"Anne\",\"lastname\":\"Roux\",\"phone\":\"+33-612345678\"," +
            "\"email\":\"anne@roux.fr\",\"password\":\"motdepasse1\",\"clinicCode\":\"" + code + "\"}");
        string owner = app.Login("anne@roux.fr", "motdepasse1");
        JsonNode dog = app.Api("POST", "animals", owner, "{\"name\":\"Rex\",\"species\":\"DOG\",\"sex\":\"1\",\"weight\":\"30\",\"birthDate\":\"2019-05-01\"}")["id"];
        int id = (int)app.Api("POST", "consultations", owner, "{\"type\":\"CONSLT\",\"animalId\":" + dog + "}")["consultationId"];
        // The payment is marked straight in the store rather than going through any payment route.
        app.Store.MarkPaid(id);
        // Invariant culture keeps the date's digits and separators fixed, and zzz adds the local
        // offset, such as +01:00, so the clinic schedules the call for the present moment.
        string now = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);
        app.Api("PATCH", "consultations/" + id, clinic, "{\"scheduldedAt\":\"" + now + "\",\"vetId\":" + vet + "}");
        // With hungUp set, the call has already ended before any app starts, so the clinic goes
        // straight to "Finaliser la consultation" and the report.
        if (hungUp) app.Api("PATCH", "live/hangup/" + id, clinic, "{}");
        return id;
    }

    /// <summary>
    /// Starts the clinic side (owner false) in the App's clinic data folder and logs in with the
    /// account that Book created.
    /// </summary>
    static void Clinic(App app)
    {
        app.Start(false);
        app.Do("type email clinique@lac.fr", "type password motdepasse1", "click Se connecter");
    }

    // Ticks with real pauses, so that the relay's messages arrive, until the screen (or the peer) shows what is awaited.
    static void Until(App app, Func<string, bool> seen)
    {
        // The limit is 20 seconds of real time; each turn advances simulated time by 0.05 s and
        // sleeps 2 ms so that relay messages from the peer's receive task can land.
        Stopwatch watch = Stopwatch.StartNew();
        // app.Screen is refreshed on every check, so later asserts in the test read the latest
        // screen.
        while (!seen(app.Screen = app.Console.Screen()) && watch.Elapsed.TotalSeconds < 20)
        {
            EngineLoop.Tick(0.05f);
            Thread.Sleep(2);
        }
        // The final check is repeated so that a timeout fails with the screen that was last seen
        // as its message.
        Assert.True(seen(app.Screen), app.Screen);
    }

    // The vet in a started call, the owner's side (front camera, showing) played by the returned peer.
    static Peer Started(App app, out int id)
    {
        id = Book(app);
        Clinic(app);
        // The first "Démarrer" opens the call and waits; the second, after the peer has joined,
        // starts the consultation itself.
        app.Do("click Démarrer");
        // The state "True:True:True:True" is a mobile Android front camera that is showing, and
        // the frame is a 480x640 portrait.
        Peer owner = new Peer(app, id, "480x640", "True:True:True:True");
        Until(app, s => s.Contains("Le client est connecté."));
        app.Do("click Démarrer");
        return owner;
    }

    /// <summary>
    /// The path depends on whichever of App.Start or Live last set persistentDataPath, so it points
    /// into the data folder of the side that is running.
    /// </summary>
    static string Data(string file) { return Path.Combine(Application.persistentDataPath, file); }

    /// <summary>
    /// A PDF is recognised only by its "%PDF" header at the start of the file.
    /// </summary>
    static bool IsPdf(string path) { return File.ReadAllText(path).StartsWith("%PDF"); }

    // The other side of the call, played over the relay: it answers a join with its camera's frame and its state.
    sealed class Peer : IDisposable
    {
        readonly ClientWebSocket socket = new ClientWebSocket();
        /// <summary>
        /// ClientWebSocket allows only one send at a time, and Send is called both from the test
        /// thread and from the receive task, so every send and the close pass through this gate.
        /// </summary>
        readonly SemaphoreSlim gate = new SemaphoreSlim(1);
        /// <summary>
        /// Every message received is added whole, and Heard checks for an exact match, so a test
        /// must name a message in full, such as "msg state|False:False:False:True".
        /// </summary>
        readonly List<string> heard = new List<string>();
        readonly string frame, state;

        public Peer(App app, int consultation, string frame, string state)
        {
            this.frame = frame;
            this.state = state;
            // The relay room is the consultation's token as the store holds it, the same room that
            // both apps join.
            string room = app.Store.Consultations[consultation].Token;
            // The server URL is changed from http: to ws: to reach the signaling endpoint; Wait
            // blocks until the socket is open.
            socket.ConnectAsync(new Uri(app.Server.Url.Replace("http:", "ws:") + "/signaling?room=" + room), CancellationToken.None).Wait();
            // The receive loop runs on its own task and is never awaited; it ends when the server
            // closes the socket or stops.
            Task.Run(Receive);
        }

        public bool Heard(string text) { lock (heard) return heard.Contains(text); }
        /// <summary>
        /// The relay sends "__join" when another client enters, or "__peers 1" to a newcomer who
        /// finds one client already in the room; either one counts as joined.
        /// </summary>
        public bool Joined { get { return Heard("__join") || Heard("__peers 1"); } }

        public void Send(string text)
        {
            gate.Wait();
            try { socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait(); }
            finally { gate.Release(); }
        }

        async Task Receive()
        {
            byte[] buffer = new byte[65536];
            try
            {
                while (true)
                {
                    // The bytes of each receive are taken as one whole message.
                    WebSocketReceiveResult part = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    if (part.MessageType == WebSocketMessageType.Close) return;
                    string text = Encoding.UTF8.GetString(buffer, 0, part.Count);
                    lock (heard) heard.Add(text);
                    // Whenever the other side arrives, including a rejoin after a pause or a
                    // dropped connection, the peer replies again with its frame size and state, as
                    // a real device would.
                    if (text == "__join" || text == "__peers 1")
                    {
                        Send("frame " + frame);
                        Send("msg state|" + state);
                    }
                }
            }
            catch (Exception) { } // the server stopped
        }

        // Leaves the room after what was sent (the relay tells the other side).
        public void Dispose()
        {
            gate.Wait();
            // Only the output side is closed, after any send still in progress; the relay then
            // tells the app that this side has left.
            try { socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(); }
            finally { gate.Release(); }
        }
    }

    [Fact]
    public void C10_VetConnectsStartsPausesResumesAndHangsUp()
    {
        using (App app = new App())
        {
            int id = Book(app);
            Clinic(app);
            app.Do("click Démarrer");
            Assert.Contains("En attente du client...", app.Screen);
            // The state "True:True:False:True" is an Android back camera that is showing, which
            // the next check expects to be drawn flipped.
            using (Peer owner = new Peer(app, id, "480x640", "True:True:False:True"))
            {
                // The owner's state (showing, back camera) shows its video, turned as its camera needs.
                Until(app, s => s.Contains("Le client est connecté.") && s.Contains("{Vidéo du client: picture 480x640}"));
                // A localScale.y of -1 means the picture is mirrored upside down.
                Assert.Equal(-1f, app.Console.Find("Vidéo du client").transform.localScale.y);
                app.Do("click Démarrer");
                // Once the consultation starts, the vet lets the owner be shown, and the vet's own
                // state (not mobile, showing) reaches the owner.
                Until(app, s => owner.Heard("msg allowShow|") && owner.Heard("msg state|False:False:False:True"));
                // Starting the call is recorded on the server.
                Assert.NotNull(app.Store.Consultations[id].StartedAt);

                app.Do("click Pause");
                // Pausing tells the owner, and the vet's app then leaves the room, so the relay
                // sends "__leave".
                Until(app, s => owner.Heard("msg pause|") && owner.Heard("__leave"));
                Assert.Contains("Reprendre la consultation", app.Screen);
                // Resuming rejoins the room; the peer answers the new join with its state again,
                // so "connected" shows once more.
                app.Do("click Reprendre la consultation");
                Until(app, s => s.Contains("Le client est connecté."));
                app.Do("click Démarrer", "click Raccrocher");
                Until(app, s => owner.Heard("msg hangUp|"));
            }
            Assert.NotNull(app.Store.Consultations[id].HungUpAt);
            // The owner has left: the report stays, without the call and its interrupted-call pop-up.
            Until(app, s => s.Contains("(Terminer la consultation)"));
            // Simulated time runs on so that a pop-up for an interrupted call, if one were shown,
            // would have time to appear.
            app.Console.Settle(1f, 2f);
            Assert.DoesNotContain("actualiser", app.Console.Screen());
            Assert.DoesNotContain("Raccrocher", app.Console.Screen());
        }
    }

    [Fact]
    public void C11_PicturesTakenSharedThenAnnotatedForTheReport()
    {
        using (App app = new App())
        {
            int id;
            using (Peer owner = Started(app, out id))
            {
                app.Do("click Prendre une photo");
                // The picture is taken from the owner's video and announced to the owner with
                // "screenshot|", and it is saved as <consultation>-<index>.png.
                Until(app, s => owner.Heard("msg screenshot|") && s.Contains("(Photo)"));
                Assert.True(File.Exists(Data(id + "-0.png")));
                app.Do("click Photo");
                Assert.Contains("{Aperçu: picture 480x640}", app.Screen);
                app.Do("click Afficher sur l'écran client");
                Assert.Contains("{Photo partagée: picture 480x640}", app.Screen);
                app.Do("click Arrêter le partage de photo");
                // The index of the first picture, 0, is sent when it is shared, and the shared
                // view closes when sharing stops.
                Until(app, s => owner.Heard("msg showPicture|0") && owner.Heard("msg stopPicture|") && !s.Contains("Photo partagée"));
                app.Do("click Raccrocher");
            }
            // The zone's corners dragged over the 480x640 picture: bottom-left to (60, 100), top-right to (300, 400).
            app.Do("click Photo", "click Ajouter au compte-rendu", "drag Zone 120 160 60 100", "drag Zone 360 480 300 400",
                "type annotation Plaie au coussinet", "click Valider l'annotation");
            Assert.Contains("(Photo) ✓ au compte-rendu", app.Screen);
            Assert.Contains("Retirer du compte-rendu", app.Screen);
            app.Do("click Terminer la consultation");
            ApiServer.Store.Shot shot = app.Store.Consultations[id].Shots.Single();
            Assert.Equal("Plaie au coussinet", shot.Note);
            Assert.Equal(new[] { 60, 240, 300, 540 }, shot.Zone);
            // Once the consultation is finished, its picture file is gone from the data folder.
            Assert.False(File.Exists(Data(id + "-0.png")));
        }
    }

    [Fact]
    public void C12_VideoLibraryPlaysOnTheOwnersScreen()
    {
        using (App app = new App())
        {
            int id;
            using (Peer owner = Started(app, out id))
            {
                app.Do("click Vidéothèque");
                // The dog category is already chosen for a dog's consultation, so its button is
                // disabled, and "Lancer la vidéo" stays disabled until a clip is picked.
                Assert.Contains("(Chiens) [disabled]", app.Screen);
                Assert.Contains("(Vidéo) Repos strict", app.Screen);
                Assert.Contains("(Lancer la vidéo) [disabled]", app.Screen);
                app.Do("click Chats");
                Assert.DoesNotContain("Repos strict", app.Screen);
                app.Do("click Brossage quotidien", "click Lancer la vidéo");
                Assert.Contains("[vidéo http://videos.service.example/chat/brossage.mp4]", app.Screen);
                Assert.DoesNotContain("Lancer la vidéo", app.Screen);
                app.Do("click Arrêter la vidéo");
                // The owner receives the chosen clip as a number after "video|", then
                // "stopVideo|".
                Until(app, s => owner.Heard("msg video|11") && owner.Heard("msg stopVideo|") && !s.Contains("[vidéo"));
                // Played again, the clip hides itself when it has run.
                app.Do("click Vidéothèque", "click Lancer la vidéo");
                Assert.Contains("[vidéo", app.Screen);
                // Simulated time runs past the clip's length, and the player is then expected to
                // have closed by itself.
                app.Console.Settle(1f, 10f);
                Assert.DoesNotContain("[vidéo", app.Console.Screen());
            }
        }
    }

    [Fact]
    public void C13_ReportEntriesDosagesDraftsPreviewsAndDiscount()
    {
        using (App app = new App())
        {
            // A price of 10.99 before tax, with the call already ended, so the report can be
            // filled straight away.
            int id = Book(app, "10.99", true);
            Clinic(app);
            // Each "type" filters a list and the "click" that follows picks an entry; the last
            // line typed, "di", leaves the care list open at the matching category.
            app.Do("click Finaliser la consultation", "type motif vom", "click Vomissements", "type hypothese otite", "click Otite externe",
                "type medicament smec", "click Smecta", "type examen Ventre souple, 39 °C", "type conduite di");
            Assert.Contains("(Catégorie) Diète", app.Screen);
            Assert.DoesNotContain("(Suggestion) 48 heures", app.Screen);
            // A category's suggestions show only while the pointer is over it.
            app.Do("hover Diète");
            Assert.Contains("(Suggestion) 48 heures", app.Screen);
            // Leaving onto empty space closes the list.
            Assert.DoesNotContain("(Suggestion) 48 heures", app.Do("hover"));
            // "key Return" adds the typed text "Promenade" as a free entry with no clip.
            app.Do("hover Diète", "click 48 heures", "type conduite Promenade", "key Return");
            Assert.Contains("-Smecta", app.Screen);
            Assert.Contains("1 sachet 3 fois par jour pendant 3 jours", app.Screen);

            // Drafts are saved every 10 s and come back when the report is opened again.
            app.Console.Settle(1f, 10f);
            Assert.True(File.Exists(Data(id + "report.sav")));
            // Restarting keeps the App's data folder, so the draft saved there can be loaded
            // again.
            app.Start(false);
            app.Do("click Finaliser la consultation");
            foreach (string text in new[] { "Vomissements", "Otite externe", "  Smecta", "Diète : 48 heures", "examen: [Ventre souple, 39 °C]", "1 sachet 3 fois" })
                Assert.Contains(text, app.Screen);

            app.Do("click Aperçu du compte-rendu", "click Aperçu de l'ordonnance");
            Assert.True(IsPdf(Data("report.pdf")) && IsPdf(Data("prescription.pdf")));
            // 15 % off 13.19 € with tax (10.99 × 1.2) gives 11.21 €; the slider moves in 5 %
            // steps, so it sits at 15 / 5 = 3.
            app.Do("type remise 15");
            Assert.Contains(string.Format("Montant facturé : {0}€", 11.21f), app.Screen);
            Assert.Contains("curseur: 3", app.Screen);
            app.Do("click Terminer la consultation");
            ApiServer.Store.Consultation k = app.Store.Consultations[id];
            Assert.NotNull(k.FinishedAt);
            Assert.Equal(1.98m, k.Refund); // 13.19 € with tax, 11.21 € paid
            Assert.Equal("Vomissements", k.Report["reportReasons"]);
            // Care entries are joined by CRLF, each as text|clip file; a free entry has an empty
            // clip.
            Assert.Equal("Diète : 48 heures|diete-48h.mp4\r\nPromenade|", k.Report["reportTakeActions"]);
            // Finishing deletes the draft and returns to the dashboard.
            Assert.False(File.Exists(Data(id + "report.sav")));
            Assert.Contains("== Tableau de bord ==", app.Screen);
        }
    }

    [Fact]
    public void C17_ReportSaverKeepsTextsCareEntriesAndPictures()
    {
        using (App app = new App())
        {
            int id = Book(app, hungUp: true);
            Clinic(app);
            // A 6x4 picture is placed where the call would have saved picture 0.
            File.WriteAllBytes(Data(id + "-0.png"), new Texture2D(6, 4).EncodeToPNG()); // taken during the call
            app.Do("click Finaliser la consultation", "pick conduites Diète : 24 heures", "pick conduites Repos strict",
                "pick conduites Diète : 24 heures", "click Retirer", "type diagnostic Gastrite", "click Sauver le brouillon");
            // After the three picks and one removal, the screen shows a single "Retirer" button.
            Assert.Single(Regex.Matches(app.Screen, @"\(Retirer\)"));
            Assert.Matches(new Regex(@"^\s*Repos strict$", RegexOptions.Multiline), app.Screen);

            // The saved report outlives the panel (and a reload of the scene).
            File.Delete(Data(id + "-0.png"));
            app.Start(false);
            app.Do("click Finaliser la consultation");
            // A report opened again starts empty; the draft is applied only through "Reprendre le
            // brouillon".
            Assert.Contains("diagnostic: []", app.Screen);
            Assert.DoesNotContain("(Photo)", app.Screen);
            app.Do("click Reprendre le brouillon");
            Assert.Contains("diagnostic: [Gastrite]", app.Screen);
            Assert.Matches(new Regex(@"^\s*Repos strict$", RegexOptions.Multiline), app.Screen);
            Assert.Contains("(Photo)", app.Screen);
        }
    }

    [Fact]
    public void C18_ReportExportedToHtmlAndScreenToPdf()
    {
        using (App app = new App())
        {
            int id = Book(app, hungUp: true);
            Clinic(app);
            File.WriteAllBytes(Data(id + "-0.png"), new Texture2D(6, 4).EncodeToPNG());
            app.Do("click Finaliser la consultation", "click Photo", "click Ajouter au compte-rendu", "click Valider l'annotation",
                "type precisionMotif Suite de la plaie", "type examen Cicatrisation correcte", "type diagnostic Plaie propre",
                "type recommandations Nettoyer matin et soir", "type informations Contrôle dans 8 jours");
            StringWriter output = new StringWriter();
            TextWriter stdout = Console.Out;
            // The export's page openings appear as "OpenURL:" lines on standard output, which is
            // captured here and restored in the finally block even if the click fails.
            Console.SetOut(output);
            try { app.Do("click Exporter en HTML"); }
            finally { Console.SetOut(stdout); }

            string assets = Application.streamingAssetsPath;
            Assert.Contains("OpenURL: " + assets + "/CR.html", output.ToString());
            Assert.Contains("OpenURL: " + assets + "/Ordonnance.html", output.ToString());
            // The report's texts are written to config.json in the streaming assets, next to the
            // two HTML pages that are opened.
            JsonNode config = JsonNode.Parse(File.ReadAllText(Path.Combine(assets, "config.json")));
            Assert.Equal("Suite de la plaie", (string)config["motifPrecision"]);
            Assert.Equal("Cicatrisation correcte", (string)config["examenClinique"]);
            Assert.Equal("Plaie propre", (string)config["diagnostique"]);
            Assert.Equal("Nettoyer matin et soir", (string)config["recommandations"]);
            Assert.Equal("Contrôle dans 8 jours", (string)config["informationsSup"]);
            Texture2D shot = new Texture2D(2, 2);
            shot.LoadImage(File.ReadAllBytes(Path.Combine(assets, "0.png")));
            // The annotated picture is exported as 0.png at its original 6x4 size.
            Assert.Equal(new[] { 6, 4 }, new[] { shot.width, shot.height });

            app.Do("click Exporter l'écran en PDF");
            Assert.True(IsPdf(Data("SavedScreen.pdf")));
            shot.LoadImage(File.ReadAllBytes(Data("SavedScreen.png")));
            // The screen is exported as a PNG of 800x600 alongside the PDF.
            Assert.Equal(new[] { 800, 600 }, new[] { shot.width, shot.height });
        }
    }

    [Fact]
    public void O8_OwnerJoinsSwitchesCameraSeesPicturesVideosPausesAndEnds()
    {
        using (App app = new App())
        {
            int id = Book(app);
            app.Start(true);
            // The first "Se connecter" is pressed before the fields are filled, and again
            // afterwards to submit them.
            app.Do("click Se connecter", "type email anne@roux.fr", "type password motdepasse1", "click Se connecter", "click Démarrer la consultation");
            Assert.Contains("En attente de votre vétérinaire", app.Screen);
            // The vet is played by the peer: its state (not mobile, showing) and a 640x480
            // landscape frame.
            Peer vet = new Peer(app, id, "640x480", "False:False:False:True");
            Until(app, s => s.Contains("Votre vétérinaire est prêt."));
            app.Do("click Rejoindre l'appel");
            // Android, front camera, showing.
            Until(app, s => s.Contains("{Vidéo du vétérinaire: picture 640x480}") && vet.Heard("msg allowShow|") && vet.Heard("msg state|True:True:True:True"));
            // Switching camera changes only the front-camera flag in the state the owner sends.
            app.Do("click Changer de caméra");
            Until(app, s => vet.Heard("msg state|True:True:False:True"));

            vet.Send("msg screenshot|");
            // "screenshot|" makes the owner's app save picture 0 as well, and "showPicture|0" then
            // shows it.
            vet.Send("msg showPicture|0");
            Until(app, s => s.Contains("{Photo partagée: picture 480x640}"));
            Assert.True(File.Exists(Data(id + "-0.png")));
            vet.Send("msg stopPicture|");
            vet.Send("msg video|1");
            // Starting a clip closes the shared picture.
            Until(app, s => s.Contains("[vidéo http://videos.service.example/chien/diete-48h.mp4]") && !s.Contains("Photo partagée"));
            vet.Send("msg stopVideo|");

            // Pause: the vet leaves, then comes back and shows the owner again.
            vet.Send("msg pause|");
            // The vet sends "pause" before leaving, so the owner shows the pause and not a dropped
            // connection, and any clip is closed.
            vet.Dispose();
            Until(app, s => s.Contains("La consultation est en pause") && !s.Contains("[vidéo"));
            vet = new Peer(app, id, "640x480", "False:False:False:True");
            // The peer waits until the relay reports the other side before sending, so that
            // allowShow reaches the owner.
            Until(app, s => vet.Joined);
            vet.Send("msg allowShow|");
            Until(app, s => !s.Contains("en pause"));

            // The vet's connection drops: the owner may refresh after 15 s; on its return the owner asks to be shown.
            vet.Dispose();
            Until(app, s => s.Contains("Vous pourrez actualiser l'appel dans"));
            // Simulated time runs past the 15 s wait, after which refreshing is allowed.
            app.Console.Settle(1f, 15f);
            Assert.Contains("Vous pouvez actualiser l'appel.", app.Console.Screen());
            vet = new Peer(app, id, "640x480", "False:False:False:True");
            // When the vet joins again, the owner sends allowShow to be shown, and the vet's reply
            // clears the refresh notice.
            Until(app, s => vet.Heard("msg allowShow|"));
            vet.Send("msg allowShow|");
            Until(app, s => !s.Contains("actualiser"));

            vet.Send("msg hangUp|");
            Until(app, s => s.Contains("Votre consultation est terminée"));
            vet.Dispose();
            // The call is expected to be recorded as started even though the vet side here is only
            // the peer.
            Assert.NotNull(app.Store.Consultations[id].StartedAt);
        }
    }

    // ---- Rules ----

    // One side's live panel built by the host's scene code with its consultation, started (nothing joined).
    static GameObject Live(bool owner, float price = 25f)
    {
        // Each call gives a fresh engine and its own data folder; the consultation is set directly
        // on the CallManager, with no server involved.
        EngineLoop.Reset();
        AppScene.Setup(owner);
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "galravo-tests", Guid.NewGuid().ToString("N"));
        CustomPanel dashboard = EngineLoop.CreatePrefab("Tableau de bord").AddComponent<CustomPanel>();
        GameObject live = UnityEngine.Object.Instantiate((owner ? CallScene.Owner(dashboard) : CallScene.Clinic(dashboard)).gameObject);
        live.GetComponent<CallManager>().consultation = new Consultation
        {
            id = 1, token = "salle", type = "CONSLT", price = price,
            animal = new Animal { species = "DOG" }, owner = new Owner { firstname = "", lastname = "", phone = "" }
        };
        EngineLoop.Tick(0.01f);
        return live;
    }

    // The state is "sender is mobile:Android:front camera:showing"; only the other role's state is taken.
    [Theory]
    [InlineData(false, "True:True:False:True", true, true, false, true, "False:False:False:False")]
    [InlineData(false, "True:true:yes:True", true, false, false, true, "False:False:False:False")]
    [InlineData(false, "False:False:False:True", false, false, false, false, "False:False:False:False")]
    [InlineData(true, "False:False:False:True", true, false, false, true, "True:True:True:False")]
    [InlineData(true, "True:True:True:True", false, false, false, false, "True:True:True:False")]
    public void StateStringsParsedFromTheOtherRoleOnly(bool owner, string received, bool taken, bool android, bool front, bool showing, string own)
    {
        CallStateHandler state = Live(owner).GetComponent<CallStateHandler>();
        // Before anything is received, a side's own state is "False:False:False:False" for the
        // clinic and "True:True:True:False" for the owner.
        Assert.Equal(own, state.SerializeState());
        // From the list of cases, only the exact text "True" sets a flag, so "true" and "yes" both
        // read as false; the clinic takes only states whose first flag is True, and the owner
        // takes only those whose first flag is False.
        state.ReceiveStateAsString(received);
        CallStateHandler.CallState other = state.GetOtherState();
        Assert.Equal(taken, other != null);
        if (taken) Assert.Equal(new[] { android, front, showing }, new[] { other.isAndroid, other.isFrontFacing, other.isShowing });
    }

    static Texture2D Marked(int width, int height, int x, int y)
    {
        Texture2D texture = new Texture2D(width, height);
        // The texture is opaque black except for one red pixel, which Mark finds again after the
        // texture has been changed.
        texture.SetPixels32(Enumerable.Repeat(new Color32(0, 0, 0, 255), width * height).ToArray());
        texture.SetPixel(x, y, Color.red);
        return texture;
    }

    static int[] Mark(Texture2D texture)
    {
        Color32[] pixels = texture.GetPixels32();
        int i = Array.FindIndex(pixels, p => p.r == 255);
        // GetPixels32 runs row by row from the bottom, so the index gives x = i % width and y = i
        // / width counted from the bottom row.
        return new[] { texture.width, texture.height, i % texture.width, i / texture.width };
    }

    // A picture of the owner's camera is turned upright: a landscape frame a quarter turn (Android's front camera the
    // other way), a portrait one a half turn; a back camera's picture is mirrored.
    [Theory]
    [InlineData(4, 2, true, true, 2, 4, 1, 1)]
    [InlineData(4, 2, true, false, 2, 4, 1, 2)]
    [InlineData(4, 2, false, true, 2, 4, 0, 2)]
    [InlineData(2, 4, true, true, 2, 4, 0, 3)]
    public void ScreenshotTurnsTheOwnersFrameUpright(int width, int height, bool android, bool front, int w, int h, int x, int y)
    {
        GameObject live = Live(false);
        // bool.ToString gives "True" or "False", which is the form the state parser accepts; the
        // leading True marks the sender as the mobile owner, so the clinic takes this state.
        live.GetComponent<CallStateHandler>().ReceiveStateAsString("True:" + android + ":" + front + ":True");
        CallAppUi ui = live.GetComponent<CallAppUi>();
        // The red mark sits at (1, 0) in the bottom row, so where it ends up shows both which way
        // the picture was turned and whether it was mirrored.
        ui.uRemoteVideoImage.texture = Marked(width, height, 1, 0);
        ui.uRemoteVideoImage.GetComponent<ScreenshotTaker>().Screenshot();
        Assert.Equal(new[] { w, h, x, y }, Mark(live.GetComponentInChildren<PicturesRoaster>().pictures[0]));
        Assert.True(File.Exists(Data("1-0.png")));
    }

    [Theory]
    [InlineData(Texture2DExtensions.Rotation.Left, 2, 3, 1, 2)]
    [InlineData(Texture2DExtensions.Rotation.Right, 2, 3, 0, 0)]
    [InlineData(Texture2DExtensions.Rotation.HalfCircle, 3, 2, 0, 1)]
    public void TextureRotatesInPlace(Texture2DExtensions.Rotation rotation, int width, int height, int x, int y)
    {
        // In a 3x2 texture marked at (2, 0), a left turn gives 2x3 with the mark at (1, 2), a
        // right turn gives (0, 0), and a half turn keeps 3x2 with the mark at (0, 1).
        Texture2D texture = Marked(3, 2, 2, 0);
        texture.Rotate(rotation);
        Assert.Equal(new[] { width, height, x, y }, Mark(texture));
    }

    // Source pixels carry r = 20 x, g = 20 y: the target pixel shows where it was sampled (bilinear between two).
    [Theory]
    [InlineData(4, 2, 2, 2, 0, 1, 20, 20)]
    [InlineData(2, 4, 2, 2, 1, 0, 20, 20)]
    [InlineData(4, 4, 2, 2, 1, 1, 40, 40)]
    [InlineData(4, 2, 4, 4, 1, 1, 30, 10)]
    public void TextureResampledAndCroppedToTheTargetAspect(int sw, int sh, int tw, int th, int x, int y, int r, int g)
    {
        Texture2D source = new Texture2D(sw, sh);
        for (int i = 0; i < sw; i++)
            for (int j = 0; j < sh; j++)
                source.SetPixel(i, j, new Color32((byte)(20 * i), (byte)(20 * j), 0, 255));
        // In the last case a 4x2 source goes into a 4x4 target; the expected r of 30 and g of 10
        // lie halfway between columns 1 and 2 (20 and 40) and between rows 0 and 1 (0 and 20).
        Texture2D target = source.ResampleAndCrop(tw, th);
        Color32 pixel = target.GetPixels32()[y * tw + x];
        Assert.Equal(new[] { tw, th, r, g }, new[] { target.width, target.height, pixel.r, pixel.g });
    }

    // The editor's corners in its 480x640 frame give the zone (left, top, right, bottom) in the picture's pixels.
    [Theory]
    [InlineData(480, 640, 120, 160, 360, 480, 120, 160, 360, 480)]
    [InlineData(1280, 720, 0, 0, 480, 640, 0, 0, 1280, 720)]
    [InlineData(640, 480, 240, 320, 480, 640, 320, 0, 640, 240)]
    public void AnnotatedZoneInPicturePixels(int width, int height, int left, int bottom, int right, int top, int x1, int y1, int x2, int y2)
    {
        GameObject live = Live(false);
        PicturesRoaster roaster = live.GetComponentInChildren<PicturesRoaster>();
        PictureEditor editor = live.GetComponentInChildren<PictureEditor>(true);
        // The corners are set in the editor's 480x640 frame: x scales by width / 480, and y by
        // height / 640 measured from the top. For a 640x480 picture, left 240 becomes 320, and
        // bottom 320 becomes (640 - 320) × 0.75 = 240.
        editor.bottomLeft.localPosition = new Vector3(left, bottom, 0);
        editor.topRight.localPosition = new Vector3(right, top, 0);
        roaster.SetCR(true);
        roaster.DisplayPicture(new Texture2D(width, height));
        TakenPicture picture = roaster.roasterTransform.GetComponentInChildren<TakenPicture>();
        // Clicking the thumbnail selects it, HandleClick opens the editor because SetCR(true) put
        // the roaster in report mode, and Validate stores the zone and shows the tick.
        picture.OnPointerClick(null);
        roaster.HandleClick();
        editor.Validate();
        Assert.Equal(new[] { x1, y1, x2, y2 }, picture.zones);
        Assert.True(picture.tick.activeSelf);
    }

    // The discount in % from the field or in 5 % steps from the slider; a free consultation takes none.
    [Theory]
    [InlineData(25f, "10", -1f, "10", 2f, 0.1f, "27")]
    [InlineData(25f, null, 4f, "20", 4f, 0.2f, "24")]
    [InlineData(25f, "dix", -1f, "dix", 0f, 0f, "30")]
    [InlineData(0f, null, -1f, "0", 0f, 0f, "0")]
    public void DiscountFromTheFieldOrTheSlider(float price, string typed, float slid, string field, float slider, float discount, string amount)
    {
        GameObject live = Live(false, price);
        FindCompteRenduManager finish = live.GetComponentInChildren<FindCompteRenduManager>(true);
        finish.transform.parent.gameObject.SetActive(true);
        // Typing "10" moves the slider to 2, and sliding to 4 writes "20"; text that is not a
        // number, such as "dix", gives no discount. With 25 before tax, 30 with tax, this leaves
        // 27, 24 or 30. A price of 0 makes the field read "0" and locks it.
        if (typed != null) finish.field.text = typed;
        if (slid >= 0) finish.slider.value = slid;
        Assert.Equal(new object[] { field, slider, discount, "Montant facturé : " + amount + "€", price > 0 },
            new object[] { finish.field.text, finish.slider.value, live.GetComponent<CompteRenduManager>().discountValue, finish.factureTextObject.text, finish.field.interactable });
    }
}
