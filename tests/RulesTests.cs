/*
 * Runs the client against an in-process ASP.NET Core copy of its API and checks rules that cut
 * across screens. These cover one request at a time in call order, the session token kept and sent
 * back unchanged, how consultation filters are escaped, string and picture decoding, type labels
 * and the polled appointment list. Recording adds a middleware that logs each request into a
 * shared list. Tests clear that list after startup and compare only what their own calls sent. The
 * engine loop is ticked by hand, so results are awaited with TickUntil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApiServer;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;
using UnityEngine;
using Xunit;

public class RulesTests
{
    // An app whose API stand-in also notes each request it gets: path, raw query and Authorization header.
    static App Recording(List<string> seen)
    {
        // The store is shared by the server and the test: both the seeding code and the requests
        // work on this one object.
        Store store = new Store();
        // Port 0 lets the server pick a free port, so tests can run side by side without clashing.
        WebApplication web = ApiServerApp.Build(new[] { "--urls", "http://127.0.0.1:0" }, store);
        // The recorder calls next after noting the request, so the API still answers it as usual.
        web.Use(async (http, next) =>
        {
            // Requests are handled on server threads while the test reads the list, hence the
            // lock. An absent Authorization header leaves a trailing space, as the expected
            // strings show.
            lock (seen) seen.Add(http.Request.Path + http.Request.QueryString + " " + http.Request.Headers.Authorization);
            await next();
        });
        web.Start();
        // The URL is read only after Start, once the real port is bound.
        return new App(new ApiServerApp { App = web, Store = store, Url = web.Urls.First() });
    }

    [Fact]
    public void Rules_RequestsRunOneAtATimeInOrder()
    {
        // The seen list holds what reached the server, and the done list holds the order in which
        // callbacks ran, each with the pending count at that moment.
        List<string> seen = new List<string>(), done = new List<string>();
        using (App app = Recording(seen))
        {
            app.Start(false);
            // Drops the requests made while the app started up.
            seen.Clear();
            // Declared first and assigned next so that the lambda can call itself from inside a
            // callback.
            Action<string> get = null;
            get = name => RequestsManager.GetRequest(name, false, r =>
            {
                done.Add(name + " " + EngineLoop.PendingWork);
                // Issued from a callback: waits behind the requests already queued.
                if (name == "partners?a") get("partners?d");
                // A callback that throws is answered by the error path, and the queue goes on.
                if (name == "partners?c") throw new InvalidOperationException(name);
            }, e => done.Add(name + " error " + EngineLoop.PendingWork));
            get("partners?a");
            get("nowhere?b");
            get("partners?c");
            // Three calls were made but only one counts as pending, so the others wait in a queue
            // rather than all being sent at once.
            Assert.Equal(1, EngineLoop.PendingWork);
            Assert.True(EngineLoop.TickUntil(() => done.Count == 5));
            // The "nowhere" path has no route, so its error callback runs. The throwing callback
            // on c is followed by c's error entry. The d request, queued last, comes last, and
            // each entry sees no work pending.
            Assert.Equal(new[] { "partners?a 0", "nowhere?b error 0", "partners?c 0", "partners?c error 0", "partners?d 0" }, done);
            // With the flag false, no token is sent on any of the four requests.
            Assert.Equal(new[] { "/api/partners?a ", "/api/nowhere?b ", "/api/partners?c ", "/api/partners?d " }, seen);
        }
    }

    [Fact]
    public void Rules_SessionTokenIsKeptAndSentBackAsIs()
    {
        List<string> seen = new List<string>();
        using (App app = Recording(seen))
        {
            Store.Clinic clinic = Seed.Clinic(app.Store);
            app.Start(false);
            Seed.LogIn(app, "clinique@test.fr");
            // Logging in opened exactly one session on the server, and its key is the token the
            // client must hold.
            string token = app.Store.Sessions.Keys.Single();
            Assert.Equal(token, PlayerPrefs.GetString("AuthToken"));
            // The account request after login carried that token verbatim in the Authorization
            // header.
            Assert.EndsWith("/api/clinics/" + clinic.Id + "/account " + token, seen.Last(s => s.Contains("/account")));
            // After a restart the token comes back from the saved preferences.
            app.Start(false);
            seen.Clear();
            bool ok = false;
            // With the flag true, the token read back from preferences is attached.
            RequestsManager.GetRequest("clinics/" + clinic.Id + "/account", true, r => ok = true);
            Assert.True(EngineLoop.TickUntil(() => ok));
            Assert.Equal("/api/clinics/" + clinic.Id + "/account " + token, seen.Single());
        }
    }

    [Theory]
    [InlineData(null, null, 2)]
    [InlineData("finishedAtMin=2026-01-01T00:00:00+01:00&finishedAtMax=2026-01-31T00:00:00+01:00&vets=1",
        "finishedAtMin=2026-01-01T00%3A00%3A00%2B01%3A00&finishedAtMax=2026-01-31T00%3A00%3A00%2B01%3A00&vets=1", 1)]
    [InlineData("refusedAt=%00&canceledAt=%00", "refusedAt=%00&canceledAt=%00", 3)]
    public void Rules_ConsultationFiltersAreEncodedForTheQuery(string filter, string sent, int found)
    {
        List<string> seen = new List<string>();
        using (App app = Recording(seen))
        {
            Store.Clinic clinic = Seed.Clinic(app.Store);
            // The owner gets three consultations, scheduled one day ahead, sixty days back and a
            // hundred days back.
            Store.Owner owner = Seed.Owner(app.Store, clinic, 1, -60, -100);
            // One consultation is finished inside the one-month filter window and one is finished
            // two months later, so the window case finds 1 and the default finds both.
            app.Store.Consultations[2].FinishedAt = new DateTimeOffset(2026, 1, 15, 10, 0, 0, TimeSpan.FromHours(1));
            app.Store.Consultations[3].FinishedAt = new DateTimeOffset(2026, 3, 15, 10, 0, 0, TimeSpan.FromHours(1));
            app.Start(false);
            Seed.LogIn(app, "clinique@test.fr");
            List<Consultation> result = null;
            // A null filter makes the manager build its own default query.
            ClinicManager.Instance.consultationsManager.GetAllConsultations(list => result = list, filter);
            Assert.True(EngineLoop.TickUntil(() => result != null));
            Assert.Equal(found, result.Count);
            // The first 19 characters are "/api/consultations?", and splitting on the space drops
            // the recorded Authorization part.
            string query = seen.Last(s => s.StartsWith("/api/consultations?")).Split(' ')[0].Substring(19);
            // In the window case ':' becomes %3A and '+' becomes %2B, while '=', '&' and the
            // already escaped %00 pass through unchanged.
            if (sent != null) Assert.Equal(sent, query);
            else
            {
                // The default: every consultation finished since DateTime.MinValue, in the local offset.
                Assert.DoesNotContain(":", query);
                Assert.DoesNotContain("+", query);
                Assert.StartsWith("finishedAtMin=0001-01-01T00:00:00", Uri.UnescapeDataString(query));
            }
        }
    }

    [Theory]
    [InlineData("\"Caf\\u00e9 cr\\u00e8me\"", "Café crème")]
    [InlineData("\"\\u00C9lodie\"", "Élodie")]
    [InlineData("\"plain\"", "plain")]
    [InlineData("12.5", "12.5")]
    [InlineData("null", null)]
    public void Rules_CleanStringDecodesUnicodeEscapes(string json, string clean)
    {
        // Wraps the value in an object so that numbers and JSON null go through the same field
        // lookup as strings. A number gives back its text, and null gives null.
        Assert.Equal(clean, new JSONObject("{\"v\":" + json + "}").GetField("v").GetCleanString());
    }

    [Fact]
    public void Rules_PicturesTravelAsBase64()
    {
        Texture2D picture = new Texture2D(3, 2);
        picture.SetPixel(2, 1, Color.red);
        picture.Apply();
        // The server's JSON may escape the slashes of the base64 text.
        string json = JSONUtilities.GetPictureAsJson(picture).Replace("/", "\\/");
        Texture2D back = JSONUtilities.GetJsonAsPicture(json);
        // Size and the one red pixel both survive the round trip.
        Assert.Equal(new[] { 3, 2 }, new[] { back.width, back.height });
        Assert.Equal(Color.red, back.GetPixel(2, 1));
        // An empty string yields no texture rather than an exception.
        Assert.Null(JSONUtilities.GetJsonAsPicture(""));
    }

    [Theory]
    [InlineData("CONSLT", "Consultation")]
    [InlineData("POSTOP", "Suivi")]
    [InlineData("PREVNT", "Conseil")]
    [InlineData("URGNCY", "Urgence")]
    [InlineData("OTHER", null)]
    public void Rules_ConsultationTypeLabels(string type, string label)
    {
        // Any code outside the four known ones throws ArgumentException instead of returning a
        // fallback label.
        if (label == null) Assert.Throws<ArgumentException>(() => ConsultationType.GetLabelFromTypeString(type));
        else Assert.Equal(label, ConsultationType.GetLabelFromTypeString(type));
    }

    [Fact]
    public void Rules_AppointmentListRefreshShowsNoneOnceEmpty()
    {
        using (App app = new App())
        {
            // The owner gets appointments one and two days ahead, which means two cards with a
            // cancel button each.
            Seed.Owner(app.Store, Seed.Clinic(app.Store), 1, 2);
            app.Start(true);
            app.Do("click Se connecter");
            Assert.Equal(2, Cards(Seed.LogIn(app, "owner@test.fr")));
            // The clinic refuses one, then the other: the 30 s poll rebuilds the list.
            lock (app.Store) app.Store.Consultations[1].RefusedAt = DateTimeOffset.Now;
            // Advances past the 30 s poll so the list is fetched and rebuilt.
            app.Console.Settle(1f, 31f);
            Assert.Equal(1, Cards(app.Console.Screen()));
            lock (app.Store) app.Store.Consultations[2].RefusedAt = DateTimeOffset.Now;
            app.Console.Settle(1f, 31f);
            string screen = app.Console.Screen();
            Assert.Equal(0, Cards(screen));
            // The old card is still a child when the list is rebuilt, and the "none" text shows all the same.
            Assert.Contains("Aucun rendez-vous à venir.", screen);
            // With no appointment left, the start button is shown disabled.
            Assert.Contains("(Démarrer la consultation) [disabled]", screen);
        }
    }

    static int Cards(string screen)
    {
        // Counts cancel buttons: n occurrences split the text into n + 1 parts.
        return screen.Split("(Annuler le rendez-vous)").Length - 1;
    }
}
