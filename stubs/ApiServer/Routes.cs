// Stand-in for the GalraVo REST API's routes: /api/..., the version files and the payment page.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace ApiServer
{
    public class ApiError : Exception
    {
        public int Status;
        public ApiError(int status, string message) : base(message) { Status = status; }
    }

    // One request: the session's user, the fields of its {"data":{...}} body, its route id and query.
    public class Call
    {
        public HttpContext Http;
        public Store Store;
        public Store.User User;
        public Dictionary<string, JsonElement> Data;

        public int Id => int.Parse((string)Http.Request.RouteValues["id"]);
        public string Token => Http.Request.Headers.Authorization.ToString();
        public string Query(string name) => Http.Request.Query.TryGetValue(name, out var v) ? v.ToString() : null;
        public bool Has(string name) => Data.TryGetValue(name, out JsonElement e) && e.ValueKind != JsonValueKind.Null;
        // Forms send every value as a string; numbers are taken as their text too.
        public string Str(string name) => !Has(name) ? null : Data[name].ValueKind == JsonValueKind.String ? Data[name].GetString() : Data[name].GetRawText();
        public string Need(string name)
        {
            string v = Str(name);
            if (string.IsNullOrWhiteSpace(v)) throw new ApiError(422, "Missing field " + name);
            return v;
        }
        public Store.Clinic AsClinic() => User.Clinic ?? throw Routes.Forbidden();
        public Store.Owner AsOwner() => User.Owner ?? throw Routes.Forbidden();
    }

    public static class Routes
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static ApiError Forbidden() => new ApiError(403, "Forbidden");
        static ApiError Conflict(string message) => new ApiError(409, message);
        static ApiError Invalid(string message) => new ApiError(422, message);

        public static void Map(WebApplication app, Store store, Relay relay)
        {
            void Route(string method, string path, bool auth, Func<Call, object> handler)
            {
                app.MapMethods("/api/" + path, new[] { method }, async (HttpContext http) =>
                {
                    string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                    lock (store)
                    {
                        try
                        {
                            Call call = new Call { Http = http, Store = store };
                            if (auth)
                            {
                                call.User = store.Sessions.TryGetValue(call.Token, out int id) ? store.Users[id] : throw new ApiError(401, "Unauthorized");
                            }
                            call.Data = ReadData(body);
                            object result = handler(call);
                            if (result is byte[] pdf) return Results.File(pdf, "application/pdf");
                            return Json(200, new JsonObject { ["data"] = (JsonNode)result });
                        }
                        catch (ApiError e)
                        {
                            return Json(e.Status, new JsonObject { ["errors"] = new JsonObject { ["code"] = e.Status, ["message"] = e.Message } });
                        }
                    }
                });
            }

            // Session
            Route("POST", "auth/login", false, c =>
            {
                Store.User user = c.Store.UserByEmail(c.Str("email")?.Trim());
                if (user == null || user.Password != c.Str("password")) throw new ApiError(401, "Invalid email or password");
                c.Http.Response.Headers["Authorization"] = c.Store.NewSession(user);
                return new JsonObject { ["id"] = user.Id };
            });
            Route("POST", "auth/logout", true, c =>
            {
                c.Store.Sessions.Remove(c.Token);
                return new JsonObject();
            });
            Route("POST", "auth/resetPassword", false, c =>
            {
                string email = c.Need("email").Trim();
                if (c.Store.UserByEmail(email) == null) throw new ApiError(404, "Unknown email");
                c.Store.PasswordResets.Add(email);
                Console.WriteLine("Password reset requested for " + email);
                return new JsonObject();
            });
            Route("PATCH", "users/{id:int}/password", true, c =>
            {
                Store.User user = Find(c.Store.Users, c.Id, "User");
                if (user != c.User) throw Forbidden();
                CheckPassword(c, "oldPassword");
                user.Password = Password(c.Need("newPassword"));
                return new JsonObject { ["id"] = user.Id };
            });

            // Clinics and vets
            Route("GET", "partners", false, c => new JsonArray(Store.Partners.Select(p => (JsonNode)p).ToArray()));
            Route("POST", "clinics", false, c =>
            {
                string email = NewEmail(c, null), password = Password(c.Need("password")), name = c.Need("name");
                Dictionary<string, decimal> prices = Prices(c);
                Store.User user = c.Store.NewUser(email, password);
                Store.Clinic clinic = new Store.Clinic { Id = user.Id, User = user, Code = c.Store.NewClinicCode() };
                user.Clinic = c.Store.Clinics[clinic.Id] = clinic;
                SetFields(c, clinic.Fields, Store.ClinicKeys);
                foreach (var p in prices) clinic.Prices[p.Key] = p.Value;
                if (string.IsNullOrEmpty(clinic.Fields.GetValueOrDefault("timezone"))) clinic.Fields["timezone"] = "Europe/Paris";
                string how = clinic.Fields.GetValueOrDefault("howYouFoundUs");
                clinic.Partner = Array.IndexOf(Store.Partners, how) > 0 ? how : null;
                Console.WriteLine($"Clinic \"{name}\" signed up ({email}): clinic code {clinic.Code}");
                return new JsonObject { ["id"] = clinic.Id, ["clinicCode"] = clinic.Code };
            });
            Route("GET", "clinics/{id:int}/account", true, c => Store.ClinicJson(OwnClinic(c)));
            Route("PATCH", "clinics/{id:int}", true, c =>
            {
                Store.Clinic clinic = OwnClinic(c);
                CheckPassword(c, "password");
                string email = c.Has("email") ? NewEmail(c, clinic.User) : clinic.User.Email;
                Dictionary<string, decimal> prices = Prices(c);
                clinic.User.Email = email;
                SetFields(c, clinic.Fields, Store.ClinicKeys.Where(k => k != "howYouFoundUs"));
                foreach (var p in prices) clinic.Prices[p.Key] = p.Value;
                return Store.ClinicJson(clinic);
            });
            Route("GET", "clinics/{id:int}/prices", true, c =>
            {
                Store.Clinic clinic = Find(c.Store.Clinics, c.Id, "Clinic");
                if (clinic.User != c.User && c.User.Owner?.Clinic != clinic) throw Forbidden();
                return Store.PricesJson(clinic);
            });
            Route("GET", "clinics/{id:int}/vets", true, c => new JsonArray(OwnClinic(c).Vets.Select(v => (JsonNode)Store.VetJson(v)).ToArray()));
            Route("POST", "vets", true, c =>
            {
                Store.Clinic clinic = c.AsClinic();
                c.Need("firstname");
                c.Need("lastname");
                Store.Vet vet = c.Store.NewVet(clinic);
                SetFields(c, vet.Fields, Store.VetKeys);
                return Store.VetJson(vet);
            });
            Route("PATCH", "vets/{id:int}", true, c =>
            {
                Store.Vet vet = OwnVet(c);
                foreach (string k in new[] { "firstname", "lastname" }) if (c.Has(k)) c.Need(k);
                SetFields(c, vet.Fields, Store.VetKeys);
                return Store.VetJson(vet);
            });
            Route("DELETE", "vets/{id:int}", true, c =>
            {
                Store.Vet vet = OwnVet(c);
                vet.Clinic.Vets.Remove(vet);
                c.Store.Vets.Remove(vet.Id);
                return new JsonObject { ["id"] = vet.Id };
            });
            Route("GET", "clients", true, c =>
            {
                Store.Clinic clinic = c.AsClinic();
                string animalName = c.Query("name");
                JsonObject list = new JsonObject();
                foreach (Store.Owner o in c.Store.Owners.Values.Where(o => o.Clinic == clinic).OrderBy(o => o.Id))
                {
                    if (!new[] { "lastname", "firstname", "phone" }.All(k => Contains(o.Fields, k, c.Query(k)))) continue;
                    List<Store.Animal> animals = o.Animals.Where(a => Contains(a.Fields, "name", animalName)).ToList();
                    if (!string.IsNullOrEmpty(animalName) && animals.Count == 0) continue;
                    list[o.Id.ToString()] = Store.ClientJson(o, animals);
                }
                return list;
            });

            // Owners and animals
            Route("POST", "owners", false, c =>
            {
                string email = NewEmail(c, null), password = Password(c.Need("password"));
                int civility = Civility(c);
                Store.Clinic clinic = ClinicOfCode(c);
                Store.User user = c.Store.NewUser(email, password);
                Store.Owner owner = new Store.Owner { Id = user.Id, User = user, Civility = civility, Clinic = clinic };
                user.Owner = c.Store.Owners[owner.Id] = owner;
                SetFields(c, owner.Fields, Store.OwnerKeys);
                return new JsonObject { ["id"] = owner.Id };
            });
            Route("GET", "owners/{id:int}", true, c => Store.OwnerJson(SelfOwner(c)));
            Route("PATCH", "owners/{id:int}", true, c =>
            {
                Store.Owner owner = SelfOwner(c);
                string email = owner.User.Email;
                if (c.Has("email") && !string.Equals(c.Str("email").Trim(), email, StringComparison.OrdinalIgnoreCase))
                {
                    CheckPassword(c, "password");
                    email = NewEmail(c, owner.User);
                }
                int civility = c.Has("civility") ? Civility(c) : owner.Civility;
                Store.Clinic clinic = c.Has("clinicCode") ? ClinicOfCode(c) : owner.Clinic;
                owner.User.Email = email;
                owner.Civility = civility;
                owner.Clinic = clinic;
                SetFields(c, owner.Fields, Store.OwnerKeys);
                return Store.OwnerJson(owner);
            });
            Route("POST", "animals", true, c =>
            {
                Store.Owner owner = c.AsOwner();
                c.Need("name");
                c.Need("species");
                Store.Animal animal = new Store.Animal { Owner = owner };
                SetAnimal(c, animal);
                return Store.AnimalJson(c.Store.AddAnimal(animal), false);
            });
            Route("PATCH", "animals/{id:int}", true, c =>
            {
                Store.Animal animal = OwnAnimal(c);
                if (c.Has("name")) c.Need("name");
                SetAnimal(c, animal);
                return Store.AnimalJson(animal, false);
            });
            Route("DELETE", "animals/{id:int}", true, c =>
            {
                Store.Animal animal = OwnAnimal(c);
                animal.Owner.Animals.Remove(animal);
                c.Store.Animals.Remove(animal.Id);
                return new JsonObject { ["id"] = animal.Id };
            });
            Route("GET", "animals/{id:int}", true, c => Store.AnimalJson(SeenAnimal(c), true));
            Route("GET", "animals/{id:int}/photo", true, c => new JsonObject { ["photo"] = Store.PhotoJson(SeenAnimal(c)) });

            // Consultations
            Route("GET", "consultations", true, c =>
            {
                DateTimeOffset? min = QueryDate(c, "finishedAtMin"), max = QueryDate(c, "finishedAtMax");
                List<int> vets = new List<int>();
                foreach (string v in (c.Query("vets") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    vets.Add(int.TryParse(v, out int vetId) ? vetId : throw Invalid("Invalid vets"));
                }
                JsonObject list = new JsonObject();
                foreach (Store.Consultation k in c.Store.Consultations.Values.OrderBy(k => k.Id))
                {
                    if ((k.Owner.User != c.User && k.Clinic.User != c.User) || !Store.Listed(k)) continue;
                    if (!Unset(c, "finishedAt", k.FinishedAt) || !Unset(c, "refusedAt", k.RefusedAt) || !Unset(c, "canceledAt", k.CanceledAt)) continue;
                    // The history filters compare days, in the offset the app sent.
                    if (min != null && (k.FinishedAt == null || k.FinishedAt.Value.ToOffset(min.Value.Offset).Date < min.Value.Date)) continue;
                    if (max != null && (k.FinishedAt == null || k.FinishedAt.Value.ToOffset(max.Value.Offset).Date > max.Value.Date)) continue;
                    if (vets.Count > 0 && (k.Vet == null || !vets.Contains(k.Vet.Id))) continue;
                    list[k.Id.ToString()] = Store.ConsultationJson(k);
                }
                return list;
            });
            Route("POST", "consultations", true, c =>
            {
                Store.Owner owner = c.AsOwner();
                string type = c.Need("type");
                if (!Store.Types.Contains(type)) throw Invalid("Invalid type");
                int animalId = int.TryParse(c.Need("animalId"), out int a) ? a : throw Invalid("Invalid animalId");
                Store.Animal animal = owner.Animals.FirstOrDefault(x => x.Id == animalId) ?? throw new ApiError(404, "Animal not found");
                if (owner.Clinic == null) throw Invalid("No clinic linked");
                Store.Consultation k = c.Store.NewConsultation();
                k.Type = type;
                k.Animal = animal;
                k.Owner = owner;
                k.Clinic = owner.Clinic;
                // The clinic's price for that type, whatever the app sent.
                k.Price = owner.Clinic.Prices[Store.PriceKeys[Array.IndexOf(Store.Types, type)]];
                return new JsonObject { ["consultationId"] = k.Id };
            });
            Route("PATCH", "consultations/{id:int}", true, c =>
            {
                Store.Consultation k = OfClinic(c);
                Open(k);
                if (!Store.Listed(k)) throw Conflict("Consultation not paid");
                if (k.StartedAt != null) throw Conflict("Consultation started");
                DateTimeOffset at = ParseDate(c.Need("scheduldedAt")) ?? throw Invalid("Invalid date");
                int vetId = int.TryParse(c.Need("vetId"), out int v) ? v : throw Invalid("Invalid vetId");
                k.Vet = k.Clinic.Vets.FirstOrDefault(x => x.Id == vetId) ?? throw new ApiError(404, "Vet not found");
                k.ScheduledAt = at;
                return Store.ConsultationJson(k);
            });
            Route("DELETE", "consultations/{id:int}", true, c =>
            {
                Store.Consultation k = Party(c);
                Open(k);
                if (k.StartedAt != null) throw Conflict("Consultation started");
                k.CanceledAt = DateTimeOffset.Now;
                return Store.ConsultationJson(k);
            });
            Route("GET", "consultations/{id:int}/newPayment", true, c =>
            {
                Store.Consultation k = Find(c.Store.Consultations, c.Id, "Consultation");
                if (k.Owner.User != c.User) throw Forbidden();
                Open(k);
                if (Store.Listed(k)) throw Conflict("Nothing to pay");
                // The page learns the caller's session from its link.
                HttpRequest r = c.Http.Request;
                return new JsonObject { ["href"] = $"{r.Scheme}://{r.Host}/pay/{k.Id}?token={Uri.EscapeDataString(c.Token)}" };
            });

            // Live
            Route("PATCH", "live/connect/{id:int}", true, c =>
            {
                Store.Consultation k = Live(Party(c));
                return new JsonObject { ["token"] = k.Token };
            });
            Route("PATCH", "live/call/{id:int}", true, c =>
            {
                Store.Consultation k = Live(Party(c));
                k.StartedAt ??= DateTimeOffset.Now;
                return Store.ConsultationJson(k);
            });
            Route("PATCH", "live/hangup/{id:int}", true, c =>
            {
                Store.Consultation k = Live(Party(c));
                k.HungUpAt ??= DateTimeOffset.Now;
                return Store.ConsultationJson(k);
            });
            Route("PATCH", "live/finish/{id:int}", true, c =>
            {
                Store.Consultation k = Live(OfClinic(c));
                int discount = 0;
                if (c.Has("discount") && (!int.TryParse(c.Str("discount"), out discount) || discount < 0)) throw Invalid("Invalid discount");
                k.Report = Report(c);
                k.Shots = Shots(c);
                k.Refund = Math.Min(discount / 100m, Store.WithTax(k.Price));
                k.HungUpAt ??= DateTimeOffset.Now;
                k.FinishedAt = DateTimeOffset.Now;
                return Store.ConsultationJson(k);
            });
            Route("POST", "live/reportPreview/{id:int}", true, c => Pdf.Report(OfClinic(c), Report(c), Shots(c)));
            Route("POST", "live/prescriptionPreview/{id:int}", true, c => Pdf.Prescription(OfClinic(c), c.Str("reportRecommandations")));

            // Documents of a finished consultation
            Route("GET", "reports/{id:int}", true, c => { Store.Consultation k = Finished(c, "Report"); return Pdf.Report(k, k.Report, k.Shots); });
            Route("GET", "prescriptions/{id:int}", true, c => { Store.Consultation k = Finished(c, "Prescription"); return Pdf.Prescription(k, k.Report["reportRecommandations"]); });
            Route("GET", "invoices/{id:int}", true, c => Pdf.Invoice(Finished(c, "Invoice")));

            // Outside the API: published versions, the payment page (billing stand-in), the call relay.
            foreach (string file in new[] { "version.txt", "versionOSX.txt" })
            {
                app.MapGet("/" + file, () => Results.Text(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "files", file)), "text/plain"));
            }
            app.MapGet("/pay/{id:int}", (HttpContext http, int id) =>
            {
                lock (store)
                {
                    string token = http.Request.Query["token"].ToString();
                    Store.Consultation k = store.Consultations.GetValueOrDefault(id);
                    (int code, string message) = k == null ? (404, "Consultation not found")
                        : !(store.Sessions.TryGetValue(token, out int user) && user == k.Owner.User.Id) ? (401, "Unauthorized")
                        : k.PaidAt == null ? (402, "Payment not received") : (0, null);
                    // The page hands back to the app at once, as the real page does once paid or refused.
                    string back = code == 0 ? "galravo://complete?message=" + Uri.EscapeDataString(token)
                        : $"galravo://error?code={code}&amp;message={Uri.EscapeDataString(message)}";
                    return Results.Content($"<html><head><meta http-equiv=\"refresh\" content=\"0;url={back}\"></head><body>Paiement</body></html>", "text/html");
                }
            });
            app.Map("/signaling", relay.Handle);
        }

        static Dictionary<string, JsonElement> ReadData(string body)
        {
            Dictionary<string, JsonElement> data = new Dictionary<string, JsonElement>();
            if (string.IsNullOrWhiteSpace(body)) return data;
            JsonElement root;
            try { root = JsonDocument.Parse(body).RootElement; }
            catch (JsonException) { throw new ApiError(400, "Invalid JSON"); }
            // A repeated name (the app appends some twice) keeps its last value.
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("data", out JsonElement d) && d.ValueKind == JsonValueKind.Object)
            {
                foreach (JsonProperty p in d.EnumerateObject()) data[p.Name] = p.Value;
            }
            return data;
        }

        // Non-ASCII text goes out as \uXXXX escapes (the app decodes them); '+' and '/' of base64 stay as they are.
        static IResult Json(int status, JsonNode node)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in node.ToJsonString(Options))
            {
                if (ch > 127) sb.Append("\\u").Append(((int)ch).ToString("x4"));
                else sb.Append(ch);
            }
            return Results.Content(sb.ToString(), "application/json", Encoding.UTF8, status);
        }

        static T Find<T>(Dictionary<int, T> records, int id, string what) => records.TryGetValue(id, out T r) ? r : throw new ApiError(404, what + " not found");
        static Store.Clinic OwnClinic(Call c) => Find(c.Store.Clinics, c.Id, "Clinic") is var clinic && clinic.User == c.User ? clinic : throw Forbidden();
        static Store.Owner SelfOwner(Call c) => Find(c.Store.Owners, c.Id, "Owner") is var owner && owner.User == c.User ? owner : throw Forbidden();
        static Store.Vet OwnVet(Call c) => Find(c.Store.Vets, c.Id, "Vet") is var vet && vet.Clinic.User == c.User ? vet : throw Forbidden();
        static Store.Animal OwnAnimal(Call c) => Find(c.Store.Animals, c.Id, "Animal") is var a && a.Owner.User == c.User ? a : throw Forbidden();
        static Store.Animal SeenAnimal(Call c) => Find(c.Store.Animals, c.Id, "Animal") is var a && (a.Owner.User == c.User || a.Owner.Clinic?.User == c.User) ? a : throw Forbidden();
        static Store.Consultation OfClinic(Call c) => Find(c.Store.Consultations, c.Id, "Consultation") is var k && k.Clinic.User == c.User ? k : throw Forbidden();
        static Store.Consultation Party(Call c) => Find(c.Store.Consultations, c.Id, "Consultation") is var k && (k.Clinic.User == c.User || k.Owner.User == c.User) ? k : throw Forbidden();

        static void Open(Store.Consultation k)
        {
            if (k.CanceledAt != null) throw Conflict("Consultation cancelled");
            if (k.FinishedAt != null) throw Conflict("Consultation finished");
        }
        static Store.Consultation Live(Store.Consultation k)
        {
            Open(k);
            if (k.ScheduledAt == null) throw Conflict("Consultation not scheduled");
            return k;
        }
        static Store.Consultation Finished(Call c, string document)
        {
            Store.Consultation k = Party(c);
            if (k.FinishedAt == null) throw new ApiError(404, document + " not found");
            return k;
        }

        static void CheckPassword(Call c, string field)
        {
            if (c.Str(field) != c.User.Password) throw Forbidden("Wrong password");
        }
        static ApiError Forbidden(string message) => new ApiError(403, message);
        static string Password(string password) => password.Length >= 8 && password.Any(char.IsDigit) ? password : throw Invalid("Password too weak");
        static string NewEmail(Call c, Store.User self)
        {
            string email = c.Need("email").Trim();
            if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) throw Invalid("Invalid email");
            Store.User other = c.Store.UserByEmail(email);
            if (other != null && other != self) throw Conflict("Email already used");
            return email;
        }
        static int Civility(Call c) => string.IsNullOrWhiteSpace(c.Str("civility")) ? 0 : int.TryParse(c.Str("civility"), out int v) ? v : throw Invalid("Invalid civility");
        // An empty code links no clinic; an unknown one is refused.
        static Store.Clinic ClinicOfCode(Call c) => string.IsNullOrWhiteSpace(c.Str("clinicCode")) ? null : c.Store.ClinicByCode(c.Str("clinicCode")) ?? throw Invalid("Unknown clinic code");
        static decimal Number(string text, string error)
        {
            if (string.IsNullOrWhiteSpace(text)) return 0;
            return decimal.TryParse(text.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d) && d >= 0 ? Math.Round(d, 2) : throw Invalid(error);
        }
        static Dictionary<string, decimal> Prices(Call c) => Store.PriceKeys.Where(c.Has).ToDictionary(k => k, k => Number(c.Str(k), "Invalid price"));
        static void SetFields(Call c, Dictionary<string, string> fields, IEnumerable<string> keys)
        {
            foreach (string k in keys.Where(c.Has)) fields[k] = c.Str(k);
        }
        static void SetAnimal(Call c, Store.Animal animal)
        {
            string species = c.Has("species") ? c.Str("species").Trim().ToUpperInvariant() : animal.Fields.GetValueOrDefault("species");
            if (species != "DOG" && species != "CAT") throw Invalid("Invalid species");
            decimal weight = c.Has("weight") ? Number(c.Str("weight"), "Invalid weight") : animal.Weight;
            DateTime? birth = animal.BirthDate;
            if (c.Has("birthDate"))
            {
                birth = DateTime.TryParse(c.Str("birthDate"), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime d) ? d.Date : throw Invalid("Invalid birth date");
            }
            SetFields(c, animal.Fields, Store.AnimalKeys);
            animal.Fields["species"] = species;
            animal.Weight = weight;
            animal.BirthDate = birth;
        }
        static bool Contains(Dictionary<string, string> fields, string key, string wanted) =>
            string.IsNullOrWhiteSpace(wanted) || (fields.GetValueOrDefault(key) ?? "").Contains(wanted.Trim(), StringComparison.OrdinalIgnoreCase);

        // A filter given empty or as NUL ("%00") asks for the date to be unset; any other value for it to be set.
        static bool Unset(Call c, string name, DateTimeOffset? value)
        {
            string q = c.Query(name);
            return q == null || (q.Trim('\0', ' ') == "") == (value == null);
        }
        static DateTimeOffset? QueryDate(Call c, string name)
        {
            string q = c.Query(name);
            return string.IsNullOrWhiteSpace(q) ? null : ParseDate(q) ?? throw Invalid("Invalid date");
        }
        static DateTimeOffset? ParseDate(string text)
        {
            text = text.Trim().Replace(' ', '+');
            if (DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset d)) return d;
            // DateTime.MinValue with a positive offset lies before DateTimeOffset's range: keep its clock time.
            if (text.Length >= 19 && DateTime.TryParse(text.Substring(0, 19), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime t)) return new DateTimeOffset(t, TimeSpan.Zero);
            return null;
        }

        static Dictionary<string, string> Report(Call c) => Store.ReportKeys.ToDictionary(k => k, k => c.Str(k) ?? "");
        static List<Store.Shot> Shots(Call c)
        {
            List<Store.Shot> shots = new List<Store.Shot>();
            if (c.Data.TryGetValue("examShots", out JsonElement array) && array.ValueKind == JsonValueKind.Array)
            {
                foreach (JsonElement shot in array.EnumerateArray())
                {
                    if (shot.ValueKind != JsonValueKind.Object) continue;
                    string Field(string name) => shot.TryGetProperty(name, out JsonElement v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";
                    int[] zone = new[] { "zoneX1", "zoneY1", "zoneX2", "zoneY2" }.Select(n => int.TryParse(Field(n), out int v) ? v : 0).ToArray();
                    shots.Add(new Store.Shot(Field("annotation"), Pdf.FromBase64(Field("data")), zone));
                }
            }
            return shots;
        }
    }
}
