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

        public static byte[] Report(Store.Consultation k, Dictionary<string, string> report, List<Store.Shot> shots)
        {
            // Each "Conduite à tenir" line is "label|video": the label is what the owner reads.
            string actions = string.Join("\n", report["reportTakeActions"].Split('\n').Select(l => l.Split('|')[0].Trim()));
            return Make("Compte-rendu de consultation", k, new List<(string, string)>
            {
                ("Motifs", report["reportReasons"]), ("Examen clinique", report["reportExamination"]),
                ("Hypothèses diagnostiques", report["reportHypotheses"]), ("Conduite à tenir", actions),
                ("Recommandations", report["reportRecommandations"]), ("Photos de l'examen", "")
            }, shots.Select(shot => (shot.Picture, shot.Zone, shot.Note)));
        }

        public static byte[] Prescription(Store.Consultation k, string recommendations)
        {
            string vet = k.Vet == null ? "" : $"Dr. {k.Vet.Fields.GetValueOrDefault("firstname")} {k.Vet.Fields.GetValueOrDefault("lastname")}";
            byte[] signature = FromBase64(k.Vet?.Fields.GetValueOrDefault("signature"));
            return Make("Ordonnance", k, new List<(string, string)> { ("Prescription", recommendations), ("Signature", vet) },
                new[] { (signature, (int[])null, "") });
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

        public static byte[] FromBase64(string text)
        {
            try { return Convert.FromBase64String(text ?? ""); }
            catch (FormatException) { return Array.Empty<byte>(); }
        }

        // The pictures go under the last section, each with its zone framed in red and its note under it.
        static byte[] Make(string title, Store.Consultation k, List<(string, string)> sections, IEnumerable<(byte[], int[], string)> pictures = null)
        {
            pictures = (pictures ?? Enumerable.Empty<(byte[], int[], string)>()).Where(p => p.Item1.Length > 0 || !string.IsNullOrWhiteSpace(p.Item3)).ToList();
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
            PdfWriter writer = PdfWriter.GetInstance(doc, stream);
            doc.Open();
            Font text = new Font(BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, BaseFont.NOT_EMBEDDED), 11);
            BaseFont bold = BaseFont.CreateFont(BaseFont.HELVETICA_BOLD, BaseFont.CP1252, BaseFont.NOT_EMBEDDED);
            doc.Add(new Paragraph(title, new Font(bold, 18)) { SpacingAfter = 12 });
            foreach ((string heading, string body) in sections)
            {
                if (string.IsNullOrWhiteSpace(body) && (heading != sections[^1].Item1 || !pictures.Any())) continue;
                doc.Add(new Paragraph(heading, new Font(bold, 12)) { SpacingBefore = 8 });
                doc.Add(new Paragraph(body.Replace("\r", "").Trim(), text));
            }
            foreach ((byte[] png, int[] zone, string note) in pictures)
            {
                if (png.Length > 0) doc.Add(Picture(writer, png, zone));
                if (!string.IsNullOrWhiteSpace(note)) doc.Add(new Paragraph(note.Replace("\r", "").Trim(), text));
            }
            doc.Close();
            return stream.ToArray();
        }

        static Image Picture(PdfWriter writer, byte[] png, int[] zone)
        {
            Image picture = Image.GetInstance(png);
            picture.ScaleToFit(Math.Min(240, picture.Width), Math.Min(240, picture.Height));
            picture.SetAbsolutePosition(0, 0);
            PdfTemplate frame = writer.DirectContent.CreateTemplate(picture.ScaledWidth, picture.ScaledHeight);
            frame.AddImage(picture);
            if (zone != null)
            {
                // Zone rows count from the top; the page's y goes up.
                float scale = picture.ScaledWidth / picture.Width;
                frame.SetRgbColorStroke(220, 0, 0);
                frame.SetLineWidth(1.5f);
                frame.Rectangle(zone[0] * scale, (picture.Height - zone[3]) * scale, (zone[2] - zone[0]) * scale, (zone[3] - zone[1]) * scale);
                frame.Stroke();
            }
            return Image.GetInstance(frame);
        }
    }
}
