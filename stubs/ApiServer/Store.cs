// Stand-in for the GalraVo API's database: the in-memory records and their JSON shapes as the app reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace ApiServer
{
    /// <summary>
    /// Keeps users, clinics, vets, owners, animals and consultations in dictionaries keyed by
    /// integer ids. NewUser, NewVet, AddAnimal and NewConsultation take those ids from private
    /// counters that start at 1, and NewVet and AddAnimal also append the new record to its
    /// clinic's or owner's list. Sessions map a random 32-character lowercase hex token to a user
    /// id. A consultation gets its own token and a reference built from its id, so id 42 gives
    /// GV000042. Static JSON builders turn records into JsonObject trees, writing each listed text
    /// key with null where the record's field dictionary lacks it. WithTax adds 20 percent and
    /// rounds to cents, so 49.99 gives 59.988 and then 59.99, while a zero or negative price is
    /// returned unchanged.
    /// </summary>
    public class Store
    {
        public class User { public int Id; public string Email, Password; public Clinic Clinic; public Owner Owner; }
        public class Clinic
        {
            public int Id; public User User; public string Code, Partner;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public Dictionary<string, decimal> Prices = PriceKeys.ToDictionary(k => k, k => 0m);
            public List<Vet> Vets = new List<Vet>();
        }
        public class Vet { public int Id; public Clinic Clinic; public Dictionary<string, string> Fields = new Dictionary<string, string>(); }
        public class Owner
        {
            public int Id, Civility; public User User; public Clinic Clinic;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
            public List<Animal> Animals = new List<Animal>();
        }
        public class Animal
        {
            public int Id; public Owner Owner; public decimal Weight; public DateTime? BirthDate;
            public Dictionary<string, string> Fields = new Dictionary<string, string>();
        }
        public class Consultation
        {
            public int Id; public string Type, Token, Reference; public decimal Price, Refund;
            public Animal Animal; public Owner Owner; public Clinic Clinic; public Vet Vet;
            public DateTimeOffset? ScheduledAt, StartedAt, HungUpAt, FinishedAt, CanceledAt, RefusedAt, PaidAt;
            public Dictionary<string, string> Report; // the report fields sent at finish
            public List<Shot> Shots;
        }

        // A picture of the exam as the report sends it: the note, the PNG and the zone (left, top, right, bottom in pixels, top at row 0).
        public record Shot(string Note, byte[] Picture, int[] Zone);

        public static readonly string[] ClinicKeys = { "name", "phone", "bankName", "bankAccountName", "bankAccountIBAN", "bankAccountBIC",
            "address_1", "address_2", "zipCode", "city", "timezone", "logo", "registrationNumber", "howYouFoundUs" };
        public static readonly string[] PriceKeys = { "priceConsultation", "pricePostoperative", "pricePrevention", "priceUrgency" };
        public static readonly string[] Types = { "CONSLT", "POSTOP", "PREVNT", "URGNCY" };
        public static readonly string[] VetKeys = { "firstname", "lastname", "councilNumber", "photo", "signature" };
        public static readonly string[] OwnerKeys = { "firstname", "lastname", "phone" };
        public static readonly string[] AnimalKeys = { "name", "species", "breed", "coatColour", "sex", "isSterilized", "photo" };
        public static readonly string[] ReportKeys = { "reportReasons", "reportExamination", "reportHypotheses", "reportTakeActions", "reportRecommandations" };
        // The first name means "no partner".
        public static readonly string[] Partners = { "Aucun", "DRVETO" };

        public Dictionary<int, User> Users = new Dictionary<int, User>();
        public Dictionary<string, int> Sessions = new Dictionary<string, int>();
        public Dictionary<int, Clinic> Clinics = new Dictionary<int, Clinic>();
        public Dictionary<int, Owner> Owners = new Dictionary<int, Owner>();
        public Dictionary<int, Vet> Vets = new Dictionary<int, Vet>();
        public Dictionary<int, Animal> Animals = new Dictionary<int, Animal>();
        public Dictionary<int, Consultation> Consultations = new Dictionary<int, Consultation>();
        public List<string> PasswordResets = new List<string>();
        int lastUser, lastVet, lastAnimal, lastConsultation;

        // The billing stand-in's only way to "pay": a test calls this.
        public void MarkPaid(int consultationId)
        {
            lock (this) Consultations[consultationId].PaidAt = DateTimeOffset.Now;
        }

        public User UserByEmail(string email) => Users.Values.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        public Clinic ClinicByCode(string code) => Clinics.Values.FirstOrDefault(c => string.Equals(c.Code, code?.Trim(), StringComparison.OrdinalIgnoreCase));

        public User NewUser(string email, string password)
        {
            User user = new User { Id = ++lastUser, Email = email, Password = password };
            Users[user.Id] = user;
            return user;
        }
        public Vet NewVet(Clinic clinic)
        {
            Vet vet = new Vet { Id = ++lastVet, Clinic = clinic };
            clinic.Vets.Add(vet);
            return Vets[vet.Id] = vet;
        }
        public Animal AddAnimal(Animal animal)
        {
            animal.Id = ++lastAnimal;
            animal.Owner.Animals.Add(animal);
            return Animals[animal.Id] = animal;
        }
        public Consultation NewConsultation()
        {
            Consultation c = new Consultation { Id = ++lastConsultation, Token = NewToken() };
            c.Reference = "GV" + c.Id.ToString("D6");
            return Consultations[c.Id] = c;
        }

        public string NewSession(User user)
        {
            string token = NewToken();
            Sessions[token] = user.Id;
            return token;
        }
        public static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        public string NewClinicCode()
        {
            string code;
            do code = RandomNumberGenerator.GetString("ABCDEFGHJKLMNPQRSTUVWXYZ23456789", 6);
            while (ClinicByCode(code) != null);
            return code;
        }

        public static bool Listed(Consultation c) => c.Price <= 0 || c.PaidAt != null;
        public static decimal WithTax(decimal price) => price > 0 ? Math.Round(price * 1.2m, 2) : price;

        // JSON shapes: numbers for ids, prices and civility; null for absent strings and dates.
        public static JsonNode Date(DateTimeOffset? d) => d == null ? null : JsonValue.Create(d.Value.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture));
        static JsonObject Text(JsonObject o, Dictionary<string, string> fields, IEnumerable<string> keys)
        {
            foreach (string k in keys) o[k] = fields.TryGetValue(k, out string v) ? v : null;
            return o;
        }

        public static JsonObject ClinicJson(Clinic c)
        {
            JsonObject o = Text(new JsonObject { ["id"] = c.Id }, c.Fields, ClinicKeys);
            o["clinicCode"] = c.Code;
            o["partner"] = c.Partner;
            foreach (string k in PriceKeys) o[k] = c.Prices[k];
            o["user"] = new JsonObject { ["id"] = c.User.Id, ["email"] = c.User.Email };
            return o;
        }
        public static JsonObject PricesJson(Clinic c)
        {
            JsonObject o = new JsonObject();
            foreach (string k in PriceKeys) o[k] = c.Prices[k];
            return o;
        }
        public static JsonObject VetJson(Vet v, bool pictures = true) => Text(new JsonObject { ["id"] = v.Id }, v.Fields, pictures ? VetKeys : VetKeys.Take(3));
        public static JsonObject AnimalJson(Animal a, bool photo)
        {
            JsonObject o = Text(new JsonObject { ["id"] = a.Id }, a.Fields, AnimalKeys.Where(k => k != "photo"));
            o["weight"] = a.Weight;
            // The app parses birthDate whenever the key is there, so an unknown one is left out.
            if (a.BirthDate != null) o["birthDate"] = a.BirthDate.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            if (photo) o["photo"] = PhotoJson(a);
            return o;
        }
        public static JsonNode PhotoJson(Animal a) => string.IsNullOrEmpty(a.Fields.GetValueOrDefault("photo")) ? null : JsonValue.Create(a.Fields["photo"]);
        public static JsonObject OwnerBrief(Owner o) => Text(new JsonObject { ["id"] = o.Id, ["civility"] = o.Civility }, o.Fields, OwnerKeys);
        public static JsonObject ClientJson(Owner o, IEnumerable<Animal> animals)
        {
            JsonObject j = OwnerBrief(o);
            j["animals"] = new JsonArray(animals.Select(a => (JsonNode)AnimalJson(a, false)).ToArray());
            return j;
        }
        public static JsonObject OwnerJson(Owner o)
        {
            JsonObject j = ClientJson(o, o.Animals);
            j["clinicCode"] = o.Clinic?.Code;
            j["user"] = new JsonObject { ["id"] = o.User.Id, ["email"] = o.User.Email };
            j["clinic"] = o.Clinic == null ? new JsonObject() : new JsonObject
            {
                ["id"] = o.Clinic.Id, ["name"] = o.Clinic.Fields.GetValueOrDefault("name"),
                ["phone"] = o.Clinic.Fields.GetValueOrDefault("phone"), ["partner"] = o.Clinic.Partner
            };
            return j;
        }
        public static JsonObject ConsultationJson(Consultation c)
        {
            JsonObject o = new JsonObject
            {
                ["id"] = c.Id, ["type"] = c.Type, ["animal"] = AnimalJson(c.Animal, false), ["scheduldedAt"] = Date(c.ScheduledAt),
                ["startedAt"] = Date(c.StartedAt), ["hungUpAt"] = Date(c.HungUpAt), ["finishedAt"] = Date(c.FinishedAt),
                ["canceledAt"] = Date(c.CanceledAt), ["refusedAt"] = Date(c.RefusedAt), ["owner"] = OwnerBrief(c.Owner),
                ["price"] = c.Price, ["clinic"] = new JsonObject { ["name"] = c.Clinic.Fields.GetValueOrDefault("name") },
                ["token"] = c.Token, ["paymentRefundAmount"] = c.Refund, ["reference"] = c.Reference
            };
            if (c.Vet != null) o["vet"] = VetJson(c.Vet, false);
            return o;
        }
    }
}
