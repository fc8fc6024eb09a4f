/*
 * Reads and writes string values under one per-user registry key, and works out the app's license
 * state from a value in a separate 32-bit per-user key. Pruefe_Seriennummer reads that value
 * through LesenLizenz, decodes it with DecryptLizenz and returns either the decoded text or a demo
 * message. IstDemoVersion turns that result into a flag. Lesen and Schreiben share the static key
 * field, reassigning and closing it on each call.
 */
using System;
using Microsoft.Win32;

namespace WM_Utils;

/// <summary>
/// Utility-Klasse für Registry-Zugriffe und Lizenz-Entschlüsselung.
/// </summary>
public class RegistryUtils
{
    /// <summary>
    /// The static initializer creates the subkey if it is absent, so the later OpenSubKey calls
    /// find it; each method then replaces this field with its own handle.
    /// </summary>
    private static RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\WM_SportQuantum");

    /// <summary>
    /// Liest einen Wert aus der Registry.
    /// </summary>
    public static string Lesen(string schluessel)
    {
        string ergebnis = String.Empty;
        key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\WM_SportQuantum");
        // A missing value yields the empty-string default.
        ergebnis = key.GetValue(schluessel, "").ToString();
        key.Close();
        return ergebnis;
    }

    /// <summary>
    /// Schreibt einen Wert in die Registry.
    /// </summary>
    public static void Schreiben(string schluessel, string value)
    {
        key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\WM_SportQuantum", true);
        key.SetValue(schluessel, value);
        key.Close();
    }

    /// <summary>
    /// Liest Lizenz aus HKEY_CURRENT_USER (32-Bit)
    /// </summary>
    private static string LesenLizenz()
    {
        try
        {
            // This default is returned when the key or the value is absent, and also when any
            // exception is thrown.
            string lizenz = "Demo-Version";
            using (RegistryKey reg = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32))
            using (RegistryKey rk = reg.OpenSubKey(@"Software\VB and VBA Program Settings\DORTATIA-Shot-40\Allgemein", true))
            {
                if (rk != null)
                {
                    try
                    {
                        var val = rk.GetValue("Lizenz-Meyton");
                        if (val != null)
                            lizenz = val.ToString();
                    }
                    catch { }
                }
            }
            return lizenz;
        }
        catch (Exception)
        {
            return "Demo-Version";
        }
    }

    /// <summary>
    /// Gibt zurück, ob die App als Demo ausgeführt wird
    /// </summary>
    public static bool IstDemoVersion()
    {
        string sn = Pruefe_Seriennummer(false);
        // A failed decode returns "Fehler-Lizenz -> Demo-Version", and that text also counts as
        // demo here.
        if (sn == null || sn.Contains("Demo-Version"))
            return true;
        return false;
    }

    /// <summary>
    /// Prüft die Lizenz/Seriennummer.
    /// </summary>
    public static string Pruefe_Seriennummer(bool bRWK = false)
    {
        string demoCode = "Demo-Version";
        string ergebnis = "";
        string lizenz = LesenLizenz();

        ergebnis = DecryptLizenz(lizenz);

        // The raw registry value, not the decoded result, decides the demo case.
        if (lizenz == demoCode || string.IsNullOrEmpty(lizenz))
            return "Demo-Version: Eingeschränkt auf Startnummern 1 - 10";

        return ergebnis;
    }

    private static short Asc(string String)
    {
        // Takes the first byte of the string in the system default encoding, so each character is
        // handled as a single byte code.
        return (short)System.Text.Encoding.Default.GetBytes(String)[0];
    }

    private static string Chr(int CharCode)
    {
        if (CharCode > 255)
            throw new ArgumentOutOfRangeException("CharCode", CharCode, "CharCode must be between 0 and 255.");
        return System.Text.Encoding.Default.GetString(new byte[] { (byte)CharCode });
    }

    internal static string DecryptLizenz(string lizenzText)
    {
        string strRet = "";
        int intChrCode = 0;
        string strChr = "";
        string strCode = "";
        long pruefsumme = 0;
        long lngPruefsumme = 0;
        int pruefOffset = 8;
        int pIx = 0;

        string strText = lizenzText;

        pIx = 0;
        // Looks for the character with code 20, which separates the encoded text from a decimal
        // checksum; a separator at index 0 is ignored.
        pIx = strText.IndexOf(Chr(20));
        if (pIx > 0)
        {
            long.TryParse(strText.Substring(pIx + 1), out lngPruefsumme);
            if (lngPruefsumme > 0)
            {
                strText = strText.Substring(0, pIx - 1);
            }
        }

        // Drops the final character of the encoded text.
        if (strText.Length > 0)
            strText = strText.Substring(0, strText.Length - 1);

        strCode = "";
        pruefsumme = 0;

        for (int iCntr = 0; iCntr < strText.Length; iCntr++)
        {
            intChrCode = Asc(strText.Substring(iCntr, 1));
            pruefsumme += intChrCode;

            // Codes 149 to 155 are shifted up by 100 (150 becomes 250); every other code is
            // shifted down by 7 (72 becomes 65).
            if (intChrCode >= 149 && intChrCode <= 155)
            {
                intChrCode += 100;
                strChr = Chr(intChrCode);
            }
            else
            {
                intChrCode -= 7;
                strChr = Chr(intChrCode);
            }
            strCode += strChr;
        }

        // The stored checksum is the byte sum plus 8: codes 72 and 73 sum to 145, so 153 must
        // follow the separator. Without a separator the expected value is -8, which a byte sum
        // never equals, so decoding fails.
        lngPruefsumme -= pruefOffset;

        if (pruefsumme != lngPruefsumme)
        {
            strRet = "Fehler-Lizenz -> Demo-Version";
        }
        else
        {
            strRet = strCode;
        }
        return strRet;
    }
}
