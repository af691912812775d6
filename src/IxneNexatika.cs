/*
 * Declares a data holder with two text fields and three optional decimal amounts, and a WPF
 * validation rule that rejects any value whose string form is longer than MaxLength characters.
 */
using System.Windows.Controls;
using System.Globalization;

namespace Ixnenex
{
  public class fkSeged
  {
    public string jel { get; set; }
    public string fk { get; set; }
    public decimal? t { get; set; }
    public decimal? k { get; set; }
    public decimal? e { get; set; }
  }


  public class MaxLengthValidationRule : ValidationRule
  {
    public int MaxLength { get; set; }

    public override ValidationResult Validate(object value, CultureInfo cultureInfo)
    {
      // Null passes; with MaxLength 5, "abcdef" fails. Left at its default 0, only an empty string
      // passes.
      if (value == null || value.ToString().Length <= MaxLength)
      {
        return ValidationResult.ValidResult;
      }
      return new ValidationResult(false, $"A szöveg nem lehet hosszabb {MaxLength} karakternél!");
    }
  }
}
