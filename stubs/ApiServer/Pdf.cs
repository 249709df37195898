// Stand-in for the GalraVo API's documents: report, prescription and invoice PDFs made with iTextSharp from the data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace ApiServer
{
    public static class Pdf
    {
        static readonly CultureInfo French = CultureInfo.GetCultureInfo("fr-FR");
        static readonly Dictionary<string, string> TypeLabels = new Dictionary<string, string>
            { ["CONSLT"] = "Consultation", ["POSTOP"] = "Suivi", ["PREVNT"] = "Conseil", ["URGNCY"] = "Urgence" };

        public static byte[] Report(Store.Consultation k, Dictionary<string, string> report, List<string> shotNotes)
        {
            // Each "Conduite à tenir" line is "label|video": the label is what the owner reads.
            string actions = string.Join("\n", report["reportTakeActions"].Split('\n').Select(l => l.Split('|')[0].Trim()));
            return Make("Compte-rendu de consultation", k, new List<(string, string)>
            {
                ("Motifs", report["reportReasons"]), ("Examen clinique", report["reportExamination"]),
                ("Hypothèses diagnostiques", report["reportHypotheses"]), ("Conduite à tenir", actions),
                ("Recommandations", report["reportRecommandations"]), ("Photos de l'examen", string.Join("\n", shotNotes))
            });
        }

        public static byte[] Prescription(Store.Consultation k, string recommendations)
        {
            string vet = k.Vet == null ? "" : $"Dr. {k.Vet.Fields.GetValueOrDefault("firstname")} {k.Vet.Fields.GetValueOrDefault("lastname")}";
            return Make("Ordonnance", k, new List<(string, string)> { ("Prescription", recommendations), ("Signature", vet) });
        }

        public static byte[] Invoice(Store.Consultation k)
        {
            decimal total = Store.WithTax(k.Price);
            return Make("Facture " + k.Reference, k, new List<(string, string)>
            {
                ("Montants", $"{TypeLabels[k.Type]} : {Euros(k.Price)} HT\nTVA 20 % : {Euros(total - k.Price)}\nTotal TTC : {Euros(total)}\n"
                    + $"Remise : {Euros(k.Refund)}\nMontant réglé : {Euros(total - k.Refund)}")
            });
        }

        static string Euros(decimal amount) => amount.ToString("0.00", French) + " €";

        static byte[] Make(string title, Store.Consultation k, List<(string, string)> sections)
        {
            Store.Owner o = k.Owner;
            Store.Animal a = k.Animal;
            string vet = k.Vet == null ? "" : $"Dr. {k.Vet.Fields.GetValueOrDefault("firstname")} {k.Vet.Fields.GetValueOrDefault("lastname")} "
                + $"(n° ordinal {k.Vet.Fields.GetValueOrDefault("councilNumber")})";
            sections.Insert(0, ("Consultation", $"Référence : {k.Reference}\nType : {TypeLabels[k.Type]}\n"
                + $"Date : {(k.ScheduledAt ?? DateTimeOffset.Now).ToString("f", French)}\n"
                + $"Clinique : {k.Clinic.Fields.GetValueOrDefault("name")}\nVétérinaire : {vet}\n"
                + $"Propriétaire : {(o.Civility == 1 ? "M." : "Mme")} {o.Fields.GetValueOrDefault("lastname")} {o.Fields.GetValueOrDefault("firstname")}\n"
                + $"Animal : {a.Fields.GetValueOrDefault("name")} ({(a.Fields.GetValueOrDefault("species") == "DOG" ? "chien" : "chat")}, {a.Fields.GetValueOrDefault("breed")})"));

            using MemoryStream stream = new MemoryStream();
            Document doc = new Document(PageSize.A4, 50, 50, 50, 50);
            PdfWriter.GetInstance(doc, stream);
            doc.Open();
            Font text = new Font(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED), 11);
            BaseFont bold = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            doc.Add(new Paragraph(title, new Font(bold, 18)) { SpacingAfter = 12 });
            foreach ((string heading, string body) in sections)
            {
                if (string.IsNullOrWhiteSpace(body)) continue;
                doc.Add(new Paragraph(heading, new Font(bold, 12)) { SpacingBefore = 8 });
                doc.Add(new Paragraph(body.Replace("\r", "").Trim(), text));
            }
            doc.Close();
            return stream.ToArray();
        }
    }
}
