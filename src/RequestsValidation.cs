/*
 * Checks sign-up data before it is sent. It applies the password rule to both sign-ups and, for
 * clinics, also checks the IBAN and BIC format. It stops at the first failure after showing one
 * error through InterfaceManager.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

public static class RequestsValidation
{

    public static bool CheckPassword(string password)
    {
        // Expects a non-null string. A length of exactly 8 passes this check, so "abcdefg1" is
        // accepted while "abcdefgh" fails the digit check.
        if (password.Length < 8)
        {
            InterfaceManager.Instance.ShowCustomError("Erreur", "400", "Votre mot de passe doit faire plus de 8 caractères.");
            return false;
        }
        else if (!password.Any(char.IsDigit))
        {
            InterfaceManager.Instance.ShowCustomError("Erreur", "400", "Votre mot de passe doit contenir au moins 1 chiffre.");            
            return false;
        }
        return true;
    }

    public static bool InscriptionOwner(JSONObject data)
    {
        // A missing password field is not an error; only a password that is present gets checked.
        if (data.HasField("password") && !CheckPassword(JSONUtilities.GetCleanString(data.GetField("password"))))
        {
            return false;
        }

        return true;
    }

    public static bool Inscription(JSONObject data)
    {
        if (data.HasField("password") && !CheckPassword(JSONUtilities.GetCleanString(data.GetField("password"))))
        {
            return false;
        }
        if (data.HasField("bankAccountIBAN"))
        {
            // Spaces are removed and the result is written back into data before matching, so the
            // cleaned value stays in data even if validation fails.
            string iban = JSONUtilities.GetCleanString(data.GetField("bankAccountIBAN")).Replace(" ", "");
            data.SetField("bankAccountIBAN", iban);
            
            // Two capitals, two digits, then 10 to 30 capitals or digits: 14 to 34 characters in
            // all, case-sensitive.
            if (!(Regex.Match(iban,@"^[A-Z]{2}[0-9]{2}[A-Z0-9]{10,30}$").Success))
            {
                InterfaceManager.Instance.ShowCustomError("Erreur", "400", "Votre IBAN n'est pas valide.");
                return false;
            }
        }
        if (data.HasField("bankAccountBIC"))
        {
            string bic = JSONUtilities.GetCleanString(data.GetField("bankAccountBIC")).Replace(" ", "");
            data.SetField("bankAccountBIC", bic);

            // Six capitals, then 2 to 5 capitals or digits: 8 to 11 characters in all.
            if (!(Regex.Match(bic, @"^[A-Z]{4}[A-Z]{2}[A-Z0-9]{2}[A-Z0-9]{0,3}$").Success))
            {
                InterfaceManager.Instance.ShowCustomError("Erreur", "400", "Votre BIC n'est pas valide.");
                return false;
            }
        }

        return true;
    }
}
