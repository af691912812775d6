/*
 * WPF validation rules for bound input. NumberRule accepts only a non-empty string that parses as
 * a decimal. KontirRule accepts only "T" or "K" in either case. ComboBoxRule rejects the value -1.
 * The first two also open a modal message box before returning a failure, so every failed check
 * interrupts the user with a dialog. ComboBoxRule reports its failure silently.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Ixnenex.Model
{
    public class NumberRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            try
            {
                // The cast and Length sit inside the try. A non-string value gives an
                // InvalidCastException and null gives a NullReferenceException, and both end in
                // the catch below as "not a number".
                if (((string)value).Length > 0)
                {
                    // The parsed value is discarded; the call only serves to throw on bad text.
                    // The parameterless-culture overload reads the current thread culture, not
                    // cultureInfo, so whether "1,5" or "1.5" passes depends on that culture.
                    decimal.Parse((string)value);
                }
                else
                {
                    // An empty string fails here, and its dialog wording differs from the message
                    // returned with the result.
                    CustomMessageBox.ShowOK("Nem könyvelt összeget.", "", "Rendben");
                    return new ValidationResult(false, "Nem számot adott meg.");
                }
            }
            catch (Exception)
            {
                CustomMessageBox.ShowOK("Nem számot adott meg.", "", "Rendben");
                return new ValidationResult(false, "Nem számot adott meg.");
            }
            return new ValidationResult(true, null);
        }
    }


    public class KontirRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // ToUpper makes "t" and "k" pass too. Nothing catches a null value here, so null
            // throws instead of failing validation.
            if (((string)value).ToUpper() == "T" || ((string)value).ToUpper() == "K")
            {
                return new ValidationResult(true, "Rendben.");
            }
            else
            {
                CustomMessageBox.ShowOK("Csak T vagy K jelet adhat meg.", "", "Rendben");
                return new ValidationResult(false, "Csak T vagy K jelet adhat meg.");
            }
        }
    }

    public class ComboBoxRule : ValidationRule
    {
        public string VezerloNeve { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Unboxing expects an int such as a selected index, where -1 means no selection. A
            // value of any other type throws.
            if ((int)value==-1)
            {
                return new ValidationResult(false, null);
            }
            return new ValidationResult(true, null);
        }
    }

}
